/*
 * Tracks device location, picks the start page from stored settings, and drains the pending upload
 * queue. The "StartLocation" message starts the geolocator and the "StopLocation" message stops
 * it. While it listens, each position change is sent out again as a "UbicacionChanged" message
 * carrying a Punto. OnStart processes the queue once, then again every 60 seconds for as long as
 * the app runs.
 */
using System;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<App>(this, "StartLocation", async (sender) =>
            {
                var locator = CrossGeolocator.Current;
                if (!locator.IsListening)
                {
                    // Detaching before attaching keeps exactly one handler on the shared locator,
                    // so repeated StartLocation messages never raise UbicacionChanged twice per
                    // fix.
                    locator.PositionChanged -= Locator_PositionChanged;
                    locator.PositionChanged += Locator_PositionChanged;
                    // Updates come at most every 5 seconds and only after the device moves at
                    // least 10 (the plugin's minimum distance, in metres).
                    await locator.StartListeningAsync(TimeSpan.FromSeconds(5), 10);
                }
            });

            MessagingCenter.Subscribe<App>(this, "StopLocation", async (sender) =>
            {
                var locator = CrossGeolocator.Current;
                // The handler is detached even when the locator is not listening, so a stop always
                // cuts the UbicacionChanged flow.
                locator.PositionChanged -= Locator_PositionChanged;
                if (locator.IsListening)
                {
                    await locator.StopListeningAsync();
                }
            });

            // A registered driver starts on the login page, which signs a confirmed driver in again.
            MainPage = Settings.Registrado ? new LoginPage() : (Page)new SignUpPage();
        }

        /// <summary>
        /// Pone como MainPage la pantalla que piden los Settings: registro, login o rutas.
        /// </summary>
        public void MostrarPaginaPrincipal()
        {
            // An unregistered user gets SignUpPage and a registered, confirmed user gets
            // RutasPage. A registered user who is not confirmed gets LoginPage. RutasPage is
            // wrapped in a NavigationPage so the pages under it can push and pop.
            if (!Settings.Registrado)
            {
                MainPage = new SignUpPage();
            }
            else if (Settings.Confirmado)
            {
                MainPage = new NavigationPage(new RutasPage());
            }
            else
            {
                MainPage = new LoginPage();
            }
        }

        private void Locator_PositionChanged(object sender, PositionEventArgs e)
        {
            // Copies only latitude and longitude out of the plugin's Position.
            MessagingCenter.Send<App, Punto>(this, "UbicacionChanged",
                new Punto { Latitud = e.Position.Latitude, Longitud = e.Position.Longitude });
        }

        protected override void OnStart()
        {
            new QueueModel().Process();

            // Returning true keeps the timer repeating. Each tick builds a fresh QueueModel, so no
            // instance state carries over between runs.
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                new QueueModel().Process();
                return true;
            });
        }
    }
}
