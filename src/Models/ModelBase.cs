/*
 * Generic HTTP helper that the model classes use to call one API controller with GET, POST, PUT or
 * DELETE. Each call builds a new HttpClient that carries the bearer token from Settings. It
 * appends the parameters as an escaped query string to Settings.ApiUri plus the controller name,
 * and deserializes the response body into RootObject<T>. Failures inside each request come back as
 * a RootObject with Error set and an ErrorDescription taken from the app resources or from the
 * exception.
 */
using Newtonsoft.Json;
using PridaRex.Entities;
using PridaRex.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    /// <summary>
    /// T is the type of the Result payload inside the RootObject the API returns.
    /// </summary>
    public class ModelBase<T>
    {
        ResourceManager _resourceManager;
        CultureInfo _cultureInfo;

        public string ApiControllerName { get; }
        /// <summary>
        /// Byte cap on buffered response content, applied to every client this instance creates;
        /// the default is 256000.
        /// </summary>
        public long MaxResponseContentBufferSize { get; }

        public ModelBase(string apiControllerName, long maxResponseContentBufferSize = 256000)
        {
            ApiControllerName = apiControllerName;
            MaxResponseContentBufferSize = maxResponseContentBufferSize;
            // Resources and culture are captured per instance; the model classes create a new
            // instance on each call, so each request uses the culture current at that time.
            _resourceManager = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            _cultureInfo = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
        }

        public async Task<RootObject<T>> GetAsync(Dictionary<string, object> parameters)
        {
            RootObject<T> res = new RootObject<T>();

            HttpClient client = new HttpClient()
            {
                MaxResponseContentBufferSize = MaxResponseContentBufferSize
            };

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            // Only the two-letter code is sent as Accept-Language, for example "en" for an en-US
            // culture.
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(_cultureInfo.TwoLetterISOLanguageName));

            try
            {
                // Each pair becomes key=value with only the value escaped, and null values become
                // empty: {"id", 5} and {"x", null} give "id=5&x=". Keys are used as written.
                string queryString = string.Join("&", parameters.Select(kvp => String.Format("{0}={1}", kvp.Key, Uri.EscapeDataString(Convert.ToString(kvp.Value) ?? string.Empty))));
                // An empty dictionary yields an empty string, and the URI then has no "?".
                Uri uri = string.IsNullOrWhiteSpace(queryString) ? new Uri(Settings.ApiUri + ApiControllerName) : new Uri(Settings.ApiUri + ApiControllerName + "?" + queryString);
                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    // Dates in the response are converted to the device's local time zone as they
                    // are read.
                    JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
                    {
                        DateTimeZoneHandling = DateTimeZoneHandling.Local
                    };

                    string body = await response.Content.ReadAsStringAsync();
                    // A body of "null" or an empty body deserializes to null and falls through to
                    // the generic error below.
                    RootObject<T> result = JsonConvert.DeserializeObject<RootObject<T>>(body, jsonSettings);
                    if (result != null)
                    {
                        res = result;

                        // For any language but Spanish, the English description replaces the
                        // Spanish one, even when the English one is null.
                        if (_cultureInfo.TwoLetterISOLanguageName != "es")
                        {
                            res.ErrorDescription = res.ErrorDescriptionEn;
                        }

                        return res;
                    }
                }

                // Reached for a non-success status or a null result.
                res.Error = true;
                res.ErrorDescription = _resourceManager.GetString("GenericError", _cultureInfo);
            }
            catch (Exception ex)
            {
                res.Error = true;
                // Connection and DNS failures are recognized by searching the exception text,
                // which includes inner exceptions, and get the ConnectFailure resource; other
                // exceptions report their own message.
                res.ErrorDescription = ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure") ?
                    _resourceManager.GetString("ConnectFailure", _cultureInfo) : ex.Message;
            }

            return res;
        }

        /// <summary>
        /// data is serialized, indented, as the JSON body, so null sends the literal "null".
        /// parameters is optional, and when it is null or empty the URI has no query string.
        /// </summary>
        public async Task<RootObject<T>> PostAsync(object data, Dictionary<string, object> parameters = null)
        {
            RootObject<T> res = new RootObject<T>();

            HttpClient client = new HttpClient()
            {
                MaxResponseContentBufferSize = MaxResponseContentBufferSize
            };

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(_cultureInfo.TwoLetterISOLanguageName));

            string json = JsonConvert.SerializeObject(data, Formatting.Indented, new JsonSerializerSettings()
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Local,
            });

            try
            {
                var queryString = parameters == null ? string.Empty : string.Join("&", parameters.Select(kvp => String.Format("{0}={1}", kvp.Key, Uri.EscapeDataString(Convert.ToString(kvp.Value) ?? string.Empty))));
                Uri uri = string.IsNullOrWhiteSpace(queryString) ? new Uri(Settings.ApiUri + ApiControllerName) : new Uri(Settings.ApiUri + ApiControllerName + "?" + queryString);
                HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(uri, content);
                if (response.IsSuccessStatusCode)
                {
                    string body = await response.Content.ReadAsStringAsync();
                    // The deserialized value replaces res directly, with no null check and no swap
                    // to ErrorDescriptionEn, so a body of "null" makes the method return null.
                    res = JsonConvert.DeserializeObject<RootObject<T>>(body);
                }
                else
                {
                    res.Error = true;
                    // Any non-success status on POST, PUT or DELETE reports the same GuardadoError
                    // resource.
                    res.ErrorDescription = _resourceManager.GetString("GuardadoError", _cultureInfo);
                }
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorDescription = ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure") ?
                    _resourceManager.GetString("ConnectFailure", _cultureInfo) : ex.Message;
            }

            return res;
        }

        /// <summary>
        /// Follows the same flow as PostAsync but sends PUT, and serializes data with default
        /// settings: no indentation and no local-time date handling.
        /// </summary>
        public async Task<RootObject<T>> PutAsync(object data, Dictionary<string, object> parameters = null)
        {
            RootObject<T> res = new RootObject<T>();

            HttpClient client = new HttpClient()
            {
                MaxResponseContentBufferSize = MaxResponseContentBufferSize
            };

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(_cultureInfo.TwoLetterISOLanguageName));

            string json = JsonConvert.SerializeObject(data);

            try
            {
                var queryString = parameters == null ? string.Empty : string.Join("&", parameters.Select(kvp => String.Format("{0}={1}", kvp.Key, Uri.EscapeDataString(Convert.ToString(kvp.Value) ?? string.Empty))));
                Uri uri = string.IsNullOrWhiteSpace(queryString) ? new Uri(Settings.ApiUri + ApiControllerName) : new Uri(Settings.ApiUri + ApiControllerName + "?" + queryString);
                HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PutAsync(uri, content);
                if (response.IsSuccessStatusCode)
                {
                    string body = await response.Content.ReadAsStringAsync();
                    res = JsonConvert.DeserializeObject<RootObject<T>>(body);
                }
                else
                {
                    res.Error = true;
                    res.ErrorDescription = _resourceManager.GetString("GuardadoError", _cultureInfo);
                }
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorDescription = ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure") ?
                    _resourceManager.GetString("ConnectFailure", _cultureInfo) : ex.Message;
            }

            return res;
        }

        /// <summary>
        /// Sends no body and no Accept-Language header. parameters must not be null; a null
        /// dictionary throws inside the try and is reported as an error.
        /// </summary>
        public async Task<RootObject<T>> DeleteAsync(Dictionary<string, object> parameters)
        {
            RootObject<T> res = new RootObject<T>();

            HttpClient client = new HttpClient()
            {
                MaxResponseContentBufferSize = MaxResponseContentBufferSize
            };

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);

            try
            {
                string queryString = string.Join("&", parameters.Select(kvp => String.Format("{0}={1}", kvp.Key, Uri.EscapeDataString(Convert.ToString(kvp.Value) ?? string.Empty))));
                Uri uri = string.IsNullOrWhiteSpace(queryString) ? new Uri(Settings.ApiUri + ApiControllerName) : new Uri(Settings.ApiUri + ApiControllerName + "?" + queryString);
                HttpResponseMessage response = await client.DeleteAsync(uri).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string body = await response.Content.ReadAsStringAsync();
                    // As in GetAsync, a null result falls through to the error below, but
                    // ErrorDescriptionEn is never swapped in here.
                    RootObject<T> result = JsonConvert.DeserializeObject<RootObject<T>>(body);
                    if (result != null)
                    {
                        return result;
                    }
                }

                res.Error = true;
                res.ErrorDescription = _resourceManager.GetString("GuardadoError", _cultureInfo);
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorDescription = ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure") ?
                    _resourceManager.GetString("ConnectFailure", _cultureInfo) : ex.Message;
            }

            return res;

        }

    }
}
