/*
 * Fetches routes through RutaBusquedaModel and shows them as one card group per day in the
 * bindable Rutas collection. BuscarCommand runs BuscarRutas, which clears Rutas and hides the
 * start option before the request. Once the result arrives, BuscarRutas either shows an error
 * alert or fills Rutas on the main thread, then clears IsLoading.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using PridaRex.Entities;
using PridaRex.Models;

namespace PridaRex.ViewModel
{
    public class RutasViewModel : VellaroViewModelBase
    {
        ObservableCollection<RutaDiaCardGroup> rutas;
        bool isVisibleIniciar = false;

        public INavigation Navigation { get; set; }

        public ICommand BuscarCommand { get; set; }

        public ObservableCollection<RutaDiaCardGroup> Rutas
        {
            get => rutas;
            set
            {
                rutas = value;
                RaisePropertyChanged("Rutas");
            }
        }

        public bool IsVisibleIniciar
        {
            get => isVisibleIniciar;
            set
            {
                isVisibleIniciar = value;
                RaisePropertyChanged("IsVisibleIniciar");
            }
        }

        public RutasViewModel(INavigation navigation) : base(navigation)
        {
            BuscarCommand = new Command(async () => await BuscarRutas());
        }

        public async Task BuscarRutas()
        {
            IsLoading = true;
            IsVisibleIniciar = false;

            // Replacing the collection raises a Rutas change before the request, so groups from an
            // earlier search disappear while loading.
            Rutas = new ObservableCollection<RutaDiaCardGroup>();
            var model = new RutaBusquedaModel();
            var result = await model.PostAsync();
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    // Headers are ordered by the latest Fecha inside each FechaString group, not
                    // by the header text. For example, a header whose newest item is at 08:00 the
                    // next day sorts after one whose newest item is at 10:00 today.
                    var agrupada = result.Result.GroupBy(x => x.FechaString).Select(x => new { Header = x.Key, Fecha = x.Max(y => y.Fecha) }).OrderBy(x => x.Fecha).ToList();
                    foreach (var grupo in agrupada)
                    {                   
                        // Each header rescans the whole result list, and items inside a card are
                        // sorted by their own Fecha.
                        var rutaDia = result.Result.Where(x => x.FechaString == grupo.Header).OrderBy(x => x.Fecha).ToList();
                        RutaDiaCardGroup ruta = new RutaDiaCardGroup(rutaDia);
                        ruta.Heading = grupo.Header;
                        Rutas.Add(ruta);
                        RaisePropertyChanged("Rutas");
                    }
                }

                // Runs after either branch, including after the error alert has been dismissed.
                IsLoading = false;
            });
        }
    }
}
