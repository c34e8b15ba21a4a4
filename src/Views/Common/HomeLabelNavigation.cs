/*
 * A header bar with three controls. "Menú" pushes PrincipalPerfilPage, and "Mapa" pushes
 * PrincipalPage or pops back when already on it. A badge shows the stored unread-notification
 * count. Both buttons navigate through the page found by walking up the Parent chain. The badge
 * refreshes on each "Notificaciones" message sent by App.
 */
using PridaRex.Entities;
using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    /// <summary>
    /// Encabezado de RutasPage y PrincipalPage: botón "Menú" (PrincipalPerfilPage), botón "Mapa"
    /// (PrincipalPage) y el número de notificaciones sin leer.
    /// </summary>
    public class HomeLabelNavigation : ContentView
    {
        private readonly Label _notificaciones;

        public HomeLabelNavigation()
        {
            var menu = new Button { Text = "Menú", BackgroundColor = Color.Transparent, TextColor = Color.FromHex("#DC0083") };
            menu.Clicked += async (s, e) =>
            {
                // BuscarPagina returns null while the view is not yet inside a page, and then the
                // click does nothing.
                var page = BuscarPagina();
                if (page != null) await page.Navigation.PushAsync(new PrincipalPerfilPage());
            };

            var mapa = new Button { Text = "Mapa", BackgroundColor = Color.Transparent, TextColor = Color.FromHex("#DC0083") };
            mapa.Clicked += async (s, e) =>
            {
                var page = BuscarPagina();
                if (page == null) return;
                // Ya en el mapa, el botón regresa a la lista de rutas.
                if (page is PrincipalPage)
                    await page.Navigation.PopAsync();
                else
                    await page.Navigation.PushAsync(new PrincipalPage());
            };

            _notificaciones = new Label
            {
                BackgroundColor = Color.FromHex("#DC0083"),
                TextColor = Color.White,
                FontSize = 12,
                Padding = new Thickness(6, 2),
                VerticalOptions = LayoutOptions.Center
            };
            // Sets the badge once at construction, so it is correct before any message arrives.
            ActualizarNotificaciones();

            // The update is marshalled to the main thread because the message may be sent from
            // another thread, and Label properties must change on the UI thread.
            MessagingCenter.Subscribe<App>(this, "Notificaciones",
                (sender) => Device.BeginInvokeOnMainThread(ActualizarNotificaciones));

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                Children =
                {
                    menu,
                    new Label { HorizontalOptions = LayoutOptions.FillAndExpand },
                    _notificaciones,
                    mapa
                }
            };
        }

        private void ActualizarNotificaciones()
        {
            int sinLeer = Settings.Notificaciones;
            _notificaciones.Text = sinLeer.ToString();
            // The badge is shown only for positive counts. For example, 3 shows "3", while 0 hides
            // the badge.
            _notificaciones.IsVisible = sinLeer > 0;
        }

        private Page BuscarPagina()
        {
            // Climbs through parent elements until the first Page or the top of the tree, which
            // gives null.
            Element e = Parent;
            while (e != null && !(e is Page)) e = e.Parent;
            return e as Page;
        }
    }
}
