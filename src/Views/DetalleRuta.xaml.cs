/*
 * Shows one route card on a Google map. The constructor builds the view model, sets a default
 * camera and style, then starts drawing: after a delay it adds a pin per stop and the decoded path
 * as a line, and moves the camera to the route origin. A view-model property change named
 * "AbrirParada" is re-raised as this page's AbrirParada event. Tapping a list item animates the
 * camera to that point, the slide control starts the route, and the menu opens a needs page
 * modally.
 */
using GalaSoft.MvvmLight;
using PridaRex.Entities;
using PridaRex.Helpers;
using PridaRex.ViewModel;
using PridaRex.Views.Common;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace PridaRex.Views
{
    public partial class DetalleRuta : ContentPage
    {
        /// <summary>
        /// Raised only through OnAbrirParada, with this page as sender and empty EventArgs.
        /// </summary>
        public event EventHandler AbrirParada;

        private DetalleRutaViewModel _vm;

        private string _origenColor = "#DC0083";
        private string _destinoColor = "#606060";
        private string _lineColor = "#fd3f6a";

        /// <summary>
        /// The initial camera, the move to the origin and each tapped point all use this zoom with
        /// the same rotation and tilt.
        /// </summary>
        private double _defaultZoomLevel = 15;
        private double _defaultLatitud = 19.432601;
        private double _defaultLongitud = -99.133342;
        private double _tilt = 90;
        private double _rotation = 0;

        public DetalleRuta(RutaDiaCard ruta)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            _vm = new DetalleRutaViewModel(Navigation, ruta);
            _vm.PropertyChanged += _vm_PropertyChanged;
            BindingContext = _vm;

            // The camera stays on this fixed default position until InicializarRuta moves it to
            // the route origin.
            map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(_defaultLatitud, _defaultLongitud), _defaultZoomLevel);
            map.UiSettings.ZoomControlsEnabled = false;
            map.UiSettings.CompassEnabled = false;
            map.UiSettings.MapToolbarEnabled = true;
            map.MapStyle = MapStyle.FromJson(GooglePoints.MapStyle());

            // InicializarRuta is async void, so the constructor returns before any pin or line is
            // drawn.
            InicializarRuta(ruta);
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The name is matched as a plain string, so renaming the view-model property silently
            // stops the event.
            if (e.PropertyName == "AbrirParada")
            {
                OnAbrirParada();
            }
        }

        private async void InicializarRuta(RutaDiaCard ruta)
        {
            // A null route leaves the map at the default position with no pins or line.
            if (ruta != null)
            {
                // esperar hasta que se dibuje la vista
                await Task.Delay(3000);

                // Clearing first means only this route's pins and line are on the map.
                map.Polylines.Clear();
                map.Pins.Clear();
                foreach (var parada in ruta.Paradas)
                {
                    // Adding the stop's TimeSpan to DateTime.MinValue turns it into a time that
                    // can be formatted. 13:05 stays "13:05", because HH is the 24-hour clock.
                    var horaInicio = DateTime.MinValue.Add(parada.Hora);
                    var hora = string.Format("{0:HH\\:mm}", horaInicio);
                    // A null address becomes an empty string for the pin.
                    string Direccion = parada.Direccion == null ? "" : parada.Direccion;
                    // For example, a stop at 13:05 named "Centro" gets the label "13:05 : Centro".
                    var title = hora +" : "+ parada.Nombre;

                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Label = title,
                        Address = Direccion,
                        Position = new Position(parada.Latitud, parada.Longitud),
                        IsDraggable = false,
                        Flat = true,
                        Icon = BitmapDescriptorFactory.FromView(new BindingPinEstacionView())
                    };

                    map.Pins.Add(pin);
                }

                // A null, empty or whitespace path draws no line, but the pins are still shown.
                if (!string.IsNullOrWhiteSpace(ruta.Path))
                {
                    var path = GooglePoints.Decode(ruta.Path);
                    var line = new Xamarin.Forms.GoogleMaps.Polyline();
                    // MultiplyAlpha(0.5) halves the alpha of the hex color, so the line is drawn
                    // half transparent.
                    line.StrokeColor = Xamarin.Forms.Color.FromHex(_lineColor).MultiplyAlpha(0.5);
                    line.StrokeWidth = 6;
                    line.IsClickable = false;
                    line.Tag = "POLYLINE";

                    foreach (var point in path)
                        line.Positions.Add(new Position(point.Latitude, point.Longitude));

                    map.Polylines.Add(line);
                }

                // The camera centers on the origin instead of fitting all pins, so ruta.Origen
                // must not be null here.
                await map.MoveCamera(CameraUpdateFactory.NewCameraPosition(
                                new CameraPosition(
                                     new Position(ruta.Origen.Latitud, ruta.Origen.Longitud),
                                     _defaultZoomLevel,
                                     _rotation,
                                     _tilt)));
            }

        }

        private async void OnItemTapped(object sender, EventArgs e)
        {
            // Requires the sender to be a ListView whose selected item is a RutaDiaCardPunto.
            var selectedItem = ((ListView)sender).SelectedItem;
            var punto = (RutaDiaCardPunto)selectedItem;

            // AnimateCamera gives an animated transition, unlike the instant MoveCamera used when
            // the route is first drawn.
            await map.AnimateCamera(CameraUpdateFactory.NewCameraPosition(
                            new CameraPosition(
                                 new Position(punto.Latitud, punto.Longitud),
                                 _defaultZoomLevel,
                                 _rotation,
                                 _tilt)));
        }

        public async void Handle_SlideCompleted(object sender, EventArgs e)
        {
            _vm.IniciarRuta();
        }

        protected virtual void OnAbrirParada()
        {
            AbrirParada?.Invoke(this, new EventArgs());
        }

        private async void MainLabelNavigation_OnClicked(object sender, EventArgs e)
        {
            string[] options = { "Necesidades" };

            string answer = await DisplayActionSheet("Seleccione una opción", "Cancelar", null, options);
            // Cancel or dismissing the sheet returns something other than the option text, so
            // nothing happens.
            if (answer == "Necesidades")
            {
                await Navigation.PushModalAsync(new NecesidadesPage(_vm.Ruta.IdRutaDia, null));
            }
        }
    }
}
