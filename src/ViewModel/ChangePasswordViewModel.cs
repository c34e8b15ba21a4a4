/*
 * Validates a new password entered twice, sends it through ChangePasswordModel and, on success,
 * stores it in Settings and sets Close for the bound view. Each message is chosen by the current
 * culture: Spanish when the two-letter language name is "es", English for any other language.
 * Validation stops at the first failing check, so at most one error alert shows per attempt.
 */
using GalaSoft.MvvmLight.Command;
using Plugin.Multilingual;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Views;
using System;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    class ChangePasswordViewModel : VellaroViewModelBase
    {
        /// <summary>
        /// Para cerrar la pantalla
        /// </summary>
        private bool _close;

        private string _password;
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
                _confirmPassword = value;
                RaisePropertyChanged("ConfirmPassword");
            }
        }

        /// <summary>
        /// Set only after a successful save; it raises "Close" so a bound view can react and leave
        /// the screen.
        /// </summary>
        public bool Close
        {
            get
            {
                return _close;
            }
            set
            {
                _close = value;
                RaisePropertyChanged("Close");
            }
        }

        public ChangePasswordViewModel()
        {

        }

        /// <summary>
        /// A new RelayCommand is built on every read of this property, and it has no CanExecute
        /// condition. Only the IsEnabled flag set through IsLoading can keep the view from starting
        /// it again during a save.
        /// </summary>
        public RelayCommand GuardarCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Whitespace-only input counts as empty here and in the confirmation check
                    // below.
                    if (string.IsNullOrWhiteSpace(Password))
                    {
                        if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "You must enter the password.", "OK");
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Debe ingresar la contraseña.", "OK");
                        }
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(ConfirmPassword))
                    {
                        if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "You must enter the password confirmation.", "OK");
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Debe ingresar la confirmación de la contraseña.", "OK");
                        }
                        return;
                    }
                    // Plain string comparison: case and spaces matter, so "abc" and "abc " count
                    // as different.
                    if (Password != ConfirmPassword)
                    {
                        if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Passwords do not match.", "OK");
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Error", "Las contraseñas no coinciden.", "OK");
                        }
                        return;
                    }

                    // The base class also sets IsEnabled to false here until IsLoading is reset
                    // below.
                    IsLoading = true;

                    ChangePasswordModel rest = new ChangePasswordModel();

                    var result = await rest.PostAsync(Password);
                    
                    // The result carries separate Spanish and English error descriptions, and the
                    // one shown follows the same culture rule as the validation messages.
                    if (result.Error)
                    {
                        if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                        {
                            await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescriptionEn, "OK");
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                        }                        
                    }
                    else
                    {
                        if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                        {
                            await App.Current.MainPage.DisplayAlert("Info", "The password was updated correctly.", "OK");
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Correcto", "La contraseña se actualizó correctamente", "OK");
                        }                            
                        
                        // The stored password is replaced because the automatic login in
                        // LoginViewModel reads Settings.Password.
                        Entities.Settings.Password = Password;
                        Close = true;
                    }

                    // Reached on both outcomes, but only after the user dismisses the alert.
                    IsLoading = false;
                });
            }
        }
    }
}
