/*
 * Hides the navigation bar and shows the installed app version, read from the version-tracking
 * plugin, in LblVersion.
 */
using Plugin.VersionTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            LblVersion.Text = $"Versión {CrossVersionTracking.Current.CurrentVersion}";
        }
    }
}
