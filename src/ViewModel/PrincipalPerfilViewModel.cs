/*
 * Builds the profile menu: a fixed list of six localized entries, each pairing an icon, a label
 * and the page type to open. It also exposes the current user name and app version for display.
 * The constructor prepares an empty Pantallas collection, reads the name from Settings and the
 * version from the version-tracking plugin, then calls Buscar to fill the list.
 * PantallaSeleccionada only stores and announces the chosen entry; nothing here opens a page.
 */
using PridaRex.Entities;
using PridaRex.Helpers;

using PridaRex.Views.Shared;
using System;

using System.Reflection;
using System.Resources;
using System.Globalization;
using PridaRex.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Multilingual;
using Plugin.VersionTracking;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace PridaRex.ViewModel
{
    public class PrincipalPerfilViewModel : VellaroViewModelBase
    {
        private ObservableCollection<SampleCategory> _pantallas;
        public ObservableCollection<SampleCategory> Pantallas
        {
            get
            {
                return _pantallas;
            }
            set
            {
                _pantallas = value;
                RaisePropertyChanged("Pantallas");
            }
        }
        private SampleCategory _pantallaSeleccionada;
        public SampleCategory PantallaSeleccionada
        {
            get
            {
                return _pantallaSeleccionada;
            }
            set
            {
                _pantallaSeleccionada = value;
                RaisePropertyChanged("PantallaSeleccionada");
            }
        }
        private string _userText;
        public string UserText
        {
            get
            {
                return _userText;
            }
            set
            {
                _userText = value;
                RaisePropertyChanged("UserText");
            }
        }
        private string _currentVersion;
        public string CurrentVersion
        {
            get
            {
                return _currentVersion;
            }
            set
            {
                _currentVersion = value;
                RaisePropertyChanged("CurrentVersion");
            }
        }
        public PrincipalPerfilViewModel()
        {
            Pantallas = new ObservableCollection<SampleCategory>();
            UserText = Settings.User;
            var current = CrossVersionTracking.Current;
            // The version gets a leading "v", e.g. 1.4 is shown as v1.4.
            CurrentVersion = $"v{current.CurrentVersion}";
            Buscar();
        }

        /// <summary>
        /// There is no await in this method, so it runs to completion synchronously and IsLoading
        /// is true only within this call. Each call appends the six entries again without clearing
        /// the list.
        /// </summary>
        public async Task Buscar()
        {
            // Labels come from the AppResources set in the current culture; a key the set lacks
            // gives a null Name.
            ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
            IsLoading = true;

            // Items are added in this order, and that is their order in Pantallas.
            Pantallas.Add(new SampleCategory
            {
                Icon = Icon.FAUser,
                Name = resmgr.GetString("InformaciónPersonal", ci),
                Page = typeof(Views.PerfilPage)
            });

            Pantallas.Add(new SampleCategory
            {
                Icon = Icon.FABell,
                Name = resmgr.GetString("Notificaciones", ci),
                Page = typeof(Views.NotificacionesPage)
            });
            Pantallas.Add(new SampleCategory
            {
                Icon = Icon.FALaw,
                Name = resmgr.GetString("TermCondiciones", ci),
                Page = typeof(Views.TerminosCondicionesPage)
            });
            Pantallas.Add(new SampleCategory
            {
                Icon = Icon.FAInfoCircle,
                Name = resmgr.GetString("AcercaDe", ci),
                Page = typeof(Views.AboutPage)
            });
            Pantallas.Add(new SampleCategory
            {
                Icon = Icon.FALock,
                Name = resmgr.GetString("CambiarPasword", ci),
                Page = typeof(Views.ChangePasswordPage)
            });

            // This last entry reuses the lock icon of the entry before it; only its label and page
            // differ.
            Pantallas.Add(new SampleCategory
            {
                Icon = Icon.FALock,
                Name = resmgr.GetString("CerrarSesion", ci),
                Page = typeof(Views.CerrarSesionPage)
            });
            IsLoading = false;
        }

    }

    /// <summary>
    /// Plain data for one menu entry.
    /// </summary>
    public class SampleCategory
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        /// <summary>
        /// Holds a Type, not an instance, so no page is built until something creates one from it.
        /// </summary>
        public Type Page { get; set; }
    }
}
