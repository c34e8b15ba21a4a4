/*
 * Builds a Google map page: on construction it creates and binds the view model, places the camera
 * at fixed default coordinates and zoom, turns off the map's built-in controls and applies a JSON
 * map style. When a route is tapped in a list, the map is cleared and redrawn with one pin per
 * stop, labelled with its time and name, plus the route's encoded path decoded into a translucent
 * line. The camera is then animated towards the route origin, and the view model is told to show
 * its start option.
 */
using System;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Plugin.Settings.Abstractions;
using GalaSoft.MvvmLight;
using PridaRex.Entities;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipalPage : ContentPage
    {
        PrincipalViewModel _vm;
        string _origenColor = "#DC0083";
        string _destinoColor = "#606060";
        string _lineColor = "#fd3f6a";

        double _defaultZoomLevel = 15;
        double _defaultLatitud = 19.432601;
        double _defaultLongitud = -99.133342;
        /// <summary>
        /// Tilt and rotation apply only to the camera move after a tap; the initial camera uses
        /// just position and zoom.
        /// </summary>
        double _tilt = 90;
        double _rotation = 0;
        /// <summary>
        /// Degrees of longitude added to the origin when centring the camera after a tap.
        /// </summary>
        double _delta = 0.008;


        public PrincipalPage()
        {

            InitializeComponent();
            Initialize();
        }

        void Initialize()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // The view model gets this page's Navigation, and the PropertyChanged handler is
            // attached before the view model becomes the binding context.
            _vm = new PrincipalViewModel(Navigation);
            _vm.PropertyChanged += _vm_PropertyChanged;
            BindingContext = _vm;

            map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(_defaultLatitud, _defaultLongitud), _defaultZoomLevel);

            map.UiSettings.ZoomControlsEnabled = false;
            map.UiSettings.CompassEnabled = false;
            map.UiSettings.MapToolbarEnabled = false;

            map.MapStyle = MapStyle.FromJson(Helpers.GooglePoints.MapStyle());
        }


        private async void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        async void OnItemTapped(object sender, System.EventArgs e)
        {
            var selectedItem = ((ListView)sender).SelectedItem;
            // A hard cast, so a selected item of any other type throws, while a null selection
            // passes through to the check below.
            RutaDiaCard ruta = (RutaDiaCard)selectedItem;
            if (ruta != null)
            {
                // Clearing first leaves only the tapped route's stops and path on the map.
                map.Polylines.Clear();
                map.Pins.Clear();

                foreach (var parada in ruta.Paradas)
                {
                    // Adding the stop's TimeSpan to DateTime.MinValue turns it into a DateTime so
                    // it can be formatted; e.g. 07:05:00 gives "07:05". The HH specifier is
                    // 24-hour, so 19:30 shows as "19:30".
                    DateTime dt = DateTime.MinValue + parada.Hora;
                    string hora = String.Format("{0:HH\\:mm}", dt);
                    // A stop with no address gets an empty pin address.
                    string address = (parada.Direccion != null) ? parada.Direccion : "";
                    string label = hora + " : " + parada.Nombre;
                    Pin pin = new Pin()
                    {
                        Type = PinType.Generic,
                        Label = label,
                        Address = address,
                        Position = new Position(parada.Latitud, parada.Longitud),
                        IsDraggable = false,
                        Flat = true,
                        Icon = BitmapDescriptorFactory.FromView(new Views.Common.BindingPinEstacionView())
                    };
                    map.Pins.Add(pin);
                }

                if (!String.IsNullOrWhiteSpace(ruta.Path))
                {
                    var path = Helpers.GooglePoints.Decode(ruta.Path);
                    Polyline polyline = new Polyline();
                    // MultiplyAlpha(0.5) halves the line colour's opacity.
                    polyline.StrokeColor = Color.FromHex(_lineColor).MultiplyAlpha(0.5);
                    polyline.StrokeWidth = 6;
                    polyline.IsClickable = false;
                    polyline.Tag = "POLYLINE";
                    foreach (var point in path)
                    {
                        polyline.Positions.Add(new Position(point.Latitude, point.Longitude));
                    }
                    map.Polylines.Add(polyline);
                }

                // The view centres east of the origin, e.g. an origin longitude of -99.133342
                // gives -99.125342.
                await map.AnimateCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(ruta.Origen.Latitud, ruta.Origen.Longitud + _delta), _defaultZoomLevel, _rotation, _tilt)));
                // Because the animation is awaited, this flag is set only after the camera move
                // finishes.
                _vm.IsVisibleIniciar = true;
            }
        }
    }
}
