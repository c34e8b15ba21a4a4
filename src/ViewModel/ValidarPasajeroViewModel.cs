/*
 * Loads the riders of one route day, groups them by stop, filters them by name, and queues the
 * ticked ones for saving with the device position. The constructor stores the route ids and starts
 * Buscar, which fetches the list through PasajerosModel and builds the stop groups on the UI
 * thread. Setting TextoBusqueda rebuilds ListaFiltrada from Pasajeros, while GuardarCommand reads
 * Pasajeros directly. Saving waits until Settings.PasajeroSubeBajaPendienteBlock is clear, appends
 * the records to Settings, and closes the modal page.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    public class ValidarPasajeroViewModel : VellaroViewModelBase
    {
        /// <summary>
        /// Holds every stop group loaded by Buscar; ListaFiltrada is what the search shows and,
        /// after a load, is the same instance until a search text is set.
        /// </summary>
        private ObservableCollection<PasajerosEstacionGroup> _pasajeros;
        private ObservableCollection<PasajerosEstacionGroup> _listaFiltrada;
        private string _textoBusqueda;
        public long IdRutaDia;
        public long IdRutaDiaPuntoActual;

        public ObservableCollection<PasajerosEstacionGroup> Pasajeros
        {
            get { return _pasajeros; }

            set
            {
                _pasajeros = value;
                RaisePropertyChanged("Pasajeros");
            }
        }

        public ObservableCollection<PasajerosEstacionGroup> ListaFiltrada
        {
            get { return _listaFiltrada; }

            set
            {
                _listaFiltrada = value;
                RaisePropertyChanged("ListaFiltrada");
            }
        }

        public string TextoBusqueda
        {
            get
            {
                return _textoBusqueda;
            }

            set
            {
                _textoBusqueda = value;

                // Filtering runs only when groups exist; otherwise ListaFiltrada keeps its current
                // value. Matching lowercases both sides, so "ana" matches "Mariana". Stops with no
                // match are dropped, and each kept stop gets a new group carrying the original id
                // and name.
                if (Pasajeros != null && Pasajeros.Any())
                {
                    ListaFiltrada = new ObservableCollection<PasajerosEstacionGroup>();
                    foreach (var estacion in Pasajeros)
                    {
                        var estacionFiltrada = estacion.Where(y => y.Nombre.ToLower().Contains(_textoBusqueda.ToLower())).ToList();
                        if (estacionFiltrada.Any())
                        {
                            var estacionGroup = new PasajerosEstacionGroup(estacionFiltrada);
                            estacionGroup.IdRutaDiaPunto = estacion.IdRutaDiaPunto;
                            estacionGroup.NombreEstacion = estacion.NombreEstacion;
                            ListaFiltrada.Add(estacionGroup);
                        }
                    }
                }
            }
        }

        public ValidarPasajeroViewModel(INavigation navigation, long idRutaDia, long idRutaDiaPuntoActual) : base(navigation)
        {
            Pasajeros = new ObservableCollection<PasajerosEstacionGroup>();
            ListaFiltrada = new ObservableCollection<PasajerosEstacionGroup>();

            IdRutaDia = idRutaDia;
            IdRutaDiaPuntoActual = idRutaDiaPuntoActual;
            // Buscar is not awaited, so the constructor returns while loading goes on and
            // Pasajeros stays empty until the result is applied.
            Buscar();
        }

        public async Task Buscar()
        {
            IsLoading = true;
            // Both lists are reset before the await so the previous riders are not shown while the
            // new list loads.
            Pasajeros = new ObservableCollection<PasajerosEstacionGroup>();
            ListaFiltrada = new ObservableCollection<PasajerosEstacionGroup>();
            var model = new PasajerosModel();
            var result = await model.GetListAsync(IdRutaDia, IdRutaDiaPuntoActual);

            // The result is applied on the UI thread because the bound collections are changed
            // here.
            Device.BeginInvokeOnMainThread(async () =>
            {

                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    // Sorting by IdRutaDiaPunto puts riders of one stop next to each other, and
                    // the loop closes a group each time the id changes. For stop ids 3, 3, 5, the
                    // third rider closes group 3 with two riders, and rider 5 is left in
                    // listaPasajeros. Each group takes its NombreEstacion from its first rider.
                    IOrderedEnumerable<Pasajero> pasajerosOrdenados = result.Result.OrderBy(x => x.IdRutaDiaPunto);
                    if (pasajerosOrdenados.Any())
                    {
                        var idEstacion = pasajerosOrdenados.First().IdRutaDiaPunto;
                        var nombreEstacion = pasajerosOrdenados.First().NombreEstacion;
                        var listaPasajeros = new List<Pasajero>();



                        foreach (var pasajeroOrdenado in pasajerosOrdenados)
                        {
                            if (pasajeroOrdenado.IdRutaDiaPunto != idEstacion)
                            {
                                var pasajerosEstacion = new PasajerosEstacionGroup(listaPasajeros);
                                pasajerosEstacion.IdRutaDiaPunto = idEstacion;
                                pasajerosEstacion.NombreEstacion = nombreEstacion;
                                Pasajeros.Add(pasajerosEstacion);
                                idEstacion = pasajeroOrdenado.IdRutaDiaPunto;
                                nombreEstacion = pasajeroOrdenado.NombreEstacion;
                                listaPasajeros = new List<Pasajero>();
                            }

                            listaPasajeros.Add(pasajeroOrdenado);
                        }

                        // The loop never closes the last group, so it is added here.
                        var pasajerosEstacionFinal = new PasajerosEstacionGroup(listaPasajeros);
                        pasajerosEstacionFinal.IdRutaDiaPunto = idEstacion;
                        pasajerosEstacionFinal.NombreEstacion = nombreEstacion;
                        Pasajeros.Add(pasajerosEstacionFinal);
                    }

                    // On error this is skipped and ListaFiltrada stays the empty collection set at
                    // the start. IsLoading is cleared in both branches, after the alert is
                    // dismissed.
                    ListaFiltrada = Pasajeros;
                }
                IsLoading = false;
            });
        }
        /// <summary>
        /// Tries one fix with a five-second timeout and false as the third argument. If that gives
        /// nothing and geolocation is available and enabled, it tries once more with true.
        /// Exceptions are logged and turned into a null result, so callers get null instead of an
        /// error.
        /// </summary>
        public static async Task<Plugin.Geolocator.Abstractions.Position> GetCurrentPosition()
        {

            Plugin.Geolocator.Abstractions.Position position = null;
            try
            {
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                locator.DesiredAccuracy = 100;

                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(5), null, false);

                if (position != null)
                    return position;

                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    return null;
                }

                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(5), null, true);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Unable to get location: " + ex);
            }

            if (position == null)
                return null;

            var output = string.Format("Time: {0} \nLat: {1} \nLong: {2} \nAltitude: {3} \nAltitude Accuracy: {4} \nAccuracy: {5} \nHeading: {6} \nSpeed: {7}",
                position.Timestamp, position.Latitude, position.Longitude,
                position.Altitude, position.AltitudeAccuracy, position.Accuracy, position.Heading, position.Speed);

            Debug.WriteLine(output);

            return position;
        }

        /// <summary>
        /// Being expression-bodied, the property builds a new command each time it is read.
        /// </summary>
        public XLabs.RelayCommand GuardarCommand => new XLabs.RelayCommand(async () =>
        {
            IsLoading = true;
            var position = await GetCurrentPosition();
            var aGuardar = new List<Entities.PasajeroSubeBaja>();
            // Every ticked rider is saved, also one hidden by the current search.
            foreach (var estacion in Pasajeros)
            {
                // Each ticked rider becomes a record stamped with the current stop rather than the
                // rider's own stop, the local time, and Sube as the boarding flag. Without a
                // position, latitude and longitude are stored as 0.
                var pasajerosEstacion = estacion.Where(x => x.Selected);
                aGuardar.AddRange(pasajerosEstacion.Select(x => new PasajeroSubeBaja()
                {
                    IdRutaCliente = x.IdRutaCliente,
                    IdRutaDiaPunto = IdRutaDiaPuntoActual,
                    Fecha = DateTime.Now,
                    Subio = x.Sube,
                    Latitud = position == null ? 0 : (decimal)position.Latitude,
                    Longitud = position == null ? 0 : (decimal)position.Longitude

                }));
            }

            // Polls every 500 ms until the pending block flag is cleared, and only then appends
            // the records to the pending list in Settings.
            while (Settings.PasajeroSubeBajaPendienteBlock)
            {
                await Task.Delay(500);
            }

            Settings.AddPasajeroSubeBaja(aGuardar);

            // The page closes once the records are queued, and IsLoading is reset only after the
            // pop completes.
            await Navigation.PopModalAsync();
            IsLoading = false;
        });
    }
}
