/*
 * Signs the user in through LoginModel and, on success, marks the device as registered and
 * confirmed in Settings and sets Close for the view. The constructor tries an automatic login with
 * the credentials kept in Settings; otherwise it only prefills the user. RegistrarseCommand clears
 * the stored credentials before closing. RestablecerCommand asks for confirmation before
 * requesting a password reset for the entered login. Messages come from the AppResources resource
 * set in the current culture.
 */
using GalaSoft.MvvmLight.Command;
using Plugin.Multilingual;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Views;
using System;
using System.Reflection;
using System.Resources;
using System.Text;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    public class LoginViewModel : VellaroViewModelBase
    {
        /// <summary>
        /// Para cerrar la pantalla del Login
        /// </summary>
        private bool _close;

        private string _login;
        private string _password;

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

        /// <summary>
        /// Plain property with no change notification, so bindings only see its value at bind time.
        /// </summary>
        public string MainText { get; set; }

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

        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                _login = value;
                RaisePropertyChanged(nameof(Login));
            }
        }

        public LoginViewModel()
        {
            // Skipped in the designer, so no Settings read or login runs there.
            if (!IsInDesignMode)
            {
                // When confirmed, the automatic login runs if either a token or a user name is
                // stored; with neither, the fields stay empty.
                if (Entities.Settings.Confirmado)
                {
                    if (!string.IsNullOrWhiteSpace(Entities.Settings.Token))
                    {
                        Login = Entities.Settings.User;
                        Password = Entities.Settings.Password;
                        // Execute starts the async lambda, which returns at its first await, so
                        // the constructor finishes before the login completes.
                        IngresarCommand.Execute(null);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(Entities.Settings.User))
                        {
                            Login = Entities.Settings.User;
                            Password = Entities.Settings.Password;
                            IngresarCommand.Execute(null);
                        }
                    }
                }
                else
                {
                    Login = Entities.Settings.User;
                }
            }
        }

        public RelayCommand IngresarCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Looks up the resource set in the assembly that holds TranslateExtension;
                    // strings are read in the culture given by CrossMultilingual.
                    ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources",
                        typeof(Helpers.TranslateExtension).GetTypeInfo().Assembly);

                    var ci = CrossMultilingual.Current.CurrentCultureInfo; 

                    IsLoading = true;

                    // Each failed check resets IsLoading itself before returning, because the
                    // reset further down is skipped.
                    if (string.IsNullOrWhiteSpace(Login))
                    {
                        await App.Current.MainPage.DisplayAlert("Error",
                            resmgr.GetString("ValidacionCorreo",ci), "OK");
                        IsLoading = false;

                        return;
                    }
                    if (string.IsNullOrWhiteSpace(Password))
                    {
                        await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ValidacionPassword", ci), "OK");
                        IsLoading = false;
                        return;
                    }

                    LoginModel rest = new LoginModel();

                    var result = await rest.AutenticarUsuarioAsync(Login, Password);

                    if (result.Error)
                    {
                        // Only the Spanish ErrorDescription is shown here, whatever the culture.
                        await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                        IsLoading = false;
                        return;
                    }

                    IsLoading = false;

                    // Setting Confirmado to true makes the next LoginViewModel attempt the
                    // automatic login with the user stored in Settings.
                    Entities.Settings.Registrado = true;
                    Entities.Settings.Confirmado = true;
                    Close = true;
                });
            }
        }

        public RelayCommand RegistrarseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Clearing User and Password to empty strings leaves nothing for the automatic
                    // login; Close then lets the view move on.
                    Entities.Settings.Registrado = false;
                    Entities.Settings.User = "";
                    Entities.Settings.Password = "";
                    Close = true;
                });
            }
        }

        public RelayCommand RestablecerCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources",
                        typeof(Helpers.TranslateExtension).GetTypeInfo().Assembly);

                    var ci = CrossMultilingual.Current.CurrentCultureInfo;

                    // With two buttons, DisplayAlert returns true for the accept button (the "Si"
                    // resource) and false for "No".
                    bool response = await
                        App.Current.MainPage.DisplayAlert("Info", resmgr.GetString("RecuperarContrasenaConfirmacion", ci), resmgr.GetString("Si", ci), "No");




                    if (response)
                    {
                        IsLoading = true;

                        RecoverPasswordModel rest = new RecoverPasswordModel();

                        // Login is sent as entered, even when empty, because no check runs before
                        // this request.
                        var result = await rest.PostAsync(Login);

                        if (result.Error)
                        {
                            // A generic resource message is shown instead of the server's error
                            // text.
                            await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("GuardadoError", ci), "OK");
                            IsLoading = false;
                            return;
                        }

                        await App.Current.MainPage.DisplayAlert("Info", resmgr.GetString("RecuperarContrasenaEnviada", ci), "OK");

                        IsLoading = false;
                    }
                });
            }
        }
    }
}
