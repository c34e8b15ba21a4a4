/*
 * Shows pending ratings from a CalificacionViewModel and lets the user rate each one by stars
 * alone or through a comment panel. Each row control holds its IdRutaCliente in ClassId, which the
 * handlers parse to find the matching item in CalificacionesPendientes. Opening the panel copies
 * that id onto GuardarButton, and the save handler reads it back from there.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PridaRex.Entities;
using PridaRex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionPage : ContentPage
    {
        private readonly CalificacionViewModel _vm;
        
        public CalificacionPage()
        {
            InitializeComponent();

            _vm = new CalificacionViewModel();
            // Subscribing lets the view model close this modal page by raising a change named
            // "Close".
            _vm.PropertyChanged += VmOnPropertyChanged;

            this.BindingContext = _vm;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Sent each time the page disappears, including after the pop triggered by "Close".
            MessagingCenter.Send(this, "CloseCalificacion");
        }

        private void VmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Close")
            {
                this.Navigation.PopModalAsync();
            }
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private async void RatingView_OnOnRated(object sender, EventArgs e)
        {
            // The save starts 1.5 seconds after the rating, and a rating given this way is saved
            // with null comments.
            await Task.Delay(1500);
            var ratingView = sender as Views.Common.RatingView;
            if (ratingView != null)
            {
                // ClassId must hold a numeric id; if no pending item matches, null is passed to
                // GuardarCalificacion.
                long idRutaCliente = long.Parse(ratingView.ClassId);
                var calificacionPendiente = _vm.CalificacionesPendientes.FirstOrDefault(x => x.IdRutaCliente == idRutaCliente);

                _vm.GuardarCalificacion(calificacionPendiente, ratingView.Rating, null);
            }
        }

        private void GradientButton_OnClicked(object sender, EventArgs e)
        {
            // Resets the previous entry so the panel opens empty for the chosen row.
            _vm.Comentarios = null;
            _vm.Calificacion = 0;

            var gButton = sender as GradientButton;
            if (gButton != null)
            {
                int idRutaCliente = int.Parse(gButton.ClassId);
                var calificacionPendiente = _vm.CalificacionesPendientes.FirstOrDefault(x => x.IdRutaCliente == idRutaCliente);

                if (calificacionPendiente != null)
                {
                    this.Foto.Source = calificacionPendiente.Foto;
                    this.Nombre.Text = calificacionPendiente.Nombre;
                    this.EstacionOrigen.Text = calificacionPendiente.EstacionOrigen;
                    this.EstacionDestino.Text = calificacionPendiente.EstacionDestino;
                    // This id is the only link between the opened panel and the later save.
                    this.GuardarButton.ClassId = idRutaCliente.ToString();
                    this.CvComentarios.IsVisible = true;
                }
            }
        }

        private void GradientButtonSec_OnClicked(object sender, EventArgs e)
        {
            // Closes without saving; entered values stay until the next opening resets them.
            this.CvComentarios.IsVisible = false;
        }

        private void GuardarButton_OnClicked(object sender, EventArgs e)
        {
            var gButton = sender as GradientButton;
            if (gButton != null)
            {
                long idRutaCliente = long.Parse(gButton.ClassId);
                var calificacionPendiente = _vm.CalificacionesPendientes.FirstOrDefault(x => x.IdRutaCliente == idRutaCliente);

                if (calificacionPendiente != null)
                {
                    _vm.GuardarCalificacion(calificacionPendiente, _vm.Calificacion, _vm.Comentarios);
                    this.CvComentarios.IsVisible = false;
                }
            }
        }
    }
}
