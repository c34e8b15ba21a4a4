/*
 * Drives the profile menu through text commands and checks both the rendered screen and the stored
 * state: the menu entries and the page each one opens, loading and saving the driver's profile,
 * the order in which the profile form reports missing fields, and changing the password. Each test
 * signs in first and then sends commands through Hacer, and its assertions search the screen text
 * that Hacer returns. Where a page's own output is not proof enough, the tests ask the server
 * directly through PerfilModel or LoginModel.
 */
using System;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Views;
using Xunit;

namespace PridaRex.Tests
{
    public class PerfilTests : PruebaApp
    {
        [Fact]
        public void ElMenuMuestraSusEntradasYCadaUnaAbreSuPagina()
        {
            IniciarSesion();
            var pantalla = Hacer("tap Menú");
            Assert.IsType<PrincipalPerfilPage>(Mostrada);
            Assert.Contains(Conductor1, pantalla);
            Assert.Contains("1. FAUser | Información personal\n2. FABell | Notificaciones\n3. FALaw | He leído y acepto los términos y condiciones\n" +
                "4. FAInfoCircle | Acerca de...\n5. FALock | Cambiar contraseña\n6. FALock | Cerrar sesión", pantalla.Replace("\r", ""));

            // Index i in this array matches menu row i + 1, so rows 1 to 5 must open these pages
            // in this order. Row 6 is left out because it opens a sign-out confirmation rather
            // than a plain page.
            var paginas = new[] { typeof(PerfilPage), typeof(NotificacionesPage), typeof(TerminosCondicionesPage), typeof(AboutPage), typeof(ChangePasswordPage) };
            for (int i = 0; i < paginas.Length; i++)
            {
                Hacer($"row {i + 1}");
                Assert.IsType(paginas[i], Mostrada);
                Hacer("back");
                Assert.IsType<PrincipalPerfilPage>(Mostrada);
            }
            Hacer("row 6");
            Assert.IsType<CerrarSesionPage>(Mostrada);
            Hacer("answer No");
            Assert.IsType<PrincipalPerfilPage>(Mostrada);
            Assert.True(Settings.Confirmado);
        }

        [Fact]
        public void ElPerfilCargaYGuardaLosDatosDelConductor()
        {
            IniciarSesion();
            var pantalla = Hacer("tap Menú", "row 1");
            Assert.Contains("[entry Nombres] Juan", pantalla);
            Assert.Contains($"[entry Correo] {Conductor1}", pantalla);

            pantalla = Hacer("type TelefonoMovil 5599998888", "type Direccion Calle Nueva 5", "type FechaNacimiento 1985-03-04", "tap Guardar");
            Assert.Contains("[ALERT] Info: Información guardada [OK]", pantalla);
            // Closing the alert, going back and reopening row 1 reloads the form, so the values
            // checked next come from what was saved and not from the entries still on screen.
            pantalla = Hacer("answer OK", "back", "row 1");
            Assert.IsType<PerfilPage>(Mostrada);
            Assert.Contains("[entry TelefonoMovil] 5599998888", pantalla);
            Assert.Contains("[entry Direccion] Calle Nueva 5", pantalla);
            Assert.Contains("[date FechaNacimiento] 1985-03-04", pantalla);
        }

        [Fact]
        public void ElPerfilValidaCadaCampoEnOrden()
        {
            IniciarSesion();
            Hacer("tap Menú", "row 1");
            // Each call applies its commands on top of the form state the previous call left.
            // Every step therefore fills in the field the previous alert asked for and empties the
            // next one, so the calls must follow the order in which the form checks its fields.
            void Falta(string mensaje, params string[] comandos)
            {
                Hacer(comandos);
                Assert.Contains(mensaje, Hacer("tap Guardar"));
                Hacer("answer OK");
            }
            Falta("[ALERT] Error: Nombre es requerido [OK]", "type Nombres");
            Falta("[ALERT] Error: Apellidos son obligatorios [OK]", "type Nombres Juan", "type ApellidoPaterno");
            Falta("Fecha inválida", "type ApellidoPaterno Pérez", $"type FechaNacimiento {DateTime.Today:yyyy-MM-dd}");
            Falta("Agregar dirección", "type FechaNacimiento 1985-03-04", "type Direccion");
            // After all the rejected saves, the server still returns the driver's original
            // address, so no failed validation sent a partial profile.
            Assert.Equal("Av. Montevideo 120, Lindavista, Ciudad de México", new PerfilModel().GetAsync().Result.Result.Direccion);
        }

        [Fact]
        public void CambiarContrasenaDesdeElMenuYEntrarConLaNueva()
        {
            IniciarSesion();
            Hacer("tap Menú", "row 5");
            var pantalla = Hacer("type Password Nueva2024", "type ConfirmPassword Nueva2024", "tap Guardar");
            Assert.Contains("[ALERT] Correcto: La contraseña se actualizó correctamente [OK]", pantalla);
            Hacer("answer OK");
            Assert.IsType<PrincipalPerfilPage>(Mostrada);

            Telefono.Run(() => { Settings.Confirmado = false; App.MostrarPaginaPrincipal(); });
            // Error is true here, so the old password no longer authenticates once the change has
            // been reported as done.
            Assert.True(new LoginModel().AutenticarUsuarioAsync(Conductor1, Password1).Result.Error);
            IniciarSesion(password: "Nueva2024");
            Assert.IsType<RutasPage>(Mostrada);
        }

        [Fact]
        public void CambiarContrasenaValidaVaciaSinConfirmacionYDistinta()
        {
            IniciarSesion();
            Hacer("tap Menú", "row 5");
            Assert.Contains("Debe ingresar la contraseña.", Hacer("tap Guardar"));
            Assert.Contains("Debe ingresar la confirmación de la contraseña.", Hacer("answer OK", "type Password Nueva2024", "tap Guardar"));
            Assert.Contains("Las contraseñas no coinciden.", Hacer("answer OK", "type ConfirmPassword Nueva2025", "tap Guardar"));
            Hacer("answer OK");
            Assert.IsType<ChangePasswordPage>(Mostrada);
            // The old password still authenticates after the three rejected attempts, so none of
            // them reached the server.
            Assert.False(new LoginModel().AutenticarUsuarioAsync(Conductor1, Password1).Result.Error);
        }
    }
}
