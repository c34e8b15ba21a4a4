using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    public class Underlined : Label
    {
        public bool IsUnderlined
        {
            get => (bool)GetValue(IsUnderlineProperty);
            set { SetValue(IsUnderlineProperty, value); }
        }

        public static readonly BindableProperty IsUnderlineProperty =
            BindableProperty.Create(nameof(IsUnderlined), typeof(bool), typeof(Underlined), false);
    }
}
