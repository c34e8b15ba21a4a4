/*
 * Shows one corporate transport service by binding a view model built from the service id and this
 * page's Navigation. Taps on the driver's phone row dial that number, and taps on the destination
 * row open a map at the destination coordinates. The button opens the passenger list modally with
 * data read from the view model's Transporte.
 */
using System;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServicioCorporativoPage : ContentPage
	{
		private ServicioCorporativoViewModel _vm;
		
		public ServicioCorporativoPage (long idServicioCorporativoTransporte)
		{
			Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent ();
			_vm = new ServicioCorporativoViewModel(Navigation, idServicioCorporativoTransporte);
			BindingContext = _vm;

			TapGestureRecognizer telefonoConductorTapGestureRecognizer =
				new TapGestureRecognizer(TelefonoConductorTapped);
			StackTelefonoConductor.GestureRecognizers.Add(telefonoConductorTapGestureRecognizer);
			
			TapGestureRecognizer direccionEstacionMapsTapGestureRecognizer =
				new TapGestureRecognizer(DireccionEstacionMapsTapped);
			StackDireccionDestino.GestureRecognizers.Add(direccionEstacionMapsTapGestureRecognizer);
		}

		private void GradientButton_OnClicked(object sender, EventArgs e)
		{
			// Missing destination coordinates are passed as 0 through GetValueOrDefault.
			Navigation.PushModalAsync(new PasajerosServicioCorporativoPage(_vm.Transporte.IdServicioCorporativoTransporte,_vm.Transporte.DestinoDireccion, _vm.Transporte.DestinoLatitud.GetValueOrDefault(),
				 _vm.Transporte.DestinoLongitud.GetValueOrDefault()));
		}
		
		private async void TelefonoConductorTapped(View obj)
		{
			Device.OpenUri(new Uri(String.Format("tel:{0}",_vm.Transporte.TelefonoConductor)));
		}
		
		private async void DireccionEstacionMapsTapped(View obj)
		{
			var uri = String.Empty;
                
			// Only iOS and Android assign a map address; other platforms leave uri empty.
			Device.OnPlatform(
			    iOS: () => { uri = "http://maps.apple.com/maps"; },
			    Android: () => { uri = "http://maps.google.com/maps"; });
			
			// Invariant formatting keeps '.' as the decimal separator in any culture, so the query
			// reads like q=19.43,-99.13 and the comma only separates latitude from longitude.
			Device.OpenUri(new Uri(FormattableString.Invariant($"{uri}?q={_vm.Transporte.DestinoLatitud},{_vm.Transporte.DestinoLongitud}")));
		}
	}
}
