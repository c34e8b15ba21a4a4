using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    /// <summary>
    /// Base para los ViewModel, sirve para implementar las propiedades comunes en todos los ViewModel
    /// </summary>
    public class VellaroViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Propiedad para identificar si se está mostrando una actividad de carga
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// IsEnabled always mirrors the opposite of IsLoading, so views can bind controls to
        /// IsEnabled while a request runs.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                // A value set on IsEnabled directly is overwritten on the next IsLoading change.
                IsEnabled = !value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        // Propiedad para la navegación
        public INavigation Navigation { get; set; }

        public VellaroViewModelBase()
        {
            // This also sets IsEnabled to true at construction. Without it the bool field would
            // start as false and the controls would stay disabled.
            IsLoading = false;
        }

        public VellaroViewModelBase(INavigation navigation)
        {
            IsLoading = false;
            Navigation = navigation;
        }
    }
}
