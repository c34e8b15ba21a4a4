/*
 * Records a corporate transport trip for a number of passengers. The constructor keeps the trip id
 * and the chosen address with its coordinates. Guardar adds the device's current position and
 * NumeroPasajeros, then posts them as a ServicioCorporativoViaje. GetCurrentPosition is a static
 * helper that tries one five-second fix and, if that gives nothing while geolocation is on, tries
 * a second one; it returns null on any failure. On success a "Close" property change is raised for
 * the view, while an error only shows an alert.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Xamarin.Forms;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using GalaSoft.MvvmLight.Command;

using PridaRex.Models;
using PridaRex.Entities;

namespace PridaRex.ViewModel
{
    public class ServicioCorporativoPasajerosViewModel : VellaroViewModelBase
    {
        private int _numeroPasajeros;
        public int NumeroPasajeros
        {
            get { return _numeroPasajeros; }
            set
            {
                _numeroPasajeros = value;
                RaisePropertyChanged("NumeroPasajeros");
            }
        }

        private long _idServicioCorporativoTransporte;
        private string _direccion;
        private double _direccionLatitud;
        private double _direccionLongitud;

        public ServicioCorporativoPasajerosViewModel(long idServicioCorporativoTransporte, string direccion, double direccionLatitud, double direccionLongitud)
        {
            _idServicioCorporativoTransporte = idServicioCorporativoTransporte;
            _direccion = direccion;
            _direccionLatitud = direccionLatitud;
            _direccionLongitud = direccionLongitud;
            // The passenger count starts at one until the view changes it.
            NumeroPasajeros = 1;
        }

        public async Task Guardar()
        {
            IsLoading = true;
            // GetCurrentPosition returns null when location is unavailable or fails; the device
            // position is then sent as 0.
            var position = await GetCurrentPosition();

            var model = new ServicioCorporativoPasajeros();
            // The double coordinates are converted to decimal for the request; that cast throws
            // OverflowException for NaN or infinity.
            var viaje = new ServicioCorporativoViaje()
            {
                IdServicioCorporativoTransporte = _idServicioCorporativoTransporte,
                Direccion = _direccion,
                DireccionLatitud = (decimal)_direccionLatitud,
                DireccionLongitud = (decimal)_direccionLongitud,
                DispositivoLatitud = position == null ? 0 : (decimal)position.Latitude,
                DispositivoLongitud = position == null ? 0 : (decimal)position.Longitude,
                NumeroPasajeros = NumeroPasajeros,
            };
            var result = await model.PostAsync(viaje);
            // The alerts and the IsLoading reset run on the main thread after the post completes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Correcto", "Los datos de guardaron correctamente.", "OK");
                    // Only the name "Close" is raised, since there is no Close property here, so a
                    // listener has to match on that name.
                    RaisePropertyChanged("Close");
                }
                IsLoading = false;
            });
        }

        public static async Task<Position> GetCurrentPosition()
        {
            Position position = null;

            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 100; //100 meters

                // The first attempt waits up to five seconds; a null fix falls through to the
                // availability check below.
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(5));

                if (position != null)
                {
                    return position;
                }

                // When geolocation is unavailable or turned off, no second attempt is made.
                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    //not available or enabled
                    return null;
                }

                // The second five-second attempt passes no cancellation token and sets the
                // plugin's heading flag to true.
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(5), null, true);



            }
            catch (Exception ex)
            {
                // After any exception position is still null, because a non-null first fix has
                // already returned and nothing else assigns it.
                Debug.WriteLine("Unable to get location: " + ex);
            }

            if (position == null)
                return null;

            // The fix's details are written only to debug output, one field per line.
            var output = string.Format("Time: {0} \nLat: {1} \nLong: {2} \nAltitude: {3} \nAltitude Accuracy: {4} \nAccuracy: {5} \nHeading: {6} \nSpeed: {7}",
                                       position.Timestamp, position.Latitude, position.Longitude,
                                       position.Altitude, position.AltitudeAccuracy, position.Accuracy, position.Heading, position.Speed);

            Debug.WriteLine(output);

            return position;
        }

        #region Commands

        /// <summary>
        /// A new RelayCommand is created each time this property is read.
        /// </summary>
        public RelayCommand GuardarCommand => new RelayCommand(async () =>
        {
            Guardar();
        });

        #endregion
    }
}
