/*
 * Registers a driver by posting the serialized SignUpUser as JSON to the SignUpConductorApi
 * endpoint. The result comes back as a RootObject<int>. Failures are reported inside that object
 * rather than thrown: an unsuccessful status, or an exception during the request, sets Error and
 * fills ErrorDescription with text in the user's current language. On success the server's reply
 * is used as is, and its English description is chosen when that language is not Spanish.
 */
using PridaRex.Entities;
using PridaRex.Helpers;
using System;
using System.Net.Http;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    public class SignUpModel
    {
        public async Task<RootObject<int>> PostAsync(SignUpUser user)
        {
            RootObject<int> res = new RootObject<int>();
            // Responses larger than 256000 bytes raise an exception when buffered, and the catch
            // block below handles it.
            HttpClient client = new HttpClient { MaxResponseContentBufferSize = 256000 };

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(user);

            // Messages come from AppResources in the assembly holding TranslateExtension. The
            // CrossMultilingual culture drives both these lookups and the language check below.
            var resourceManager = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            var cultureInfo = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            try
            {
                var uri = $"{Entities.Settings.ApiUri}SignUpConductorApi";

                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, content);
                if (response.IsSuccessStatusCode)
                {
                    string body = await response.Content.ReadAsStringAsync();
                    res = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject<int>>(body);

                    // For example, a culture of "en" or "fr" gets ErrorDescriptionEn copied over,
                    // while "es" keeps the server's ErrorDescription.
                    if (cultureInfo.TwoLetterISOLanguageName != "es")
                    {
                        res.ErrorDescription = res.ErrorDescriptionEn;
                    }
                }
                else
                {
                    // Here res is still the freshly constructed object, so only these two fields
                    // carry information.
                    res.Error = true;
                    res.ErrorDescription = resourceManager.GetString("SignUpError", cultureInfo);
                }
            }
            catch (Exception ex)
            {
                res.Error = true;
                // The check runs on ex.ToString(), which includes inner exceptions, so a nested
                // ConnectFailure or NameResolutionFailure still gets the localized message; any
                // other exception falls back to its raw Message.
                res.ErrorDescription = ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure") ?
                                        resourceManager.GetString("ConnectFailure", cultureInfo) :
                                        ex.Message;
            }

            return res;
        }
    }
}
