/*
 * Binds the sign-up form to a new view model whose birth date starts eighteen years before today.
 * It hands control back to the app's MostrarPaginaPrincipal in two ways: when the view model
 * raises a Close property change, or when the sign-in button is tapped after Settings.Registrado
 * is set to true.
 */
using System;
using System.ComponentModel;
using PridaRex.Entities;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
        private SignUpViewModel _vm;

        public SignUpPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new SignUpViewModel();
            // The DatePicker always shows a date, so the user's date starts as the one shown
            // instead of null.
            _vm.User.FechaNacimiento = DateTime.Today.AddYears(-18);
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Close")
            {
                ((App)Application.Current).MostrarPaginaPrincipal();
            }
        }

        private void OnIniciarSesionClicked(object sender, EventArgs e)
        {
            // Back to the login screen.
            Settings.Registrado = true;
            ((App)Application.Current).MostrarPaginaPrincipal();
        }
    }
}
