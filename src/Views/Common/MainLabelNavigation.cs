/*
 * Builds a page header from a horizontal row of a back button, a centered bold label and a menu
 * button, all sharing one text color. Each bindable property's callback writes its new value
 * straight into the child controls made in the constructor. The back button finds the enclosing
 * page when tapped, by climbing the Parent chain, and pops it from that page's navigation stack.
 * The menu button only forwards the tap to Clicked.
 */
using System;
using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    /// <summary>
    /// Encabezado de las páginas: botón "Atrás" (cierra la página, modal si IsModal), título y
    /// botón "Menú" (visible con IsVisibleMenu) que lanza Clicked.
    /// </summary>
    public class MainLabelNavigation : ContentView
    {
        /// <summary>
        /// Changing IsMap repaints all three controls. The callback fires only when the value
        /// changes, so the constructor paints the default colors itself.
        /// </summary>
        public static readonly BindableProperty IsMapProperty =
            BindableProperty.Create(nameof(IsMap), typeof(bool), typeof(MainLabelNavigation), false,
                propertyChanged: (b, o, n) => ((MainLabelNavigation)b).ActualizarColores());

        /// <summary>
        /// Read only when the back button is tapped, so it needs no callback and may change at any
        /// time before that.
        /// </summary>
        public static readonly BindableProperty IsModalProperty =
            BindableProperty.Create(nameof(IsModal), typeof(bool), typeof(MainLabelNavigation), false);

        /// <summary>
        /// The menu button is created hidden, matching the false default, so only a change to true
        /// has to reach it.
        /// </summary>
        public static readonly BindableProperty IsVisibleMenuProperty =
            BindableProperty.Create(nameof(IsVisibleMenu), typeof(bool), typeof(MainLabelNavigation), false,
                propertyChanged: (b, o, n) => ((MainLabelNavigation)b)._menu.IsVisible = (bool)n);

        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(nameof(LabelText), typeof(string), typeof(MainLabelNavigation), null,
                propertyChanged: (b, o, n) => ((MainLabelNavigation)b)._label.Text = (string)n);

        public bool IsMap
        {
            get => (bool)GetValue(IsMapProperty);
            set => SetValue(IsMapProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        public bool IsVisibleMenu
        {
            get => (bool)GetValue(IsVisibleMenuProperty);
            set => SetValue(IsVisibleMenuProperty, value);
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        /// <summary>
        /// El usuario tocó el botón "Menú".
        /// </summary>
        public event EventHandler Clicked;

        private readonly Button _atras;
        private readonly Button _menu;
        private readonly Label _label;

        public MainLabelNavigation()
        {
            _atras = new Button { Text = "Atrás", BackgroundColor = Color.Transparent };
            // The page is looked up on every tap rather than stored, because the header has no
            // parent page while it is being constructed.
            _atras.Clicked += async (s, e) =>
            {
                var page = BuscarPagina();
                // A header that has not yet been placed inside a page does nothing when tapped.
                if (page == null) return;
                if (IsModal)
                    await page.Navigation.PopModalAsync();
                else
                    await page.Navigation.PopAsync();
            };

            _menu = new Button { Text = "Menú", BackgroundColor = Color.Transparent, IsVisible = false };
            _menu.Clicked += (s, e) => Clicked?.Invoke(this, EventArgs.Empty);

            _label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            // This must run after all three controls exist, since it sets their TextColor. It
            // gives the non-map color because IsMap is still false here.
            ActualizarColores();
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                Children = { _atras, _label, _menu }
            };
        }

        private void ActualizarColores()
        {
            // Sobre el mapa el texto va oscuro; en las demás pantallas, rosa.
            var color = IsMap ? Color.FromHex("#606060") : Color.FromHex("#DC0083");
            _atras.TextColor = color;
            _menu.TextColor = color;
            _label.TextColor = color;
        }

        /// <summary>
        /// Climbs from the header's parent until it reaches a Page, and returns null if the chain
        /// ends first. For example, a header inside a StackLayout inside a ContentPage yields that
        /// ContentPage.
        /// </summary>
        private Page BuscarPagina()
        {
            Element e = Parent;
            while (e != null && !(e is Page)) e = e.Parent;
            return e as Page;
        }
    }
}
