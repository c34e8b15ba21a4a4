/*
 * Shows one day's route and starts it. IniciarRuta marks the route as started on the server
 * through RutaModel.PutAsync. On success it stores the route's id, status and date in Settings and
 * raises "AbrirParada" for the view. IsVisibleIniciar is set once in the constructor from
 * PuedeIniciarRuta, which always returns true.
 */
using GalaSoft.MvvmLight.Command;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Util;
using PridaRex.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.ViewModel
{
    public class DetalleRutaViewModel : VellaroViewModelBase
    {
        private RutaDiaCard ruta;
        public RutaDiaCard Ruta
        {
            get => ruta;
            set
            {
                ruta = value;
                RaisePropertyChanged(nameof(Ruta));
            }
        }

        private bool isVisibleIniciar;
        public bool IsVisibleIniciar
        {
            get => isVisibleIniciar;
            set
            {
                isVisibleIniciar = value;
                RaisePropertyChanged(nameof(IsVisibleIniciar));
            }
        }

        public DetalleRutaViewModel(INavigation navigation, RutaDiaCard ruta) : base(navigation)
        {
            Ruta = ruta;

            if (PuedeIniciarRuta())
            {
                IsVisibleIniciar = true;
            }
            else
            {
                IsVisibleIniciar = false;
            }
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its exceptions; success is signalled
        /// only through the AbrirParada change.
        /// </summary>
        public async void IniciarRuta()
        {
            if (PuedeIniciarRuta())
            {
                IsLoading = true;

                RutaModel model = new RutaModel();

                // The id is copied before the await, so Settings stores the same id that was sent
                // even if Ruta is replaced meanwhile.
                var idRutaDia = Ruta.IdRutaDia;

                var result = await model.PutAsync(idRutaDia, (int)RutaDiaProgreso.Iniciada);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (result.Error)
                    {
                        await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                    }
                    else
                    {
                        Settings.IdRutaDia = idRutaDia;
                        Settings.EstatusRuta = (int)RutaDiaProgreso.Iniciada;
                        // The time part is dropped. The date is stored as two-digit day and month
                        // and a four-digit year, joined by the current culture's date separator,
                        // which "/" stands for in this format.
                        Settings.RutaDiaFecha = Ruta.Fecha.Date.ToString("dd/MM/yyyy");
                        RaisePropertyChanged("AbrirParada");
                    }

                    IsLoading = false;
                });
            }
        }

        public bool PuedeIniciarRuta()
        {
            return true;
        }
    }
}
