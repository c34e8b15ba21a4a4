/*
 * Checks the driver's route screens through their rendered text: how the route list is grouped by
 * day, which page each card opens depending on the route day stored in Settings, the map of a
 * tapped route, starting a route day by sliding, the needs sheet, and API errors shown as alerts.
 * Several tests write Settings.IdRutaDia and Settings.RutaDiaFecha directly, so that a card tap
 * sees a route day stored as started today or stored on another day. Dia and Lista turn dates and
 * screens into strings the tests can compare.
 */
using System;
using System.Globalization;
using System.Linq;
using PridaRex.Entities;
using PridaRex.ViewModel;
using PridaRex.Views;
using Xamarin.Forms;
using Xunit;
using Map = Xamarin.Forms.GoogleMaps.Map;

namespace PridaRex.Tests
{
    /// <summary>The routes list, the map page, a route's detail and the needs of a route day or a stop.</summary>
    public class RutasTests : PruebaApp
    {
        /// <summary>
        /// Builds the day header the list shows, with the full weekday, day number and month name
        /// in Mexican Spanish. Dia(0) is today's header and Dia(1) is tomorrow's, and because it
        /// reads DateTime.Today the expected headers follow the day the tests run.
        /// </summary>
        static string Dia(int dias) => DateTime.Today.AddDays(dias).ToString("dddd d 'de' MMMM", new CultureInfo("es-MX"));

        /// <summary>
        /// Keeps only header lines, which start with "-- ", and numbered card lines, which start
        /// with a digit and contain ". ". The length check runs first, so blank lines are dropped
        /// before x[0] is read.
        /// </summary>
        static string[] Lista(string pantalla) =>
            pantalla.Split('\n').Select(x => x.Trim()).Where(x => x.StartsWith("-- ") || (x.Length > 1 && char.IsDigit(x[0]) && x.Contains(". "))).ToArray();

        [Fact]
        public void LasRutasSeAgrupanPorDiaEnOrdenDeFechaYHora()
        {
            var lista = Lista(IniciarSesion());
            // The six lines are two day headers plus four cards: three under today and one under
            // tomorrow.
            Assert.Equal(6, lista.Length);
            Assert.Equal($"-- {Dia(0)} --", lista[0]);
            Assert.StartsWith("1. Ruta Norte - Planta Vallejo | Metro Indios Verdes", lista[1]);
            Assert.StartsWith("2. Traslado ejecutivo Grupo Alfa | 09:00 AM", lista[2]);
            Assert.StartsWith("3. Ruta Norte - Regreso | Planta Vallejo", lista[3]);
            Assert.Equal($"-- {Dia(1)} --", lista[4]);
            Assert.StartsWith("4. Ruta Norte - Planta Vallejo", lista[5]);
        }

        [Fact]
        public void CadaTarjetaAbreSuPagina()
        {
            Hacer("gps 19.4953 -99.1192");
            IniciarSesion();
            Assert.Contains("INICIAR RUTA", Hacer("row 1"));
            Assert.IsType<DetalleRuta>(Mostrada);
            Hacer("back");
            Assert.Contains("pin 18:45 : Metro Indios Verdes", Hacer("row 3"));
            Hacer("back");
            Assert.Contains("Grupo Industrial Alfa", Hacer("row 2"));
            Assert.IsType<ServicioCorporativoPage>(Mostrada);
            Responder();
            Hacer("back");

            // Today's route day stored as started goes straight to its stops.
            Iniciar(101);
            // Storing id 101 together with today's date makes the list treat that route day as
            // already started, so row 1 skips the detail and goes to the stops.
            Settings.IdRutaDia = 101;
            Settings.RutaDiaFecha = DateTime.Now.Date.ToString("dd/MM/yyyy");
            Assert.Contains("Metro Indios Verdes", Hacer("row 1"));
            Assert.IsType<ParadaPage>(Mostrada);
            Hacer("back");

            // Tomorrow's route day with the same id stored opens its detail.
            Settings.IdRutaDia = 103;
            Hacer("row 4");
            Assert.IsType<DetalleRuta>(Mostrada);
            Hacer("back");

            // A route stored on another day is forgotten: the detail opens and the stored route is reset.
            Settings.IdRutaDia = 101;
            Settings.RutaDiaFecha = DateTime.Now.Date.AddDays(-1).ToString("dd/MM/yyyy");
            Hacer("row 1");
            Assert.IsType<DetalleRuta>(Mostrada);
            // The stale route day is cleared to 0 and the stored date is moved to today, so a
            // later tap no longer treats yesterday's route day as started.
            Assert.Equal(0, Settings.IdRutaDia);
            Assert.Equal(DateTime.Now.Date.ToString("dd/MM/yyyy"), Settings.RutaDiaFecha);
        }

        [Fact]
        public void ElMapaMuestraLaRutaTocadaEIniciaElViaje()
        {
            Hacer("gps 19.4953 -99.1192");
            IniciarSesion();
            Assert.DoesNotContain("Iniciar viaje", Hacer("tap Mapa"));
            Assert.IsType<PrincipalPage>(Mostrada);

            // Evening stops show their own hour.
            Assert.Contains("pin 18:25 : Metro La Raza (19.4696, -99.1366)", Hacer("row 3"));
            var pantalla = Hacer("row 1");
            Assert.Contains("[map] 4 pins, 1 lines, camera at (19.4953, -99.1112) zoom 15", pantalla);
            Assert.Contains("pin 07:00 : Metro Indios Verdes (19.4953, -99.1192)", pantalla);
            Assert.Contains("pin 07:50 : Planta Vallejo (19.4855, -99.1604)", pantalla);
            // The polyline is read from the map view itself so its points can be compared with the
            // stops in order, to five decimal places. A missing or reordered stop fails either the
            // count or one of the pairwise checks.
            var linea = Mostrada.FindByName<Map>("map").Polylines.Single().Positions;
            var paradas = new[] { (19.4953, -99.1192), (19.4887, -99.1308), (19.4696, -99.1366), (19.4855, -99.1604) };
            Assert.Equal(paradas.Length, linea.Count);
            for (int i = 0; i < paradas.Length; i++)
            {
                Assert.Equal(paradas[i].Item1, linea[i].Latitude, 5);
                Assert.Equal(paradas[i].Item2, linea[i].Longitude, 5);
            }

            // The trip page opens the driver's started route day (route day 0 for the API), and its passengers.
            Iniciar(101);
            Assert.Contains("Metro Indios Verdes", Hacer("tap Iniciar viaje"));
            Assert.IsType<ParadaPage>(Mostrada);
            pantalla = Hacer("tap FAUserPlus");
            Assert.IsType<ValidarPasajerosPage>(Mostrada);
            Assert.Contains("-- Metro Indios Verdes --\n1. Ana López Ramírez | Sube | [switch] off", pantalla);
            // No alert was raised along the way, so opening the trip page this way did not make
            // the API answer with an error.
            Assert.Empty(Telefono.Alerts);
        }

        [Fact]
        public void DeslizarIniciaLaRutaYAbreLasParadas()
        {
            IniciarSesion();
            Hacer("row 1", "slide");
            Assert.IsType<ParadaPage>(Mostrada);
            Assert.Contains("Metro Indios Verdes", Responder());
            // Sliding stores route day 101 as started today, with status 215, in Settings. The
            // card taps in CadaTarjetaAbreSuPagina depend on these stored values.
            Assert.Equal(101, Settings.IdRutaDia);
            Assert.Equal(215, Settings.EstatusRuta);
            Assert.Equal(DateTime.Now.Date.ToString("dd/MM/yyyy"), Settings.RutaDiaFecha);

            // The detail was taken off the stack: Back returns to the list.
            Hacer("back");
            Assert.IsType<RutasPage>(Mostrada);
        }

        [Fact]
        public void LasNecesidadesDeLaRutaYDeLaParada()
        {
            Hacer("gps 19.4953 -99.1192");
            IniciarSesion();
            Hacer("row 1");
            // The menu opens an action sheet. Answering Necesidades from the detail shows the
            // route day's needs, while the same answer after sliding, from the stops page, shows
            // the stop's needs.
            Assert.Contains("[SHEET] Seleccione una opción: [Necesidades] [Cancelar]", Hacer("tap Menú"));
            Assert.Contains("Llevar chalecos reflejantes", Hacer("answer Necesidades"));
            Assert.IsType<NecesidadesPage>(Mostrada);

            Hacer("back", "slide", "tap Menú");
            Assert.Contains("Abordaje en la bahía 4 del paradero norte.", Hacer("answer Necesidades"));
            Assert.IsType<NecesidadesPage>(Mostrada);
        }

        [Fact]
        public void UnErrorDelApiSeMuestraComoAlerta()
        {
            Hacer("gps 19.4953 -99.1192");
            IniciarSesion();

            // The stops of a route day the API has not started.
            Settings.IdRutaDia = 101;
            Settings.RutaDiaFecha = DateTime.Now.Date.ToString("dd/MM/yyyy");
            Assert.Contains("[ALERT] : La ruta no ha sido iniciada. [Ok]", Hacer("row 1"));
            Assert.IsType<ParadaPage>(Mostrada);
            Hacer("answer Ok", "back");

            // Starting a route day while another one is started.
            Iniciar(102);
            // Clearing the stored id makes row 1 open the detail, so the slide reaches the API.
            // The API refuses because route day 102 is already started.
            Settings.IdRutaDia = 0;
            Hacer("row 1");
            Assert.Contains("[ALERT] Error: Ya hay una ruta iniciada: Ruta Norte - Regreso. [OK]", Hacer("slide"));
            Assert.IsType<DetalleRuta>(Mostrada);
            Assert.Equal(0, Settings.IdRutaDia);
        }
    }
}
