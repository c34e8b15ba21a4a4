using System.Linq;
using Plugin.Geolocator;
using PridaRex.Entities;
using PridaRex.ViewModel;
using PridaRex.Views;
using Xunit;

namespace PridaRex.Tests
{
    /// <summary>The stop-by-stop trip of route day 101: the current stop, the GPS radius, leaving stops, passengers.</summary>
    public class ParadaTests : PruebaApp
    {
        static readonly (long Id, string Nombre, string Gps)[] Paradas =
        {
            (1011, "Metro Indios Verdes", "gps 19.4953 -99.1192"), (1012, "Lindavista", "gps 19.4887 -99.1308"),
            (1013, "Metro La Raza", "gps 19.4696 -99.1366"), (1014, "Planta Vallejo", "gps 19.4855 -99.1604"),
        };
        const string Lejos = "gps 19.4326 -99.1333";

        bool Deslizable => ((ParadaViewModel)Mostrada.BindingContext).IsVisibleIniciar;

        /// <summary>Signs in with the GPS at GPS and starts route day 101 from its detail: the stops page.</summary>
        string IniciarRuta(string gps)
        {
            Hacer(gps);
            IniciarSesion();
            var pantalla = Hacer("row 1", "slide");
            Assert.IsType<ParadaPage>(Mostrada);
            return pantalla;
        }

        [Fact]
        public void LasParadasSeDejanDentroDelRadioYAlFinalSeCalifica()
        {
            Assert.Contains("Metro Indios Verdes", IniciarRuta(Lejos));
            Assert.False(Deslizable);
            Assert.Contains("! nothing to slide", Hacer("slide"));

            for (int i = 0; i < Paradas.Length; i++)
            {
                Hacer(Paradas[i].Gps);
                Assert.True(Deslizable);
                var pantalla = Hacer("slide");
                Assert.Equal(Paradas[i].Id, Settings.IdRutaDiaPunto);
                if (i + 1 < Paradas.Length)
                {
                    Assert.Contains(Paradas[i + 1].Nombre, pantalla);
                    Assert.False(Deslizable);
                }
            }
            Assert.IsType<CalificacionPage>(Mostrada);
        }

        [Fact]
        public void ValidarPasajerosFiltraYEncolaLosSeleccionados()
        {
            IniciarRuta(Paradas[0].Gps);
            var pantalla = Hacer("tap FAUserPlus");
            Assert.IsType<ValidarPasajerosPage>(Mostrada);
            Assert.Contains("-- Metro Indios Verdes --\n1. Ana López Ramírez | Sube | [switch] off\n2. Carlos Ruiz Díaz | Sube | [switch] off", pantalla);

            // Ana ticked, then hidden by the search: she is saved too.
            Hacer("toggle 1");
            pantalla = Hacer("type Busqueda carl");
            Assert.DoesNotContain("Ana López", pantalla);
            Assert.Contains("1. Carlos Ruiz Díaz | Sube | [switch] on", Hacer("toggle 1"));
            Hacer("tap Guardar");
            Assert.IsType<ParadaPage>(Mostrada);
            var cola = Settings.GetPasajeroSubeBaja();
            Assert.Equal(new[] { (5001L, 1011L, true), (5002L, 1011L, true) }, cola.Select(x => (x.IdRutaCliente, x.IdRutaDiaPunto, x.Subio)).OrderBy(x => x));
            Assert.All(cola, x => Assert.Equal((19.4953m, -99.1192m), (x.Latitud, x.Longitud)));

            // A list the API fails to give: the error shows and the page stops loading.
            Api.Dispose();
            Assert.Contains("[ALERT] Error: Connection refused", Hacer("tap FAUserPlus"));
            Assert.DoesNotContain("[loading]", Hacer("answer Ok"));
        }

        [Fact]
        public void LosPasajerosNoValidadosSeAgrupanPorSuParada()
        {
            // Two stops left without validating anyone: the API answers passengers of three stops,
            // in booking order (stops 1011, 1013, 1012, 1013, 1013), and the app groups them by stop.
            IniciarRuta(Paradas[0].Gps);
            Hacer("slide", Paradas[1].Gps, "slide");
            var pantalla = Hacer("tap FAUserPlus");
            Assert.Contains("-- Metro Indios Verdes --\n1. Ana López Ramírez | Sube | [switch] off\n" +
                            "-- Lindavista --\n2. Lucía Hernández Soto | Sube | [switch] off\n" +
                            "-- Metro La Raza --\n3. Carlos Ruiz Díaz | Baja | [switch] off\n" +
                            "4. Luis Gómez Ortega | Baja | [switch] off\n5. Sofía Martínez Cruz | Sube | [switch] off", pantalla);

            // Filtering keeps each passenger under its own stop.
            pantalla = Hacer("type Busqueda LU");
            Assert.Contains("-- Lindavista --\n1. Lucía Hernández Soto | Sube | [switch] off\n" +
                            "-- Metro La Raza --\n2. Luis Gómez Ortega | Baja | [switch] off", pantalla);
            Assert.DoesNotContain("Metro Indios Verdes", pantalla);
        }

        [Fact]
        public void LaUbicacionRevisaLaParadaHastaDejarLaPagina()
        {
            IniciarRuta(Paradas[0].Gps);
            Assert.True(CrossGeolocator.Current.IsListening);
            Assert.True(Deslizable);
            Hacer(Lejos);
            Assert.False(Deslizable);
            Hacer(Paradas[0].Gps);
            Assert.True(Deslizable);

            var vm = (ParadaViewModel)Mostrada.BindingContext;
            Hacer("back");
            Assert.IsType<RutasPage>(Mostrada);
            Assert.False(CrossGeolocator.Current.IsListening);
            Hacer(Lejos);
            Assert.True(vm.IsVisibleIniciar);

            // The page left while its first position check still waits (here on the no-GPS alert).
            CrossGeolocator.Current.ClearPosition();
            Assert.Contains("No se encontro el GPS.", Hacer("row 1"));
            Telefono.Run(() => App.MainPage.Navigation.PopAsync());
            Assert.IsType<RutasPage>(Mostrada);
            Responder();
            Assert.False(CrossGeolocator.Current.IsListening);
        }
    }
}
