/*
 * On each text change, the bar builds an autocomplete request from its properties and fetches it
 * with Places.Client. It deserializes the reply into AutoCompleteResult and raises PlacesRetrieved
 * on the main thread.
 */
using System;
using Newtonsoft.Json;
using PridaRex.Entities;
using Xamarin.Forms;

namespace PridaRex.Views.PlacesSearchBar
{
    /// <summary>
    /// A search bar that asks the places web service (Settings.PlacesUri) for address
    /// suggestions as the user types and hands them on through PlacesRetrieved.
    /// </summary>
    public class PlacesBar : SearchBar
    {
        public delegate void PlacesRetrievedEventHandler(object sender, AutoCompleteResult result);
        public event PlacesRetrievedEventHandler PlacesRetrieved;

        public string ApiKey { get; set; }
        public PlaceType Type { get; set; } = PlaceType.All;
        public GoogleAPILanguage Language { get; set; } = GoogleAPILanguage.English;
        public Components Components { get; set; }
        public int MinimumSearchText { get; set; } = 2;

        public PlacesBar()
        {
            TextChanged += OnTextChanged;
        }

        async void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string texto = e.NewTextValue;
            // With the default MinimumSearchText of 2, typing "a" sends nothing and raises no
            // event, while "ab" sends a request.
            if (string.IsNullOrEmpty(texto) || texto.Length < MinimumSearchText)
                return;

            string url = $"{Settings.PlacesUri}autocomplete/json?input={Uri.EscapeDataString(texto)}&key={Uri.EscapeDataString(ApiKey ?? "")}&language={Language.Code()}";
            if (Components != null)
                url += "&components=" + Uri.EscapeDataString(Components.ToString());
            // All leaves out the types filter. Any other value is sent as its lower-cased name, so
            // Geocode becomes geocode.
            if (Type != PlaceType.All)
                url += "&types=" + Type.Code();

            AutoCompleteResult result;
            try
            {
                string json = await Places.Client.GetStringAsync(url);
                result = JsonConvert.DeserializeObject<AutoCompleteResult>(json) ?? new AutoCompleteResult();
            }
            catch (Exception)
            {
                // A failed request yields an empty result whose Status and predictions are null,
                // so PlacesRetrieved handlers receive those nulls.
                result = new AutoCompleteResult();
            }
            Device.BeginInvokeOnMainThread(() => PlacesRetrieved?.Invoke(this, result));
        }
    }
}
