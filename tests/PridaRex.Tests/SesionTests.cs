/*
 * Covers signing in, registering, password recovery and signing out, checking each one through the
 * screen text and the values left in Settings. To reach the login screen again, a test either
 * calls VolverAlLogin, which keeps the stored token, or Reiniciar, which starts the app over the
 * same settings. The server is then asked directly through LoginModel or PerfilModel to confirm
 * what really changed.
 */
using System;
using System.IO;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Views;
using Xunit;

namespace PridaRex.Tests
{
    public class SesionTests : PruebaApp
    {
        /// <summary>A driver signed in before whose app shows the login screen again (token still stored).</summary>
        protected void VolverAlLogin() => Telefono.Run(() => { Settings.Confirmado = false; App.MostrarPaginaPrincipal(); });

        [Fact]
        public void IniciarSesionGuardaElTokenYAbreLasRutas()
        {
            var pantalla = IniciarSesion();
            Assert.IsType<RutasPage>(Mostrada);
            Assert.Contains("Ruta Norte - Planta Vallejo", pantalla);
            // A successful sign-in leaves a non-empty token and Confirmado set to true, which the
            // restart below relies on.
            Assert.False(string.IsNullOrEmpty(Settings.Token));
            Assert.True(Settings.Confirmado);

            // A later start over the same settings signs the driver in again against a server that forgot the old token.
            var token = Settings.Token;
            // The new server object has never issued the old token. Pointing TokenUri and ApiUri
            // at it means the restart can only succeed by signing in again with the stored user
            // and password, and the changed token proves that it did. The using declaration
            // disposes the server when the test ends.
            using var otra = new ApiStandIn();
            Settings.TokenUri = otra.Url + "Token";
            Settings.ApiUri = otra.Url + "api/";
            pantalla = Reiniciar();
            Assert.IsType<RutasPage>(Mostrada);
            Assert.Contains("Ruta Norte - Planta Vallejo", pantalla);
            Assert.Empty(Telefono.Alerts);
            Assert.NotEqual(token, Settings.Token);
        }

        [Fact]
        public void RegistrarseConFotoYLuegoIniciarSesionComoElNuevoConductor()
        {
            // A 1x1 PNG, as the gallery hands it back.
            var foto = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            // A unique name in the temp folder keeps runs from colliding. The photo command then
            // hands this file back when a picture is requested.
            var archivo = Path.Combine(Path.GetTempPath(), $"pridarex-foto-{Guid.NewGuid():N}.png");
            File.WriteAllBytes(archivo, foto);

            Hacer("tap Regístrate");
            Assert.IsType<SignUpPage>(Mostrada);
            Assert.False(Settings.Registrado);
            var pantalla = Hacer("type Nombres Pedro", "type ApellidoPaterno Ramírez", "type Correo pedro.ramirez@pridarex.mx",
                "type Password Conductor3", "type TelefonoMovil 5512345678", "type Direccion Av. Central 10", "type FechaNacimiento 1990-05-01",
                $"photo {archivo}", "tap Tomar foto");
            // Tapping Tomar foto asks for camera or gallery. The validation test below answers
            // Camara with the same kind of photo command.
            Assert.Contains("[SHEET] ¿Como desea continuar?: [Camara] [Galeria] [Cancelar]", pantalla);
            pantalla = Hacer("answer Galeria", "toggle AceptoTerminos", "tap Registrarse");
            Assert.Contains("[ALERT] Correcto: Se enviara un email a su direccion de correo para confirmar su registro [OK]", pantalla);

            pantalla = Hacer("answer OK");
            Assert.IsType<LoginPage>(Mostrada);
            // After registering, the login page returns with the new e-mail already filled in, so
            // only the password needs to be typed.
            Assert.Contains("[entry Login] pedro.ramirez@pridarex.mx", pantalla);
            pantalla = Hacer("type Password Conductor3", "tap Ingresar");
            Assert.IsType<RutasPage>(Mostrada);
            Assert.True(Settings.Confirmado);
            var perfil = new PerfilModel().GetAsync().Result.Result;
            Assert.Equal(("Pedro", "Ramírez", "Av. Central 10", new DateTime(1990, 5, 1)), (perfil.Nombres, perfil.ApellidoPaterno, perfil.Direccion, perfil.FechaNacimiento.Date));
            // The stored photo equals the written bytes exactly, so registration sends the picture
            // unchanged.
            Assert.Equal(foto, perfil.Foto);
        }

        [Fact]
        public void RecuperarContrasenaEnviaLasInstruccionesYCierraLaPagina()
        {
            Hacer("tap ¿Olvidaste tu contraseña?");
            Assert.IsType<RecoverPasswordPage>(Mostrada);
            var pantalla = Hacer($"type Correo {Conductor1}", "tap Enviar");
            Assert.Contains("[ALERT] Info: Se enviaron instrucciones para recuperar su contraseña [OK]", pantalla);
            Hacer("answer OK");
            Assert.IsType<LoginPage>(Mostrada);
        }

        [Fact]
        public void RestablecerDesdeElLoginPideLaRecuperacionDelCorreoEscrito()
        {
            IniciarSesion();
            VolverAlLogin();
            var pantalla = Hacer("type Login nadie@pridarex.mx", "type Password Nueva2024", "tap Restablecer contraseña");
            Assert.Contains("[ALERT] Info: Confirmación [Sí] [No]", pantalla);
            // No driver has that e-mail.
            Assert.Contains("[ALERT] Error: Error al guardar la información.", Hacer("answer Sí"));

            // After the error for an unknown e-mail, the same flow with a known driver's e-mail
            // succeeds and sends the instructions.
            pantalla = Hacer("answer OK", $"type Login {Conductor1}", "tap Restablecer contraseña", "answer Sí");
            Assert.Contains("[ALERT] Info: Se enviaron instrucciones para recuperar su contraseña [OK]", pantalla);
            Hacer("answer OK");
            // What the password field holds is not sent: the password stays as it was.
            Assert.False(new LoginModel().AutenticarUsuarioAsync(Conductor1, Password1).Result.Error);
        }

        [Fact]
        public void CerrarSesionBorraLosDatosYRegresaAlLogin()
        {
            IniciarSesion();
            var token = Settings.Token;
            var pantalla = Hacer("tap Menú", "row 6");
            Assert.Contains("[ALERT] Cerrar sesión: ¿Seguro que desea cerrar sesión? [Sí] [No]", pantalla);

            pantalla = Hacer("answer Sí");
            Assert.IsType<LoginPage>(Mostrada);
            // Appending a newline makes the check require the Login entry to end right after its
            // label, so the field is proved empty even when it is the last line of the screen.
            Assert.Contains("[entry Login] \n", pantalla + "\n");
            // Sign-out empties the token, user and password and clears Confirmado, but leaves
            // Registrado set to true.
            Assert.Equal(("", "", "", false, true), (Settings.Token, Settings.User, Settings.Password, Settings.Confirmado, Settings.Registrado));
            // The server no longer takes the old token.
            Settings.Token = token;
            Assert.True(new PerfilModel().GetAsync().Result.Error);
            // With no stored credentials, a restart lands on the login page without raising any
            // alert.
            Reiniciar();
            Assert.IsType<LoginPage>(Mostrada);
            Assert.Empty(Telefono.Alerts);
        }

        [Fact]
        public void IngresarSinUsuarioPideElCorreo()
        {
            var pantalla = Hacer($"type Password {Password1}", "tap Ingresar");
            Assert.Contains("[ALERT] Error: Correo no válido [OK]", pantalla);
            Assert.IsType<LoginPage>(Mostrada);
            // The e-mail is checked before any request is made, so the token stays empty.
            Assert.Equal("", Settings.Token);
        }

        [Fact]
        public void IngresarConContrasenaIncorrectaOSinRedMuestraSuMensaje()
        {
            var pantalla = IniciarSesion(password: "Incorrecta1");
            Assert.Contains("[ALERT] Error: El {0} no es un usuario valido o su contraseña es incorrecta [OK]", pantalla);

            Hacer("answer OK");
            // Nothing listens on port 1 of the loopback address, so the token request fails with a
            // refused connection.
            Settings.TokenUri = "http://127.0.0.1:1/Token";
            pantalla = Hacer("tap Ingresar");
            // The app names the phone platform's own failure texts; on this runtime it shows the exception's message.
            Assert.Contains("[ALERT] Error: Connection refused", pantalla);
            Assert.IsType<LoginPage>(Mostrada);
            Assert.False(Settings.Confirmado);

            // A stored password changed elsewhere: the start-up sign-in fails and the login page stays.
            Hacer("answer OK");
            // TokenUri is pointed back at the test API so the sign-in succeeds. After that, the
            // stored password is replaced so that the start-up sign-in on restart fails.
            Settings.TokenUri = Api.Url + "Token";
            IniciarSesion();
            Settings.Password = "Cambiada1";
            pantalla = Reiniciar();
            Assert.Contains("[ALERT] Error: El {0} no es un usuario valido o su contraseña es incorrecta [OK]", pantalla);
            Assert.IsType<LoginPage>(Mostrada);
        }

        [Fact]
        public void RegistrarseValidaCadaCampoEnOrden()
        {
            Hacer("tap Regístrate");
            // Each call adds its commands to what earlier calls typed, so the form's checks must
            // run in exactly this order: name, surname, e-mail, phone, birth date, address, photo
            // and terms.
            void Falta(string mensaje, params string[] comandos)
            {
                Hacer(comandos);
                Assert.Contains(mensaje, Hacer("tap Registrarse"));
                Hacer("answer OK");
            }
            Falta("[ALERT] Error: El nombre es obligatorio. [OK]");
            Falta("El apellido es obligatorio", "type Nombres Pedro");
            Falta("El correo es obligatorio", "type ApellidoPaterno Ramírez");
            Falta("El campo Teléfono es obligatorio", "type Correo pedro.ramirez@pridarex.mx", "type Password Conductor3");
            // A birth date equal to today is rejected, not only a date in the future.
            Falta("El campo Fecha Nacimiento no puede ser igual o mayor a la fecha actual.", "type TelefonoMovil 5512345678", $"type FechaNacimiento {DateTime.Today:yyyy-MM-dd}");
            Falta("El campo Dirección no puede quedar vacio", "type FechaNacimiento 1990-05-01");
            Falta("El campo Tomar Foto no puede quedar vacio", "type Direccion Av. Central 10");
            var archivo = Path.Combine(Path.GetTempPath(), $"pridarex-foto-{Guid.NewGuid():N}.png");
            // Any bytes are enough to fill the photo field here. The terms alert stops the
            // sign-up, and the failed sign-in at the end confirms that no driver was created.
            File.WriteAllBytes(archivo, new byte[] { 1, 2, 3 });
            Falta("[ALERT] Información: Debe aceptar los términos y condiciones. [OK]", $"photo {archivo}", "tap Tomar foto", "answer Camara");
            Assert.IsType<SignUpPage>(Mostrada);
            Assert.True(new LoginModel().AutenticarUsuarioAsync("pedro.ramirez@pridarex.mx", "Conductor3").Result.Error);
        }
    }
}
