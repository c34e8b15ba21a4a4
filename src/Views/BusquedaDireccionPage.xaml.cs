/*
 * Page for searching an address limited to Mexico through a place-autocomplete search bar,
 * returning the chosen place's address and coordinates. Typing at least the minimum length hides
 * the results list and shows the loading state; when predictions arrive, each one's
 * comma-separated description is split into a first line and a remainder before being listed.
 * Picking a prediction fetches the place's details, fills Ubicacion and raises RegistroCompletado,
 * so callers should subscribe to that event and read Ubicacion in its handler.
 */
using PridaRex.Entities;
using PridaRex.Resources;
using PridaRex.Views.PlacesSearchBar;
using PridaRex.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusquedaDireccionPage : ContentPage
    {
        /// <summary>
        /// Page's binding context; its IsLoading flag is switched by the search and results
        /// handlers below.
        /// </summary>
        BusquedaDireccionViewModel _viewModel = null;

        //Variable de Retorno
        public Ubicacion Ubicacion { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public BusquedaDireccionPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            search_bar.ApiKey = Settings.GooglePlacesApiKey;
            search_bar.Type = PlaceType.All;
            // Picks Spanish when the culture contains "es", else French for "fr", else English;
            // for example "fr-CA" gives French.
            search_bar.Language = Settings.Culture.Contains("es") ? GoogleAPILanguage.Spanish_Spain : Settings.Culture.Contains("fr") ? GoogleAPILanguage.French : GoogleAPILanguage.English;
            search_bar.Components = new Components("country:mx");
            search_bar.PlacesRetrieved += Search_Bar_PlacesRetrieved;
            search_bar.TextChanged += Search_Bar_TextChanged;
            // The TextChanged handler reads this same threshold, so changing it moves the point
            // where the loading state starts.
            search_bar.MinimumSearchText = 4;

            results_list.ItemSelected += Results_List_ItemSelected;

            _viewModel = new BusquedaDireccionViewModel();

            this.BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Puts focus in the search bar each time the page appears, not only the first time.
            search_bar.Focus();
        }

        #region Control Events

        private void Search_Bar_PlacesRetrieved(object sender, AutoCompleteResult result)
        {
            //Acomodar campos

            if ((result.AutoCompletePlaces != null) && (result.AutoCompletePlaces.Count > 0))
            {
                foreach (AutoCompletePrediction lugar in result.AutoCompletePlaces)
                {
                    // For "Av. Reforma 222, Juárez, CDMX" this gives Description "Av. Reforma 222"
                    // and Reference "Juárez, CDMX".
                    string[] partes = Array.ConvertAll(lugar.Description.Split(','), p => p.Trim());
                    
                    if (partes.Length > 0)
                    {
                        // Reference is cleared before the parts are appended; a description
                        // without commas leaves it empty, which the selection handler checks.
                        lugar.Reference = string.Empty;

                        for (int i = 0; i < partes.Length; i++)
                        {
                            if (i == 0)
                            {
                                lugar.Description = partes[i];
                            }
                            else
                            {
                                if (i == partes.Length - 1)
                                    lugar.Reference += partes[i];
                                else
                                    lugar.Reference += partes[i] + ", ";
                            }
                        }
                    }
                }
            }

            // Assigned even when the result is null or empty, which clears earlier predictions
            // from the list.
            results_list.ItemsSource = result.AutoCompletePlaces;

            _viewModel.IsLoading = false;

            // With no predictions the list stays hidden, as the TextChanged handler left it.
            if ((result.AutoCompletePlaces != null) && (result.AutoCompletePlaces.Count > 0))
            {
                results_list.IsVisible = true;
            }
        }

        private void Search_Bar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While text long enough to search is present the list is hidden and the spinner shown
            // until PlacesRetrieved answers; shorter or no text shows the list again.
            if (!string.IsNullOrEmpty(e.NewTextValue) && e.NewTextValue.Length >= search_bar.MinimumSearchText)
            {
                results_list.IsVisible = false;

                _viewModel.IsLoading = true;
            }
            else
            {
                results_list.IsVisible = true;

                _viewModel.IsLoading = false;
            }
        }

        private async void Results_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            AutoCompletePrediction prediction = (AutoCompletePrediction)e.SelectedItem;

            // Clearing the selection lets the same row be picked again; it raises this handler
            // again with null, which the guard above returns from.
            results_list.SelectedItem = null;

            // If no place details come back, nothing is returned and the event is not raised.
            Place place = await Places.GetPlace(prediction.Place_ID, Settings.GooglePlacesApiKey, null);

            if (place != null)
            {
                Ubicacion = new Ubicacion();
                // Rejoins the two halves split in PlacesRetrieved, so the returned address keeps
                // all its parts; a one-part description has no Reference to add.
                Ubicacion.Direccion = string.IsNullOrEmpty(prediction.Reference) ? prediction.Description : prediction.Description + ", " + prediction.Reference;
                // A missing coordinate becomes 0.
                Ubicacion.Latitud = place.Latitude.GetValueOrDefault();
                Ubicacion.Longitud = place.Longitude.GetValueOrDefault();

                OnRegistroCompletado();
            }
        }
        #endregion

        #region Manejo de eventos publicos

        /// <summary>
        /// Raised only after Ubicacion has been filled from a selected place.
        /// </summary>
        public event EventHandler RegistroCompletado;
        protected virtual void OnRegistroCompletado()
        {
            RegistroCompletado?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
