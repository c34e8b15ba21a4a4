/*
 * Shows one notification fetched by its id. The constructor installs an empty Notificacion so
 * bindings have an object before the fetch finishes, then starts Buscar without awaiting it.
 * Buscar asks NotificacionesModel for the record and, on the UI thread, either replaces the
 * placeholder or shows the error and keeps it.
 */
using GalaSoft.MvvmLight;
using PridaRex.Entities;
using PridaRex.Models;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    public class NotificacionViewModel : VellaroViewModelBase
    {
        private Notificacion _notificacion;
        public Notificacion Notificacion
        {
            get
            {
                return _notificacion;
            }
            set
            {
                _notificacion = value;
                RaisePropertyChanged("Notificacion");
            }
        }

        public NotificacionViewModel(long idNotificacion)
        {
            Notificacion = new Notificacion();
            Buscar(idNotificacion);
        }

        public async Task Buscar(long idNotificacion)
        {
            IsLoading = true;
            NotificacionesModel model = new NotificacionesModel();
            RootObject<Notificacion> result = await model.GetAsync(idNotificacion);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
                else
                {
                    Notificacion = result.Result;
                }
                // Cleared on both branches, and on the error branch only after the alert has been
                // dismissed.
                IsLoading = false;
            });
        }

    }
}
