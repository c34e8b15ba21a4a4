using System;
using System.ComponentModel;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private LoginViewModel _vm;

        public LoginPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // The constructor may start IngresarCommand with the stored credentials; Close is only
            // raised after the token request answers, so subscribing afterwards misses nothing.
            _vm = new LoginViewModel();
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Close follows both a sign-in and "sign up"; the app shows whichever page Settings now call for.
            if (e.PropertyName == "Close")
            {
                ((App)Application.Current).MostrarPaginaPrincipal();
            }
        }

        private async void OnOlvidasteTapped(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new RecoverPasswordPage());
        }
    }
}
