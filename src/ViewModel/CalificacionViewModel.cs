/*
 * Loads pending ratings through CalificacionModel and lets the view save them one at a time. The
 * constructor starts Buscar without awaiting it; Buscar replaces the collection and fills it on
 * the main thread. GuardarCalificacion posts one rating and removes the saved row. Once the list
 * is empty, it raises a "Close" property change that the view can use to close itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Views;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    public class CalificacionViewModel : VellaroViewModelBase
    {
        private ObservableCollection<CalificacionPendiente> _calificacionesPendientes;
        /// <summary>
        /// The collection is replaced, not cleared, on each search, so the setter raises a change
        /// notification for the new instance.
        /// </summary>
        public ObservableCollection<CalificacionPendiente> CalificacionesPendientes
        {
            get
            {
                return _calificacionesPendientes;

            }
            set
            {
                _calificacionesPendientes = value;
                RaisePropertyChanged(nameof(CalificacionesPendientes));
            }
        }

        private int _calificacion;
        public int Calificacion
        {
            get
            {
                return _calificacion;
            }
            set
            {
                _calificacion = value;
                RaisePropertyChanged(nameof(Calificacion));
            }
        }

        private string _comentarios;
        public string Comentarios
        {
            get
            {
                return _comentarios;
            }
            set
            {
                _comentarios = value;
                RaisePropertyChanged(nameof(Comentarios));
            }
        }

        public CalificacionViewModel()
        {
            CalificacionesPendientes = new ObservableCollection<CalificacionPendiente>();
            // Not awaited, so the constructor returns while the request runs and the list fills in
            // later.
            Buscar();
        }

        public async Task Buscar()
        {
            IsLoading = true;

            // A fresh collection is assigned before the request, so rows from a previous search
            // are dropped at once.
            CalificacionesPendientes = new ObservableCollection<CalificacionPendiente>();
            CalificacionModel model = new CalificacionModel();

            var result = await model.GetAsync();

            // Alerts and collection changes run on the main thread because they touch bound UI;
            // IsLoading is reset there on both outcomes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                    await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                else
                    foreach (var calificacionPendiente in result.Result)
                        CalificacionesPendientes.Add(calificacionPendiente);

                IsLoading = false;
            });
        }

        public async Task GuardarCalificacion(CalificacionPendiente calificacionPendiente, int calificacion, string comentarios = null)
        {
            CalificacionModel model = new CalificacionModel();

            // Only the row's IdRutaCliente is sent, and comentarios may be null.
            var result = await model.PostAsync(calificacionPendiente.IdRutaCliente, calificacion, comentarios);

            if (result.Error)
            {
                await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                // The row stays in the list while unsaved: it is added back only if it is gone.
                if (!CalificacionesPendientes.Contains(calificacionPendiente))
                    CalificacionesPendientes.Add(calificacionPendiente);
            }
            else
            {
                // If the row is not in the list, Remove changes nothing.
                CalificacionesPendientes.Remove(calificacionPendiente);
                if (!CalificacionesPendientes.Any())
                {
                    await App.Current.MainPage.DisplayAlert("Gracias", "Gracias por completar las calificaciones", "OK");
                    // This class has no Close property; the raised name only signals the view
                    // after the last rating is saved.
                    RaisePropertyChanged("Close");
                }
            }
        }
    }
}
