/*
 * Static terms and conditions page that hides the navigation bar and loads its XAML, with no view
 * model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TerminosCondicionesPage : ContentPage
    {
        public TerminosCondicionesPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
