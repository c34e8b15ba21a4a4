/*
 * Shows one corporate transport service and lets the user change its destination. The constructor
 * starts Buscar without awaiting it, so Transporte is an empty instance until the request
 * finishes. When the request finishes, Buscar replaces Transporte on the main thread.
 * DireccionCommand opens an address search page; when that page reports completion, the chosen
 * location is posted with the current Transporte's ids and, on success, copied into its
 * destination fields.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;

using PridaRex.Views;
using PridaRex.Models;
using PridaRex.Entities;

namespace PridaRex.ViewModel
{
    public class ServicioCorporativoViewModel : VellaroViewModelBase
    {
        TransporteServicio _transporte;
        public TransporteServicio Transporte
        {
            get { return _transporte; }
            set
            {
                _transporte = value;
                RaisePropertyChanged("Transporte");
            }
        }

        public INavigation Navigation { get; set; }

        public ICommand DireccionCommand {get; set;}

        public ServicioCorporativoViewModel(INavigation navigation,long idServicioCorporativoTransporte)
        {
            Transporte = new TransporteServicio();

            // The load continues after the constructor returns; Buscar does not use Navigation,
            // which is assigned afterwards.
            Buscar(idServicioCorporativoTransporte);
            Navigation = navigation;
            DireccionCommand = new Xamarin.Forms.Command(async () => await Direccion());
        }

        public async Task Buscar(long idServicioCorporativoTransporte)
        {
            IsLoading = true;
            // A blank instance is shown during loading and stays in place if the request fails.
            Transporte = new TransporteServicio();
            
            var model = new ServicioCorporativoTransporteModel();
            var result = await model.GetTransporteAsync(idServicioCorporativoTransporte);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    Transporte = result.Result;
                }

                // Raised again after both branches, so bindings refresh even when an error left
                // the blank instance.
                RaisePropertyChanged("Transporte");
                IsLoading = false;
            });
        }

        public async Task Direccion()
        {
            var page = new BusquedaDireccionPage();
            // The page is pushed only when no page of the same type is already on the navigation
            // or modal stack, so repeated taps don't stack copies. Otherwise the instance built
            // above is simply dropped.
            if (!Navigation.NavigationStack.Any(x => x.GetType() == page.GetType()) && !Navigation.ModalStack.Any(x => x.GetType() == page.GetType()))
            {
                page.RegistroCompletado += async (object sender, EventArgs e) =>
                {
                    // The location is read before popping, while the page is still in hand; a null
                    // location means nothing is sent and no loading is shown.
                    var ubicacion = page.Ubicacion;
                    await Navigation.PopAsync();
                    if (ubicacion != null)
                    {
                        IsLoading = true;
                        var model = new ServicioCorporativoModel();
                        // Uses Transporte as it is when the event fires, so the ids come from
                        // Buscar's result only if that load has already finished.
                        var result = await model.PostAsync(Transporte.IdTransporte, Transporte.IdServicioCorporativo, ubicacion.Latitud, ubicacion.Longitud, ubicacion.Direccion);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (result.Error)
                            {
                                await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                            }
                            else
                            {
                                // The destination fields are changed in place, which doesn't go
                                // through the Transporte setter; the explicit raise below
                                // refreshes the bindings.
                                Transporte.DestinoLatitud = ubicacion.Latitud;
                                Transporte.DestinoLongitud = ubicacion.Longitud;
                                Transporte.DestinoDireccion = ubicacion.Direccion;
                                RaisePropertyChanged("Transporte");
                            }
                            IsLoading = false;
                        });
                    }
                };
                await Navigation.PushAsync(page);
            }
        }
    }
}
