/*
 * Profile page bound to PerfilViewModel. The photo button lets the user choose camera or gallery
 * and passes the choice to the matching view-model method.
 */
using System;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PerfilPage : ContentPage
    {
        private PerfilViewModel _vm;

        public PerfilPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new PerfilViewModel();
            BindingContext = _vm;
        }

        private async void OnFotoClicked(object sender, EventArgs e)
        {
            string answer = await DisplayActionSheet("¿Como desea continuar?", "Cancelar", null, "Camara", "Galeria");
            // The answer is the chosen button's text, so these literals must match the sheet's
            // labels. Cancelling or dismissing matches neither.
            if (answer == "Camara")
            {
                await _vm.TakePicture();
            }
            else if (answer == "Galeria")
            {
                await _vm.PickPicture();
            }
        }
    }
}
