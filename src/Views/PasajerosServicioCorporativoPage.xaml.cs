/*
 * Builds a view model from an identifier, an address and its coordinates, binds the compiled XAML
 * to it, and removes the page from the modal stack when the view model raises a property change
 * named Close.
 */
using GalaSoft.MvvmLight;
using PridaRex.ViewModel;
using System.ComponentModel;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasajerosServicioCorporativoPage
    {
        private ServicioCorporativoPasajerosViewModel _vm;
        public PasajerosServicioCorporativoPage(long idServicioCorporativoTransporte, string direccion, double direccionLatitud, double direccionLongitud)
        {
            InitializeComponent();
            _vm = new ServicioCorporativoPasajerosViewModel(idServicioCorporativoTransporte, direccion, direccionLatitud, direccionLongitud);
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property change is ignored, and only the exact name Close dismisses the
            // page.
            if(e.PropertyName=="Close")
            {
                Navigation.PopModalAsync();
            }
        }
    }
}
