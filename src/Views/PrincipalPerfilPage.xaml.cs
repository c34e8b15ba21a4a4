/*
 * Lists SampleCategory entries from PrincipalPerfilViewModel. On a tap, it creates an instance of
 * the entry's page type and pushes it onto the navigation stack.
 */
using System;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipalPerfilPage : ContentPage
    {
        private PrincipalPerfilViewModel _vm;

        public PrincipalPerfilPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new PrincipalPerfilViewModel();
            BindingContext = _vm;
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Each entry names the page type it opens; every one has a parameterless constructor.
            if (e.Item is SampleCategory item)
            {
                // The cast throws if the created type is not a Page. Taps on items that are not
                // SampleCategory are skipped by the check above.
                var page = (Page)Activator.CreateInstance(item.Page);
                await Navigation.PushAsync(page);
            }
        }
    }
}
