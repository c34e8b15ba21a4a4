/*
 * Lists the user's routes and sends each tapped card to the page that fits it. The view model
 * loads the routes every time the page appears. Each change to its Rutas property shows or hides
 * an empty-list label. A tapped daily route opens its stops directly only when it is today's route
 * and matches the route id saved in Settings. Any other daily route opens a detail page first, and
 * other cards open a corporate service page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PridaRex.Entities;
using PridaRex.Util;
using PridaRex.ViewModel;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RutasPage : ContentPage
    {
        RutasViewModel _vm;

        public RutasPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new RutasViewModel(Navigation);
            // The handler is attached before binding so the empty label follows every later reload
            // of Rutas.
            _vm.PropertyChanged += _vm_PropertyChanged;
            this.BindingContext = _vm;
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Rutas")
            {
                if (_vm.Rutas.Count() == 0) {
                    LabelListRutas.IsVisible = true;
                }
                else {
                    LabelListRutas.IsVisible = false;
                }
            }
        }

        async void OnItemTapped(object sender, EventArgs e)
        {
            var selectedItem = ((ListView)sender).SelectedItem;
            RutaDiaCard ruta = (RutaDiaCard)selectedItem;
            if (ruta != null)
            {
                if (ruta.IdRutaDia > 0)
                {
                    // The saved date is a dd/MM/yyyy string, so on a new day the saved route id
                    // and status reset and yesterday's route can no longer match.
                    if (Settings.RutaDiaFecha != DateTime.Now.Date.ToString("dd/MM/yyyy"))
                    {
                        Settings.IdRutaDia = 0;
                        Settings.EstatusRuta = (int)RutaDiaProgreso.Pendiente;
                        Settings.RutaDiaFecha = DateTime.Now.Date.ToString("dd/MM/yyyy");
                    }

                    // For example, with saved IdRutaDia 7, tapping card 7 dated today goes
                    // straight to its stops, while card 8 shows its details first.
                    if (ruta.Fecha.Date == DateTime.Now.Date && ruta.IdRutaDia == Settings.IdRutaDia)
                    {
                        var page = new ParadaPage(ruta.IdRutaDia);
                        await this.Navigation.PushAsync(page);
                    }
                    else
                    {
                        var page = new DetalleRuta(ruta);
                        // The detail page is popped before ParadaPage is pushed, so it does not
                        // stay underneath the stops page.
                        page.AbrirParada += async (s, ev) =>
                        {
                            await this.Navigation.PopAsync();
                            await this.Navigation.PushAsync(new ParadaPage(ruta.IdRutaDia));

                        };
                        await this.Navigation.PushAsync(page);
                    }
                }
                else {
                    // Cards whose IdRutaDia is zero or negative are treated as corporate transport
                    // services.
                    var page = new ServicioCorporativoPage(ruta.IdServicioCorporativoTransporte);
                    await this.Navigation.PushAsync(page);
                }
                

            }

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the list reloads when the user returns from any
            // pushed page.
            await _vm.BuscarRutas();

        }
    }
}
