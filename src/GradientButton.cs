/*
 * Button subclasses with fixed background and white text. GradientButton can also show an icon
 * instead of text. When IconText is set and Text is empty or already equal to IconText, it
 * switches to the FontAwesome font at IconFontSize and copies IconText into Text. Changes to
 * IconText, IconFontSize or Text all re-run that check. GradientButtonSec only sets a different
 * background.
 */
using Xamarin.Forms;

namespace PridaRex
{
    /// <summary>
    /// Botón principal de la app. Con IconText y sin Text muestra el icono (FontAwesome).
    /// </summary>
    public class GradientButton : Button
    {
        public static readonly BindableProperty IconTextProperty =
            BindableProperty.Create(nameof(IconText), typeof(string), typeof(GradientButton), null,
                propertyChanged: (b, o, n) => ((GradientButton)b).MostrarIcono());

        public static readonly BindableProperty IconFontSizeProperty =
            BindableProperty.Create(nameof(IconFontSize), typeof(double), typeof(GradientButton), 20d,
                propertyChanged: (b, o, n) => ((GradientButton)b).MostrarIcono());

        public string IconText
        {
            get => (string)GetValue(IconTextProperty);
            set => SetValue(IconTextProperty, value);
        }

        public double IconFontSize
        {
            get => (double)GetValue(IconFontSizeProperty);
            set => SetValue(IconFontSizeProperty, value);
        }

        public GradientButton()
        {
            BackgroundColor = Color.FromHex("#DC0083");
            TextColor = Color.White;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Re-running on Text changes, including from bindings, brings the icon back when Text
            // is cleared.
            if (propertyName == TextProperty.PropertyName)
                MostrarIcono();
        }

        private void MostrarIcono()
        {
            // Returns when there is no icon, or when Text holds other text. For example, Text
            // "Guardar" with an icon set stays as plain text.
            if (string.IsNullOrEmpty(IconText) || !(string.IsNullOrEmpty(Text) || Text == IconText))
                return;
            FontFamily = "FontAwesome";
            FontSize = IconFontSize;
            // Setting Text raises OnPropertyChanged, which calls this method again. That second
            // call finds Text equal to IconText and does not set it again, so the recursion stops
            // after one round.
            if (Text != IconText)
                Text = IconText;
        }
    }

    /// <summary>
    /// Botón secundario de la app.
    /// </summary>
    public class GradientButtonSec : Button
    {
        public GradientButtonSec()
        {
            BackgroundColor = Color.FromHex("#606060");
            TextColor = Color.White;
        }
    }
}
