/*
 * Hides the navigation bar and binds the page to a new ChangePasswordViewModel. When that model
 * raises PropertyChanged for "Close", the page pops itself off the navigation stack.
 */
using System.ComponentModel;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        private ChangePasswordViewModel _vm;

        public ChangePasswordPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ChangePasswordViewModel();
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        /// <summary>
        /// Only the "Close" notification is acted on. The string must match the name the view model
        /// raises, and the compiler does not check that.
        /// </summary>
        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Opened from the profile menu with PushAsync.
            if (e.PropertyName == "Close")
            {
                Navigation.PopAsync();
            }
        }
    }
}
