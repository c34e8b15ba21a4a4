/*
 * Holds the HttpClient that PlacesBar also uses, the place-details lookup, and the records the
 * autocomplete JSON is mapped onto. GetPlace builds a details request under Settings.PlacesUri,
 * reads result.geometry.location from the reply and returns its lat and lng as a Place.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PridaRex.Entities;

namespace PridaRex.Views.PlacesSearchBar
{
    public static class Places
    {
        internal static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The location of a place by its id; null when it can't be had.
        /// </summary>
        public static async Task<Place> GetPlace(string placeId, string apiKey, GoogleAPILanguage? language)
        {
            try
            {
                // The id and key are escaped for the query string, and a null key is sent as an
                // empty value.
                string url = $"{Settings.PlacesUri}details/json?placeid={Uri.EscapeDataString(placeId)}&key={Uri.EscapeDataString(apiKey ?? "")}";
                if (language.HasValue)
                    url += "&language=" + language.Value.Code();
                JObject json = JObject.Parse(await Client.GetStringAsync(url));
                JToken location = json["result"]?["geometry"]?["location"];
                // A reply without that path, such as one carrying an error status, gives null, the
                // same as a failed request.
                if (location == null)
                    return null;
                // The nullable casts leave a coordinate null when its field is missing.
                return new Place { Latitude = (double?)location["lat"], Longitude = (double?)location["lng"] };
            }
            catch (Exception)
            {
                // Any failure, whether network or JSON parsing, is caught and reported as null.
                return null;
            }
        }
    }

    public class Place
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }

    public class AutoCompleteResult
    {
        [JsonProperty("predictions")]
        public List<AutoCompletePrediction> AutoCompletePlaces { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    public class AutoCompletePrediction
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("place_id")]
        public string Place_ID { get; set; }
    }
}
