/*
 * Pages through notifications ten at a time and appends each page to an observable list. Pagina
 * holds the next page index to request, and TotalPages holds the count reported by the last
 * successful call. Pagina at zero means start over. Buscar ignores calls while a load is running,
 * and BuscarCommand resets the paging state before calling it. A successful load also clears the
 * app badge and the stored unread count.
 */
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Resources;

using System.Collections.Generic;
using System.Threading.Tasks;


using Plugin.Badge;

using System.Collections.ObjectModel;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;

namespace PridaRex.ViewModel
{
    public class NotificacionesViewModel : VellaroViewModelBase
    {
        private int _pagina;
        private ObservableCollection<Notificaciones> _notificaciones;
        private bool _sinNotificaciones;
        public bool SinNotificaciones
        {
            get
            {
                return _sinNotificaciones;
            }
            set
            {
                _sinNotificaciones = value;
                RaisePropertyChanged("SinNotificaciones");
            }
        }

        public int Pagina
        {
            get
            {
                return _pagina;
            }
            set
            {
                _pagina = value;
                RaisePropertyChanged("Pagina");
            }
        }

        public ObservableCollection<Notificaciones> Notificaciones
        {
            get
            {
                return _notificaciones;
            }
            set
            {
                _notificaciones = value;
                RaisePropertyChanged("Notificaciones");
            }
        }
        public int TotalPages { get; set; }

        public NotificacionesViewModel()
        {
            Pagina = 0;
            TotalPages = 0;
            Notificaciones = new ObservableCollection<Notificaciones>();
        }

        public async Task Buscar()
        {
            // Starting from page zero discards any earlier list and page count, so a reload never
            // mixes old and new items; this happens even while another load is still running.
            if (Pagina == 0)
            {
                TotalPages = 0;
                Notificaciones = new ObservableCollection<Notificaciones>();
            }

            // While a load is in flight, further calls return at once, so the same page is never
            // requested twice in parallel.
            if (!IsLoading)
            {
                IsLoading = true;
                NotificacionesModel model = new NotificacionesModel();
                // Page index is Pagina and page size is 10; e.g. after two successful loads Pagina
                // is 2, so the next request asks for index 2 with ten items.
                RootObject<List<Notificaciones>> result = await model.GetListAsync(Pagina, 10);
                // An empty page sets SinNotificaciones to true, which the view can use to show an
                // empty state; Pagina stays where it is.
                if (result.Result?.Count == 0)
                {
                    SinNotificaciones = true;
                    IsLoading = false;
                }
                else
                {
                    // A null Result makes the count check compare null with 0, which is false
                    // rather than throwing, so such responses, errors included, come here and are
                    // sorted on the UI thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (result.Error)
                        {
                            await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                        }
                        else
                        {
                            // Success resets the unread indicators: the badge is cleared, the
                            // stored counter is set to zero, and a "Notificaciones" message is
                            // sent with the App as sender for any subscriber.
                            CrossBadge.Current.ClearBadge();
                            Settings.Notificaciones = 0;
                            MessagingCenter.Send<App>((App)Application.Current, "Notificaciones");
                            foreach (var item in result.Result)
                            {
                                Notificaciones.Add(item);
                            }
                            TotalPages = result.TotalPages;
                            // Pagina advances only after a successful page, so a failed request is
                            // retried at the same index on the next call.
                            Pagina++;
                        }
                        // Cleared even after an error, because this branch is reached only with a
                        // non-empty or missing list.
                        SinNotificaciones = false;
                        IsLoading = false;
                    });
                }
            }
        }

        public RelayCommand BuscarCommand
        {
            get => new RelayCommand(async () =>
            {
                // Setting Pagina to 0 makes Buscar start over from the first page; each read of
                // the property builds a new command.
                Notificaciones = new ObservableCollection<Notificaciones>();
                Pagina = 0;
                TotalPages = 0;
                await Buscar();
            });
        }
    }
}
