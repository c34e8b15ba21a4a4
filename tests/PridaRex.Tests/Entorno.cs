using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Phone;
using Plugin.Geolocator;
using Plugin.Multilingual;
using Plugin.Settings;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Util;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// One app, one phone: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PridaRex.Tests
{
    /// <summary>A fresh API stand-in (seeded state) on a free loopback port, for one test.</summary>
    public sealed class ApiStandIn : IDisposable
    {
        readonly Process _process;
        public string Url { get; }
        /// <summary>The file the stand-in keeps its state in: what the server stored.</summary>
        public string Estado { get; } = Path.Combine(Path.GetTempPath(), $"pridarex-api-{Guid.NewGuid():N}.json");

        public ApiStandIn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}/";
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "PridaRex.slnx"))) dir = Path.GetDirectoryName(dir);
            _process = Process.Start("dotnet", $"\"{Path.Combine(dir, "stubs/Api/bin/Debug/net10.0/Api.dll")}\" --urls http://127.0.0.1:{port} --state \"{Estado}\" --Logging:LogLevel:Default=Warning");
            using var http = new HttpClient();
            for (int i = 0; i < 200; i++)
            {
                try { if (http.GetAsync(Url).Result.IsSuccessStatusCode) return; } catch (AggregateException) { }
                Thread.Sleep(50);
            }
            throw new InvalidOperationException("the API stand-in did not start");
        }

        public void Dispose()
        {
            try { _process.Kill(); _process.WaitForExit(); } catch (InvalidOperationException) { }
            File.Delete(Estado);
        }
    }

    /// <summary>
    /// Base of the tests: the app on the phone stand-in (started once), a fresh API stand-in for each
    /// test, settings cleared and pointed at it, no GPS position yet, and the app back at its first page.
    /// </summary>
    public abstract class PruebaApp : IDisposable
    {
        public const string Conductor1 = "juan.perez@pridarex.mx", Password1 = "Conductor1";

        static readonly Lazy<Pantalla> Telefono_ = new Lazy<Pantalla>(() =>
        {
            Environment.SetEnvironmentVariable("PLUGIN_SETTINGS_FILE", Path.Combine(Path.GetTempPath(), $"pridarex-tests-{Environment.ProcessId}.json"));
            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo("es-MX");
            CrossSettings.Current.Clear();
            Settings.ApiUri = "http://127.0.0.1:1/api/";
            return new Pantalla(Telefono.Start(() => new App()));
        });

        protected readonly ApiStandIn Api = new ApiStandIn();
        protected Pantalla Pantalla => Telefono_.Value;
        protected Telefono Telefono => Telefono.Current;
        protected App App => (App)Application.Current;

        protected PruebaApp()
        {
            _ = Pantalla;
            Telefono.Run(() =>
            {
                foreach (var alert in Telefono.Alerts.ToList())
                    if (alert is AlertArguments a) a.SetResult(false); else ((ActionSheetArguments)alert).SetResult(null);
                Telefono.Alerts.Clear();
                CrossSettings.Current.Clear();
                CrossGeolocator.Current.ClearPosition();
                Settings.ApiUri = Api.Url + "api/";
                Settings.TokenUri = Api.Url + "Token";
                Settings.PlacesUri = Api.Url + "maps/api/place/";
                var navigation = Application.Current.MainPage.Navigation;
                while (navigation.ModalStack.Count > 0) navigation.PopModalAsync(false);
                App.MostrarPaginaPrincipal();
            });
        }

        /// <summary>Carries out the commands on the phone, as a person types them, and answers the last screen.</summary>
        protected string Hacer(params string[] comandos)
        {
            string pantalla = null;
            foreach (var comando in comandos)
            {
                pantalla = Pantalla.Execute(comando);
                Assert.False(pantalla.StartsWith("! no button"), pantalla);
            }
            return pantalla;
        }

        /// <summary>Starts a route day through the app's own model, as another run of the app would.</summary>
        protected void Iniciar(long idRutaDia) => Assert.False(new RutaModel().PutAsync(idRutaDia, (int)RutaDiaProgreso.Iniciada).Result.Error);

        /// <summary>Answers every alert open (the phone starts with no GPS position: one alert per check).</summary>
        protected string Responder()
        {
            var pantalla = Hacer("screen");
            while (Telefono.Alerts.Count > 0) pantalla = Hacer("answer Ok");
            return pantalla;
        }

        /// <summary>Starts the app again over the same settings file, as the phone does once the app was closed.</summary>
        protected string Reiniciar()
        {
            Telefono.Run(() =>
            {
                MessagingCenter.Unsubscribe<App>(Application.Current, "StartLocation");
                MessagingCenter.Unsubscribe<App>(Application.Current, "StopLocation");
                Application.Current = new App();
                Application.Current.SendStart();
            });
            return Hacer("screen");
        }

        /// <summary>The type of the page on screen.</summary>
        protected Page Mostrada => Telefono.Shown;

        /// <summary>Signs in on the login screen; the app moves on to the routes.</summary>
        protected string IniciarSesion(string usuario = Conductor1, string password = Password1) =>
            Hacer($"type Login {usuario}", $"type Password {password}", "tap Ingresar");

        public void Dispose() => Api.Dispose();
    }
}
