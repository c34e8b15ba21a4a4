/*
 * Shows one stop of a route day and decides whether the device is near enough to it to offer the
 * departure slider. The constructor builds a ParadaViewModel and binds it. When the view model
 * replaces Parada, or when the page appears, one GPS fix is taken and checked by ValidarParada.
 * While the page is visible, "UbicacionChanged" messages from App feed ValidarParada again.
 * OnAppearing sends "StartLocation" and OnDisappearing sends "StopLocation" and unsubscribes, so
 * these two stay paired.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using PridaRex.Entities;
using PridaRex.Helpers;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PridaRex.ViewModel;
namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParadaPage : ContentPage
    {
        ParadaViewModel _vm;
        long idRutaDia;
        /// <summary>
        /// Hides the navigation bar before InitializeComponent. It subscribes to PropertyChanged
        /// before setting BindingContext, so a later change of Parada already triggers a position
        /// check.
        /// </summary>
        public ParadaPage(long idRutaDia)
        {
            this.idRutaDia = idRutaDia;
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ParadaViewModel(Navigation, idRutaDia);
            _vm.PropertyChanged += _vm_PropertyChanged;
            this.BindingContext = _vm;
        }

        /// <summary>
        /// Only a change of Parada re-runs the check. The check awaits GPS, but this handler does
        /// not wait for it.
        /// </summary>
        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Parada")
            {
                this.ValidaUbicacion();
            }
        }

        public async void Handle_SlideCompleted(object sender, EventArgs e)
        {
            await _vm.SalidaEstacion();
        }
        /// <summary>
        /// Subscribes before asking App to start location updates, so updates sent right after
        /// "StartLocation" reach ValidarParada.
        /// </summary>
        protected async override void OnAppearing()
        {
            MessagingCenter.Subscribe<App, Punto>((App)Xamarin.Forms.Application.Current, "UbicacionChanged", (sender, ubicacion) =>
            {
                if (_vm != null)
                {
                    ValidarParada(ubicacion.Latitud, ubicacion.Longitud);
                }
            });
            MessagingCenter.Send((App)Xamarin.Forms.Application.Current, "StartLocation");
            // Checked after subscribing, so leaving the page during this check (up to about 10
            // seconds) leaves nothing subscribed or listening.
            await this.ValidaUbicacion();
            base.OnAppearing();
        }

        /// <summary>
        /// Hides the start control and shows loading while it waits for a fix. Without a fix it
        /// alerts and leaves the control hidden; with one, ValidarParada decides.
        /// </summary>
        async Task ValidaUbicacion()
        {
            _vm.IsLoading = true;
            _vm.IsVisibleIniciar = false;
            var currentPosition = await GetCurrentPosition();
            if (currentPosition == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", "No se encontro el GPS.", "Ok");
            }
            else
            {
                ValidarParada(currentPosition.Latitude, currentPosition.Longitude);
            }
            _vm.IsLoading = false;


        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Send((App)Xamarin.Forms.Application.Current, "StopLocation");
            MessagingCenter.Unsubscribe<App, Punto>((App)Xamarin.Forms.Application.Current, "UbicacionChanged");
            base.OnDisappearing();
        }

        /// <summary>
        /// The sheet has a single option. Cancel or dismissal gives an answer other than
        /// "Necesidades", so nothing opens.
        /// </summary>
        async void MainLabelNavigation_OnClicked(object sender, EventArgs e)
        {

            var options = new[] { "Necesidades" };
            var answer = await DisplayActionSheet("Seleccione una opción", "Cancelar", null, options);
            if (answer == "Necesidades")
            {
                await Navigation.PushModalAsync(new NecesidadesPage(idRutaDia, _vm.Parada.IdRutaDiaPunto));
            }

        }

        /// <summary>
        /// Needs _vm.Parada to be set, since its coordinates are read here. The start control shows
        /// only when the distance from PositionHelper is below Settings.RadioUbicacion; otherwise
        /// the label changes to the next-stop text.
        /// </summary>
        public void ValidarParada(double latitud, double longitud)
        {
            ResourceManager resourceManager = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo cultura = CrossMultilingual.Current.CurrentCultureInfo;
            _vm.TextoParada = resourceManager.GetString("ESTACIONACTUAL", cultura);
            _vm.IsVisibleIniciar = true;
          
            PositionHelper pHelper = new PositionHelper();
            if (pHelper.Distance(latitud, longitud, _vm.Parada.Latitud, _vm.Parada.Longitud, 'K') < Entities.Settings.RadioUbicacion)
            {
                _vm.TextoParada = "ESTACIÓN ACTUAL";
                _vm.IsVisibleIniciar = true;
            }
            else
            {
                _vm.TextoParada = "PRÓXIMA ESTACIÓN";
                _vm.IsVisibleIniciar = false;
            }
        }
        /// <summary>
        /// Tries for a fix for up to 5 seconds. If none arrives and geolocation is available and
        /// enabled, it tries once more, so the wait can reach about 10 seconds.
        /// </summary>
        public static async Task<Position> GetCurrentPosition()
        {
            Position position = null;

            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 100;
                position = await locator.GetPositionAsync(new TimeSpan(0, 0, 5), null, false);

                if (position != null) return position;
                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    return null;
                }

                position = await locator.GetPositionAsync(new TimeSpan(0, 0, 5), null, false);

            }
            catch (Exception)
            {
            }

            // Any exception, including a timeout, is swallowed, so callers only see null or a
            // position.
            return position;
        }


    }
}
