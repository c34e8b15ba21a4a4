using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    /// <summary>
    /// Passengers boarding or leaving at the current stop, grouped by stop; ParadaViewModel opens
    /// it modally.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidarPasajerosPage : ContentPage
    {
        private ValidarPasajeroViewModel _vm;

        public ValidarPasajerosPage(long idRutaDia, long idRutaDiaPuntoActual)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ValidarPasajeroViewModel(Navigation, idRutaDia, idRutaDiaPuntoActual);
            BindingContext = _vm;
        }
    }
}
