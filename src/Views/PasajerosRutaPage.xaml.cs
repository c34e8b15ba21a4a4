/*
 * Xamarin.Forms page that loads its compiled XAML layout when constructed with a long identifier.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasajerosRutaPage : ContentPage
    {
        public PasajerosRutaPage(long idRutaDia)
        {
            InitializeComponent();
        }
    }
}
