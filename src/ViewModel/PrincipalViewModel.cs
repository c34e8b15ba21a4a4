/*
 * Loads the list of route-day cards from the server and offers a command to start a trip, which
 * opens the stop page. The constructor stores the navigation it is given, creates both commands
 * and starts BuscarRutas without awaiting it.
 */
using PridaRex.Entities;
using PridaRex.Helpers;
using PridaRex.Models;
using PridaRex.Views;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    public class PrincipalViewModel : VellaroViewModelBase
    {
        private List<RutaDiaCard> rutas;
        private bool isVisibleIniciar;
        /// <summary>
        /// Set from the constructor; IniciarViaje pushes onto it.
        /// </summary>
        public INavigation Navigation { get; set; }
        public ICommand BuscarCommand { get; set; }
        public ICommand IniciarViajeCommand { get; set; }
        public List<RutaDiaCard> Rutas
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

        public PrincipalViewModel(INavigation navigation)
        {
            Navigation = navigation;
            BuscarCommand = new Command(async () => await BuscarRutas());
            IniciarViajeCommand = new Command(async () => await IniciarViaje());
            BuscarRutas();
        }
        public async Task BuscarRutas()
        {
            IsLoading = true;
            IsVisibleIniciar = false;
            // The list and the start flag are reset before the request, so a reload first shows an
            // empty list.
            Rutas = new List<RutaDiaCard>();
            RutaBusquedaModel model = new RutaBusquedaModel();
            RootObject<List<RutaDiaCard>> result = await model.PostAsync();
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    // On error, Rutas stays as the empty list set above.
                    Rutas = result.Result;
                }
                IsLoading = false;
            });
        }
        public async Task IniciarViaje()
        {
            // The route-day id passed here is always 0.
            ParadaPage page = new ParadaPage(0);
            // The push is not awaited, so the method completes as soon as navigation starts.
            Navigation.PushAsync(page);
        }

    }
}
