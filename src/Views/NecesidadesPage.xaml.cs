/*
 * Builds a view model from the two ids passed in, binds the page to it, and pops this page off the
 * modal stack when the view model raises a change for "Close".
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NecesidadesPage : ContentPage
    {
        private ViewModel.NecesidadesViewModel _vm;
        
        public NecesidadesPage(long idRutaDia, long? idRutaDiaPunto = null)
        {
            NavigationPage.SetHasNavigationBar (this, false);
            InitializeComponent ();

            _vm = new ViewModel.NecesidadesViewModel (idRutaDia, idRutaDiaPunto);
            _vm.PropertyChanged += VmOnPropertyChanged;

            BindingContext = _vm;
        }
        
        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The view model asks to close by raising a change for the "Close" property name;
            // other property changes are ignored here.
            if (e.PropertyName == "Close") {
                Navigation.PopModalAsync ();
            }
        }
    }
}
