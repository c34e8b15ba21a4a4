/*
 * Loads a single text for a route day, optionally narrowed to one of its points, and exposes it
 * through the bindable Necesidades property. The constructor stores both ids and starts Buscar
 * without awaiting it, so the text arrives after construction has finished. Buscar fetches through
 * NeceisadesModel and applies the outcome on the UI thread.
 */
using PridaRex.Entities;
using PridaRex.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalaSoft.MvvmLight;

namespace PridaRex.ViewModel
{
    public class NecesidadesViewModel : VellaroViewModelBase
    {
        private string _necesidades;
        private long _idRutaDia;
        /// <summary>
        /// Null means no point was given; it is passed on unchanged to the model call.
        /// </summary>
        private long? _idRutaDiaPunto;

        public string Necesidades
        {
            get
            {
                return _necesidades;
            }
            set
            {
                _necesidades = value;
                RaisePropertyChanged("Necesidades");
            }
        }
        public NecesidadesViewModel(long idRutaDia, long? idRutaDiaPunto = null)
        {
            _idRutaDia = idRutaDia;
            _idRutaDiaPunto = idRutaDiaPunto;
            Buscar();
        }

        public async Task Buscar()
        {
            IsLoading = true;
            NeceisadesModel model = new NeceisadesModel();
            RootObject<string> result = await model.GetAsync(_idRutaDia, _idRutaDiaPunto);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                    // On failure, once the alert is dismissed, a change notice named "Close" is
                    // raised so a view watching PropertyChanged can close itself; Necesidades
                    // keeps its previous value.
                    RaisePropertyChanged("Close");
                }
                else
                    Necesidades = result.Result;
                // Cleared on both branches, and on the error branch only after the alert has been
                // dismissed.
                IsLoading = false;
            });
        }
    }
}
