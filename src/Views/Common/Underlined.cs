/*
 * Label with a bindable IsUnderlined flag, false by default; this class does no drawing with it.
 */
using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    public class Underlined : Label
    {
        public bool IsUnderlined
        {
            get => (bool)GetValue(IsUnderlinedProperty);
            set { SetValue(IsUnderlinedProperty, value); }
        }

        public static readonly BindableProperty IsUnderlinedProperty =
            BindableProperty.Create(nameof(IsUnderlined), typeof(bool), typeof(Underlined), false);
    }
}
