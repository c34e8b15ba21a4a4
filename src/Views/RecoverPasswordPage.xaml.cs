/*
 * Password recovery page bound to RecoverPasswordViewModel. It closes itself when the view model
 * raises a change for the property named OK.
 */
using System.ComponentModel;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecoverPasswordPage : ContentPage
    {
        private RecoverPasswordViewModel _vm;

        public RecoverPasswordPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new RecoverPasswordViewModel();
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "OK" is raised once the recovery request was sent; the page was pushed modally.
            if (e.PropertyName == "OK")
            {
                // Popping the modal stack returns to the login page, which opens this page with
                // PushModalAsync. Other property names are ignored.
                Navigation.PopModalAsync();
            }
        }
    }
}
