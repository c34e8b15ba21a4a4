/*
 * Logs the user in and out against the API. Login posts a form-encoded password grant, with device
 * and culture data, to the token URI; on success it stores the access token and its expiry in
 * Settings. Logout posts the device id using the stored token, then clears the saved credentials.
 * Both methods report problems through the returned RootObject's Error and a localized
 * ErrorDescription rather than throwing.
 */
using Newtonsoft.Json;
using PridaRex.Entities;
using PridaRex.Helpers;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    public class LoginModel
    {
        ResourceManager _resourceManager;
        CultureInfo _cultureInfo;

        /// <summary>
        /// The resource manager and culture are read once here, so messages from this instance do
        /// not follow a later culture change.
        /// </summary>
        public LoginModel()
        {
            _resourceManager = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            _cultureInfo = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
        }

        public async Task<RootObject<int>> AutenticarUsuarioAsync(string usuario, string contrasena)
        {
            // Credentials are written to Settings before the request, so they stay stored even
            // when the login fails.
            Settings.User = usuario;
            Settings.Password = contrasena;

            RootObject<int> res = new RootObject<int>();

            HttpClient client = new HttpClient();
            // User name and password are escaped, so characters such as "&" or "=" cannot split
            // the form fields; the device and culture values are inserted unescaped.
            var param = string.Format("username={0}&password={1}&grant_type={2}&platform={3}&registrationId={4}&deviceId={5}&model={6}&version={7}&culture={8}&appType={9}", Uri.EscapeDataString(usuario ?? string.Empty), Uri.EscapeDataString(contrasena ?? string.Empty), "password", Settings.Platform, Settings.RegistrationId, Settings.DeviceId, Plugin.DeviceInfo.CrossDeviceInfo.Current.Model, Plugin.DeviceInfo.CrossDeviceInfo.Current.Version, Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName, "Conductor");
            try
            {
                HttpContent content = new StringContent(param, Encoding.UTF8, "application/x-www-form-urlencoded");
                Uri uri = new Uri(Settings.TokenUri);
                HttpResponseMessage response = await client.PostAsync(uri, content);
                if (response.IsSuccessStatusCode)
                {
                    string body = await response.Content.ReadAsStringAsync();
                    TokenResult token = JsonConvert.DeserializeObject<TokenResult>(body);
                    // On success Result is never set; callers read the token from Settings. If the
                    // body deserializes to null, nothing is stored and Error still stays false.
                    if (token != null)
                    {
                        Settings.Token = token.AccessToken;
                        Settings.User = usuario;
                        Settings.Password = contrasena;
                        Settings.FechaExpiracionToken = token.Expires;
                    }
                }
                else
                {
                    res.Error = true;
                    res.ErrorDescription = _resourceManager.GetString("LoginError", _cultureInfo);
                }
            }
            catch (Exception ex)
            {
                ResourceManager resourceManager = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                CultureInfo cultureInfo = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
                res.Error = true;
                // Connection and DNS failures are recognized by searching the full exception text,
                // inner exceptions included, for those markers; any other exception reports its
                // own message.
                res.ErrorDescription = ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure") ?
                    resourceManager.GetString("ConnectFailure", cultureInfo) : ex.Message;
            }

            return res;
        }

        public async Task<RootObject<bool>> LogOutAsync()
        {
            RootObject<bool> res = new RootObject<bool>();

            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);

            try
            {
                string uri = $"{Settings.ApiUri}LogOutApi?deviceId={Settings.DeviceId}";
                HttpResponseMessage response = await client.PostAsync(uri, null);
                if (response.IsSuccessStatusCode)
                {
                    string body = await response.Content.ReadAsStringAsync();
                    res = JsonConvert.DeserializeObject<RootObject<bool>>(body);

                    // For any language other than Spanish, the English description from the
                    // response replaces ErrorDescription.
                    if (_cultureInfo.TwoLetterISOLanguageName != "es")
                    {
                        res.ErrorDescription = res.ErrorDescriptionEn;
                    }
                }
                else
                {
                    res.Error = true;
                    res.ErrorDescription = _resourceManager.GetString("SignUpError", _cultureInfo);
                }

                // Credentials and token are cleared whenever the server answered, even with an
                // error status, but not when the request threw.
                Settings.User = string.Empty;
                Settings.Password = string.Empty;
                Settings.Token = string.Empty;
                Settings.Confirmado = false;
                Settings.Registrado = true;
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
