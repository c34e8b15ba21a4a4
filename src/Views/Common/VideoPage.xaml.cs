/*
 * Video page without a navigation bar; the constructor sets Media's source from the given string.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPage : ContentPage
    {
        private string _video;

        public VideoPage(string video)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _video = video;
            SetSource();
        }

        public async Task SetSource()
        {
            // Runs synchronously, but a relative or malformed string makes new Uri throw into the
            // returned Task, not into the constructor.
            Media.Source = new Uri(_video);
        }
    }
}
