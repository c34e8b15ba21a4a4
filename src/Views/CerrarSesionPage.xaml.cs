using System.Reflection;
using System.Resources;
using Plugin.Multilingual;
using PridaRex.Helpers;
using PridaRex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    /// <summary>
    /// Asks whether to sign out as soon as it shows; yes signs out and returns to the login page,
    /// no goes back to the menu.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CerrarSesionPage : ContentPage
    {
        public CerrarSesionPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            var ci = CrossMultilingual.Current.CurrentCultureInfo;

            bool si = await DisplayAlert(resmgr.GetString("CerrarSesion", ci), resmgr.GetString("CerrarSesionPregunta", ci),
                resmgr.GetString("Si", ci), resmgr.GetString("No", ci));
            if (si)
            {
                Indicador.IsVisible = true;
                // LogOutAsync clears the stored token and credentials, so the app shows LoginPage.
                await new LoginModel().LogOutAsync();
                ((App)Application.Current).MostrarPaginaPrincipal();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
    }
}
