using PridaRex.Entities;
using PridaRex.Views;
using Xunit;

namespace PridaRex.Tests
{
    public class SesionTests : PruebaApp
    {
        [Fact]
        public void IniciarSesionGuardaElTokenYAbreLasRutas()
        {
            var pantalla = IniciarSesion();
            Assert.IsType<RutasPage>(Mostrada);
            Assert.Contains("Ruta Norte - Planta Vallejo", pantalla);
            Assert.False(string.IsNullOrEmpty(Settings.Token));
            Assert.True(Settings.Confirmado);
        }
    }
}
