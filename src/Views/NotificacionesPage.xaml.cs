using PridaRex.Entities;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacionesPage : ContentPage
    {
        private NotificacionesViewModel _vm;

        public NotificacionesPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new NotificacionesViewModel();
            BindingContext = _vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Loads the first page only once; coming back from a notification keeps the list.
            if (_vm.Notificaciones.Count == 0)
            {
                await _vm.Buscar();
            }
        }

        private async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The last row showing asks for the next page while there is one.
            var lista = _vm.Notificaciones;
            if (lista.Count > 0 && e.Item == lista[lista.Count - 1] && _vm.Pagina < _vm.TotalPages)
            {
                await _vm.Buscar();
            }
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Notificaciones item)
            {
                await Navigation.PushAsync(new NotificacionPage(item.IdNotificacion));
            }
        }
    }
}
