/*
 * Drives the stop screen for one route day: it loads the current stop card, opens passenger
 * validation for it and reports leaving the stop. BuscarParada is the central load. SalidaEstacion
 * reports departure from the current stop and then calls BuscarParada again. Pasajeros reads the
 * stop id from whatever Parada currently holds. When the server answers with the error text
 * FINALIZADO, the rating page is shown instead of the card.
 */
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Resources;
using PridaRex.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    public class ParadaViewModel : VellaroViewModelBase
    {
        private RutaDiaCardPunto parada;
        private string textoParada;
        /// <summary>
        /// Route day id from the constructor; it is used both to load the stop and to open
        /// passenger validation.
        /// </summary>
        long idRutaDia;
        private bool isVisibleIniciar;

        public ICommand BuscarCommand { get; set; }
        public ICommand PasajerosCommand { get; set; }
        public RutaDiaCardPunto Parada
        {
            get => parada;
            set
            {
                parada = value;
                RaisePropertyChanged("Parada");
            }
        }
        public string TextoParada
        {
            get => textoParada;
            set
            {
                textoParada = value;
                RaisePropertyChanged("TextoParada");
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

        public ParadaViewModel(INavigation navigation, long idRutaDia) : base(navigation)
        {
            IsLoading = true;
            this.idRutaDia = idRutaDia;
            // Both commands wrap the async methods. The constructor's own BuscarParada call is not
            // awaited, so the page starts with IsLoading already true.
            BuscarCommand = new Command(async () => await BuscarParada());
            PasajerosCommand = new Command(async () => await Pasajeros());
            BuscarParada();
        }

        public async Task BuscarParada()
        {
            IsLoading = true;
            // Parada is replaced by an empty card before the request, so bindings show blank
            // fields and Pasajeros reads that empty card's id until the result arrives.
            Parada = new RutaDiaCardPunto();
            ParadaConductorModel model = new ParadaConductorModel();
            RootObject<RutaDiaCardPunto> result = await model.GetAsync(idRutaDia);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    // FINALIZADO is compared as an exact string; any other error text is shown as
                    // an alert with an empty title.
                    if (result.ErrorDescription == "FINALIZADO")
                    {
                        await Navigation.PushModalAsync(new CalificacionPage());
                        // Subscribes after the modal page has been pushed; the rating page closing
                        // then pops the page once and ends the subscription.
                        MessagingCenter.Subscribe<CalificacionPage>(this, "CloseCalificacion", (viewModel) =>
                        {
                            MessagingCenter.Unsubscribe<CalificacionPage>(this, "CloseCalificacion");
                            // When the rating page signals, the page on the regular navigation
                            // stack is popped with PopAsync, not with a modal pop.
                            Navigation.PopAsync();
                        });
                    }
                    else
                        await Application.Current.MainPage.DisplayAlert("", result.ErrorDescription, "Ok");
                }
                else
                {
                    Parada = result.Result;
                }
                // Runs after every branch, including after the rating page has been pushed.
                IsLoading = false;
            });
        }

        public async Task Pasajeros()
        {
            ValidarPasajerosPage page = new ValidarPasajerosPage(idRutaDia, Parada.IdRutaDiaPunto);
            await Navigation.PushModalAsync(page);
        }

        public async Task SalidaEstacion()
        {
            IsLoading = true;
            // The id is read once before the request, so the value sent and the value stored are
            // the same even if Parada changes in between.
            long id = Parada.IdRutaDiaPunto;
            ParadaConductorModel model = new ParadaConductorModel();
            RootObject result = await model.PutAsync(id);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
                else
                {
                    // The stored stop id is written only on success, and then the card is reloaded
                    // from the server.
                    Settings.IdRutaDiaPunto = id;
                    await BuscarParada();
                }
                // BuscarParada sets IsLoading itself and clears it from its own UI-thread
                // callback; this line clears it again after that reload has been awaited.
                IsLoading = false;
            });
        }

        public override void Cleanup()
        {
            // Navigation is released before the base cleanup. Pasajeros and the rating flow both
            // use it, so they must not run after Cleanup.
            Navigation = null;
            base.Cleanup();
        }

    }
}
