/*
 * Checks the services around a route: notifications paged ten at a time with the badge counter
 * cleared, the offline queue of boarding records that QueueModel.Process sends and prunes, rating
 * passengers after a finished route, the corporate service page and the address search. Tests that
 * change network state set Connectivity.Override and reset it to null in finally, so later tests
 * do not inherit it. Many checks bypass the pages and read the server back through the models, or
 * through the file at Api.Estado, to prove what a page actually sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Plugin.Badge;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.ViewModel;
using PridaRex.Views;
using PridaRex.Views.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PridaRex.Tests
{
    /// <summary>Notifications, the queue of passengers, ratings, the corporate service and the address search.</summary>
    public class ServiciosTests : PruebaApp
    {
        /// <summary>
        /// Compares whole trimmed lines, so the badge count 3 matches only a line that holds
        /// exactly "3", not a numbered row such as "3. ...".
        /// </summary>
        static bool Linea(string pantalla, string linea) => pantalla.Split('\n').Any(l => l.Trim() == linea);

        /// <summary>
        /// Builds a boarding record at stop 1011 with that stop's coordinates. Only the passenger
        /// id differs between the records a test queues.
        /// </summary>
        static PasajeroSubeBaja Sube(long idRutaCliente) =>
            new PasajeroSubeBaja { IdRutaCliente = idRutaCliente, IdRutaDiaPunto = 1011, Fecha = DateTime.Now, Subio = true, Latitud = 19.4953m, Longitud = -99.1192m };

        /// <summary>
        /// Asks the server which passenger ids are still pending for a route day and stop, so a
        /// test can tell whether a queued record reached it.
        /// </summary>
        static List<long> Pendientes(long idRutaDia, long idParada) =>
            new PasajerosModel().GetListAsync(idRutaDia, idParada).Result.Result.Select(p => p.IdRutaCliente).ToList();

        /// <summary>Signs in, starts route 101 and leaves its four stops: its passengers are pending ratings. Opens the ratings page as the stops page does.</summary>
        void TerminarRutaYCalificar()
        {
            IniciarSesion();
            Iniciar(101);
            // The four stops of route day 101 are left directly over HTTP, using the session's
            // bearer token, instead of through the stops page. The assertion ends the test if any
            // of these requests fails.
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
                foreach (var parada in new[] { 1011, 1012, 1013, 1014 })
                    Assert.True(http.PutAsync($"{Settings.ApiUri}ParadaConductorApi?idRutaDiaPunto={parada}", null).Result.IsSuccessStatusCode);
            }
            Telefono.Run(() => App.MainPage.Navigation.PushModalAsync(new CalificacionPage()));
        }

        [Fact]
        public void NotificacionesPaginanLimpianElContadorYMuestranElDetalle()
        {
            IniciarSesion();
            // The stored count, the badge and the Notificaciones message are set together inside
            // Telefono.Run, so the next screen already shows the count 3.
            Telefono.Run(() => { Settings.Notificaciones = 3; CrossBadge.Current.Count = 3; MessagingCenter.Send(App, "Notificaciones"); });
            Assert.True(Linea(Hacer("screen"), "3"));

            // The first page has 10; showing its last row loads the next one.
            var pantalla = Hacer("tap Menú", "row 2");
            Assert.Contains("10. Uniforme", pantalla);
            Assert.DoesNotContain("11. ", pantalla);
            // A second render already shows page 2's rows up to 13, a third render adds no row 14,
            // and Pagina ends at 2.
            pantalla = Hacer("screen");
            Assert.Contains("13. Documentos", pantalla);
            Assert.DoesNotContain("14. ", Hacer("screen"));
            Assert.Equal(2, ((NotificacionesViewModel)Mostrada.BindingContext).Pagina);
            // Opening the notifications list resets both the stored count and the badge to 0.
            Assert.Equal(0, Settings.Notificaciones);
            Assert.Equal(0, CrossBadge.Current.Count);

            pantalla = Hacer("row 2");
            Assert.IsType<NotificacionPage>(Mostrada);
            Assert.Contains("Mira el video de capacitación antes de tu próxima ruta.", pantalla);
            Assert.Contains("[video] https://example.com/videos/capacitacion-seguridad.mp4", Hacer("tap Ver video"));
            Assert.IsType<VideoPage>(Mostrada);

            pantalla = Hacer("back", "back", "row 1");
            Assert.Contains("Ya puedes consultar tus rutas del día", pantalla);
            Assert.DoesNotContain("Ver video", pantalla);
            pantalla = Hacer("back", "back", "back");
            Assert.IsType<RutasPage>(Mostrada);
            Assert.False(Linea(pantalla, "3"));
        }

        [Fact]
        public void UnaPaginaDeNotificacionesFallidaNoAvanza()
        {
            IniciarSesion();
            Telefono.Run(() => App.MainPage.Navigation.PushAsync(new NotificacionesPage()));
            var vm = (NotificacionesViewModel)Mostrada.BindingContext;
            Assert.Equal(1, vm.Pagina);

            // With the API disposed, the request for page 2 fails. Pagina staying at 1 and the
            // absence of row 11 show that a failed page is neither counted nor added to the list.
            Api.Dispose();
            Hacer("screen");   // the last row shows: the next page is asked for
            var pantalla = Hacer("screen");
            Assert.Contains("[ALERT] Error:", pantalla);
            Assert.Contains("10. Uniforme", pantalla);
            Assert.DoesNotContain("11. ", pantalla);
            Assert.Equal(1, vm.Pagina);
        }

        [Fact]
        public void LaColaEnviadaQuitaSoloLosAceptados()
        {
            IniciarSesion();
            Connectivity.Override = NetworkAccess.Internet;
            try
            {
                Assert.Contains(5001L, Pendientes(101, 1011));
                // The server accepts 5001 and refuses 9999, so only the accepted record may leave
                // the queue, and 5002 is the only passenger still pending at stop 1011.
                Settings.AddPasajeroSubeBaja(new List<PasajeroSubeBaja> { Sube(5001), Sube(9999) });
                Telefono.Run(() => new QueueModel().Process());

                Assert.Equal(9999, Assert.Single(Settings.GetPasajeroSubeBaja()).IdRutaCliente);
                Assert.Equal(new List<long> { 5002 }, Pendientes(101, 1011));
                // ProcessQueue is false after the run even though a refused record is still
                // queued.
                Assert.False(Settings.ProcessQueue);
            }
            finally { Connectivity.Override = null; }
        }

        [Fact]
        public void LaColaEsperaMientrasEstaBloqueadaOSinRed()
        {
            IniciarSesion();
            Settings.AddPasajeroSubeBaja(new List<PasajeroSubeBaja> { Sube(5001) });
            try
            {
                Connectivity.Override = NetworkAccess.Internet;
                // While the block flag is set, Process leaves the record queued even with internet
                // access.
                Settings.PasajeroSubeBajaPendienteBlock = true;
                Telefono.Run(() => new QueueModel().Process());
                Assert.Single(Settings.GetPasajeroSubeBaja());

                Settings.PasajeroSubeBajaPendienteBlock = false;
                // A local-only connection also leaves the record queued and unsent. Only
                // NetworkAccess.Internet, in the third run, lets Process send it.
                Connectivity.Override = NetworkAccess.Local;
                Telefono.Run(() => new QueueModel().Process());
                Assert.Single(Settings.GetPasajeroSubeBaja());
                Assert.Contains(5001L, Pendientes(101, 1011));

                Connectivity.Override = NetworkAccess.Internet;
                Telefono.Run(() => new QueueModel().Process());
                Assert.Empty(Settings.GetPasajeroSubeBaja());
                Assert.DoesNotContain(5001L, Pendientes(101, 1011));
            }
            finally { Connectivity.Override = null; }
        }

        [Fact]
        public void CalificarPorEstrellasYPorComentarios()
        {
            TerminarRutaYCalificar();
            var pantalla = Hacer("screen");
            Assert.Contains("5. Sofía Martínez Cruz", pantalla);

            // The rate command takes a zero-based row index and a star count. The rated row leaves
            // the list and the remaining rows are renumbered, so the last one becomes number 4.
            pantalla = Hacer("rate 2 4");   // Carlos, saved after the page's 1.5 s wait
            Assert.DoesNotContain("Carlos", pantalla);
            Assert.Contains("4. Sofía Martínez Cruz", pantalla);

            Hacer("tap Comentarios");   // Ana
            Hacer("rate 0 5");
            Hacer("type Editor Muy amable y puntual");
            pantalla = Hacer("tap Guardar");
            Assert.DoesNotContain("Ana López", pantalla);
            Assert.Contains("3. Sofía Martínez Cruz", pantalla);
            Assert.Empty(Telefono.Alerts);

            // Of the five ratings pending on the server, only the three ids that have not yet been
            // rated remain.
            Assert.Equal(new[] { 5003L, 5004, 5005 }, new CalificacionModel().GetAsync().Result.Result.Select(c => c.IdRutaCliente));
            // The comment text typed in the editor appears in the server's state file as a JSON
            // field, so it was sent along with the stars.
            Assert.Contains("\"Comentarios\":\"Muy amable y puntual\"", File.ReadAllText(Api.Estado));
        }

        [Fact]
        public void UnErrorDeLaApiAlCalificarSeMuestraEnAlerta()
        {
            TerminarRutaYCalificar();
            Hacer("screen", "tap Comentarios");   // saved without stars
            var pantalla = Hacer("tap Guardar");
            // Saving with zero stars reaches the API, which answers with its 1 to 5 range error,
            // and all five ratings stay pending.
            Assert.Contains("[ALERT] Error: La calificación debe ser de 1 a 5.", pantalla);
            pantalla = Hacer("answer Ok");
            Assert.Equal(5, new CalificacionModel().GetAsync().Result.Result.Count);
            // The row not saved stays once in the list.
            Assert.Single(pantalla.Split('\n'), l => l.Contains("Ana López"));
        }

        [Fact]
        public void ServicioCorporativoCambiaElDestinoYReportaLosPasajeros()
        {
            IniciarSesion();
            var pantalla = Hacer("row 2");
            Assert.IsType<ServicioCorporativoPage>(Mostrada);
            Assert.Contains("Traslado ejecutivo Grupo Alfa", pantalla);
            Assert.Contains("ALFA-01", pantalla);
            Assert.Contains("Grupo Industrial Alfa", pantalla);

            Hacer("tap Cambiar dirección destino", "type search_bar santa fe");
            // Picking the first search result returns to the service page, and the server now
            // holds that result's address and coordinates as the destination.
            pantalla = Hacer("row 1");
            Assert.IsType<ServicioCorporativoPage>(Mostrada);
            Assert.Contains("Centro Santa Fe, Santa Fe, Ciudad de México", pantalla);
            var transporte = new ServicioCorporativoTransporteModel().GetTransporteAsync(501).Result.Result;
            Assert.Equal("Centro Santa Fe, Santa Fe, Ciudad de México", transporte.DestinoDireccion);
            Assert.Equal(19.3617, transporte.DestinoLatitud);
            Assert.Equal(-99.2743, transporte.DestinoLongitud);

            // Saved with no GPS position, then with one.
            Assert.Contains("[ALERT] Correcto:", Hacer("tap FAUserPlus", "tap +", "tap Guardar"));
            Hacer("answer OK");
            Assert.IsType<ServicioCorporativoPage>(Mostrada);
            pantalla = Hacer("tap FAUserPlus", "tap +", "gps 19.4352 -99.1412", "tap Guardar");
            Assert.Contains("[ALERT] Correcto:", pantalla);
            Hacer("answer OK");
            Assert.IsType<ServicioCorporativoPage>(Mostrada);
        }

        [Fact]
        public void BusquedaDeDireccionDesdeCuatroLetrasDivideYUbica()
        {
            BusquedaDireccionPage pagina = null;
            Telefono.Run(() => App.MainPage.Navigation.PushModalAsync(pagina = new BusquedaDireccionPage()));

            // Three letters produce no numbered results, while the four-letter search below does.
            Assert.DoesNotContain("1. ", Hacer("type search_bar cen"));
            var pantalla = Hacer("type search_bar centro");
            Assert.Contains("1. Palacio de Bellas Artes | Centro Histórico, Ciudad de México", pantalla);
            Assert.Contains("4. Plaza Tapatía | Centro, Guadalajara", pantalla);
            Assert.DoesNotContain("5. ", pantalla);

            Hacer("row 3");
            // Choosing row 3 fills the page's Ubicacion with the picked address and its
            // coordinates.
            Assert.Equal("Macroplaza, Centro, Monterrey", pagina.Ubicacion.Direccion);
            Assert.Equal(25.6696, pagina.Ubicacion.Latitud);
            Assert.Equal(-100.3098, pagina.Ubicacion.Longitud);
        }
    }
}
