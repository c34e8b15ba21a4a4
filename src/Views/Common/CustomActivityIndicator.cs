/*
 * A 30%-opaque black overlay that centers an ActivityIndicator. The indicator's IsRunning follows
 * the overlay's IsVisible, so it spins only while the overlay is shown.
 */
using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    /// <summary>
    /// Capa de "cargando": un ActivityIndicator que gira mientras la vista está visible.
    /// </summary>
    public class CustomActivityIndicator : ContentView
    {
        private readonly ActivityIndicator _indicator;

        public CustomActivityIndicator()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.3);
            _indicator = new ActivityIndicator
            {
                Color = Color.FromHex("#DC0083"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = IsVisible
            };
            Content = _indicator;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The null check is needed because setting BackgroundColor in the constructor raises
            // OnPropertyChanged before _indicator has been assigned.
            if (propertyName == IsVisibleProperty.PropertyName && _indicator != null)
                _indicator.IsRunning = IsVisible;
        }
    }
}
