/*
 * Shows one notification, which the view model loads for the given id. A video button appears only
 * once the loaded notification has a video address, and tapping it opens that address modally in
 * VideoPage.
 */
using System;
using System.ComponentModel;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacionPage : ContentPage
    {
        private NotificacionViewModel _vm;

        public NotificacionPage(long idNotificacion)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // The notification is set later on the main thread, so subscribing now misses nothing.
            _vm = new NotificacionViewModel(idNotificacion);
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Notificacion")
            {
                // The button stays hidden while the notification is null or its Video is empty or
                // whitespace.
                BtnVideo.IsVisible = !string.IsNullOrWhiteSpace(_vm.Notificacion?.Video);
            }
        }

        private async void OnVideoClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new Common.VideoPage(_vm.Notificacion.Video));
        }
    }
}
