/*
 * Sends a password recovery request for an email address the user types. GuardarCommand checks
 * that Correo is not blank, posts it through RecoverPasswordModel and reports the outcome with a
 * localized alert or the server's error text.
 */
using PridaRex.Entities;
using PridaRex.Helpers;
using PridaRex.Models;
using PridaRex.Resources;
using System.Reflection;
using System.Resources;

using System.Globalization;
using Xamarin.Forms;
using Plugin.Multilingual;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;

namespace PridaRex.ViewModel
{
    public class RecoverPasswordViewModel : VellaroViewModelBase
    {
        private string _correo;
        public string Correo
        {
            get
            {
                return _correo;
            }
            set
            {
                _correo = value;
                RaisePropertyChanged("Correo");
            }
        }

        public RecoverPasswordViewModel()
        {

        }

        /// <summary>
        /// Each read of the property builds a new command around the same logic.
        /// </summary>
        public RelayCommand GuardarCommand
        {
            get => new RelayCommand(async () =>
            {
                ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

                // Only empty or whitespace text is rejected here; any other text is sent as typed.
                if (string.IsNullOrWhiteSpace(Correo))
                {
                    await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ValidacionCorreo", ci), "OK");
                    return;
                }
                // The busy state starts only after the check has passed.
                IsLoading = true;
                RecoverPasswordModel rest = new RecoverPasswordModel();
                var result = await rest.PostAsync(Correo);
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Info", resmgr.GetString("RecuperarContrasenaEnviada", ci), "OK");
                    // After the success alert is closed, a change notice named "OK" is raised with
                    // no matching property in this class, so a view listening to PropertyChanged
                    // can react to it, e.g. by closing.
                    RaisePropertyChanged("OK");
                }
                // Cleared on both branches, after the alert has been dismissed.
                IsLoading = false;
            }
            );
        }
    }
}
