using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    /// <summary>
    /// Icono del pin de una estación en el mapa: un círculo rosa con borde blanco.
    /// </summary>
    public class BindingPinEstacionView : ContentView
    {
        public BindingPinEstacionView()
        {
            WidthRequest = 24;
            HeightRequest = 24;
            Content = new Frame
            {
                Padding = 0,
                CornerRadius = 12,
                HasShadow = false,
                BorderColor = Color.White,
                BackgroundColor = Color.FromHex("#DC0083")
            };
        }
    }
}
