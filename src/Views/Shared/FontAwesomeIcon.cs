using Xamarin.Forms;

namespace PridaRex.Views.Shared
{
    /// <summary>
    /// Label que muestra un glifo de FontAwesome (ver Icon).
    /// </summary>
    public class FontAwesomeIcon : Label
    {
        public FontAwesomeIcon()
        {
            FontFamily = "FontAwesome";
        }
    }
}
