/*
 * A static facade over the platform settings store. Every property reads its value with a default
 * and writes it straight back, using the property's own name (via nameof) as the key. Renaming a
 * property therefore changes its key and leaves the old stored value behind. The pending list of
 * passenger boardings and alightings lives in one setting as a JSON array. GetPasajeroSubeBaja
 * deserializes it, and Add and Remove rewrite the whole array, setting a stored flag to true for
 * the length of each rewrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace PridaRex.Entities
{
    /// <summary>
    /// Preferencias de la app guardadas en el teléfono (Plugin.Settings): sesión, direcciones de los
    /// servicios, ruta en curso y la cola de pasajeros que suben o bajan.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Fetches CrossSettings.Current on every access instead of caching it.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        public static string Token
        {
            get => AppSettings.GetValueOrDefault(nameof(Token), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Token), value);
        }

        public static string User
        {
            get => AppSettings.GetValueOrDefault(nameof(User), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(User), value);
        }

        public static string Password
        {
            get => AppSettings.GetValueOrDefault(nameof(Password), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Password), value);
        }

        public static string Platform
        {
            // When nothing is stored, this returns the current runtime platform name without
            // saving it.
            get => AppSettings.GetValueOrDefault(nameof(Platform), Xamarin.Forms.Device.RuntimePlatform);
            set => AppSettings.AddOrUpdateValue(nameof(Platform), value);
        }

        public static string RegistrationId
        {
            get => AppSettings.GetValueOrDefault(nameof(RegistrationId), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(RegistrationId), value);
        }

        /// <summary>
        /// Identificador del teléfono: se crea la primera vez que se lee y se conserva.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                // An empty or missing id produces a new GUID in "N" form (32 hex digits, no
                // hyphens). The setter stores it, so every later read returns the same value.
                var id = AppSettings.GetValueOrDefault(nameof(DeviceId), string.Empty);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    DeviceId = id;
                }
                return id;
            }
            set => AppSettings.AddOrUpdateValue(nameof(DeviceId), value);
        }

        public static string ApiUri
        {
            // The endpoint defaults apply only until a value is written for the key.
            get => AppSettings.GetValueOrDefault(nameof(ApiUri), "http://127.0.0.1:5080/api/");
            set => AppSettings.AddOrUpdateValue(nameof(ApiUri), value);
        }

        public static string TokenUri
        {
            get => AppSettings.GetValueOrDefault(nameof(TokenUri), "http://127.0.0.1:5080/Token");
            set => AppSettings.AddOrUpdateValue(nameof(TokenUri), value);
        }

        /// <summary>
        /// Dirección del servicio de búsqueda de lugares (autocomplete y details).
        /// </summary>
        public static string PlacesUri
        {
            get => AppSettings.GetValueOrDefault(nameof(PlacesUri), "http://127.0.0.1:5080/maps/api/place/");
            set => AppSettings.AddOrUpdateValue(nameof(PlacesUri), value);
        }

        public static DateTime FechaExpiracionToken
        {
            // DateTime.MinValue means no expiry has been stored.
            get => AppSettings.GetValueOrDefault(nameof(FechaExpiracionToken), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(FechaExpiracionToken), value);
        }

        public static bool Confirmado
        {
            // Defaults to false, so MostrarPaginaPrincipal sends a registered user to LoginPage
            // until this is set.
            get => AppSettings.GetValueOrDefault(nameof(Confirmado), false);
            set => AppSettings.AddOrUpdateValue(nameof(Confirmado), value);
        }

        public static bool Registrado
        {
            // Defaults to true, so a fresh install opens on LoginPage in the App constructor
            // rather than on SignUpPage.
            get => AppSettings.GetValueOrDefault(nameof(Registrado), true);
            set => AppSettings.AddOrUpdateValue(nameof(Registrado), value);
        }

        public static bool ProcessQueue
        {
            get => AppSettings.GetValueOrDefault(nameof(ProcessQueue), false);
            set => AppSettings.AddOrUpdateValue(nameof(ProcessQueue), value);
        }

        /// <summary>
        /// Verdadero mientras alguien escribe la cola de pasajeros.
        /// </summary>
        public static bool PasajeroSubeBajaPendienteBlock
        {
            // Stored like any other setting, so its value persists across restarts. Add and Remove
            // set it to true before their rewrite and clear it in finally, even when serialization
            // throws.
            get => AppSettings.GetValueOrDefault(nameof(PasajeroSubeBajaPendienteBlock), false);
            set => AppSettings.AddOrUpdateValue(nameof(PasajeroSubeBajaPendienteBlock), value);
        }

        private static string PasajeroSubeBajaPendiente
        {
            // The "[]" default makes a queue that was never written deserialize to an empty list.
            get => AppSettings.GetValueOrDefault(nameof(PasajeroSubeBajaPendiente), "[]");
            set => AppSettings.AddOrUpdateValue(nameof(PasajeroSubeBajaPendiente), value);
        }

        public static List<PasajeroSubeBaja> GetPasajeroSubeBaja()
        {
            // The ?? fallback covers a stored JSON "null", which deserializes to null. Callers
            // always get a list they can modify.
            return JsonConvert.DeserializeObject<List<PasajeroSubeBaja>>(PasajeroSubeBajaPendiente) ?? new List<PasajeroSubeBaja>();
        }

        /// <summary>
        /// Reads the whole queue, appends the new entries in order and writes it back. Duplicates
        /// are kept. For example, 2 stored entries plus 3 new ones serializes 5. A null argument
        /// makes AddRange throw, and the finally block still clears the flag.
        /// </summary>
        public static void AddPasajeroSubeBaja(List<PasajeroSubeBaja> pasajeros)
        {
            PasajeroSubeBajaPendienteBlock = true;
            try
            {
                var lista = GetPasajeroSubeBaja();
                lista.AddRange(pasajeros);
                PasajeroSubeBajaPendiente = JsonConvert.SerializeObject(lista);
            }
            finally
            {
                PasajeroSubeBajaPendienteBlock = false;
            }
        }

        /// <summary>
        /// Quita de la cola los registros iguales (pasajero, parada, fecha y si subió) a los dados.
        /// </summary>
        public static void RemovePasajeroSubeBaja(List<PasajeroSubeBaja> pasajeros)
        {
            PasajeroSubeBajaPendienteBlock = true;
            try
            {
                var lista = GetPasajeroSubeBaja();
                // Matches on four fields and ignores Latitud and Longitud. Every queued entry
                // equal to any given one is removed. If the queue holds two entries with the same
                // four fields, removing one of them drops both. Fecha is compared with DateTime
                // equality, which looks at ticks only.
                lista.RemoveAll(x => pasajeros.Any(y => y.IdRutaCliente == x.IdRutaCliente && y.IdRutaDiaPunto == x.IdRutaDiaPunto && y.Fecha == x.Fecha && y.Subio == x.Subio));
                PasajeroSubeBajaPendiente = JsonConvert.SerializeObject(lista);
            }
            finally
            {
                PasajeroSubeBajaPendienteBlock = false;
            }
        }

        public static int IdCliente
        {
            // 0 means no client id has been stored.
            get => AppSettings.GetValueOrDefault(nameof(IdCliente), 0);
            set => AppSettings.AddOrUpdateValue(nameof(IdCliente), value);
        }

        /// <summary>
        /// Notificaciones sin leer.
        /// </summary>
        public static int Notificaciones
        {
            get => AppSettings.GetValueOrDefault(nameof(Notificaciones), 0);
            set => AppSettings.AddOrUpdateValue(nameof(Notificaciones), value);
        }

        public static long IdRutaDia
        {
            // The 0L default picks the long overload of the settings accessor. The stored value is
            // read back as a long.
            get => AppSettings.GetValueOrDefault(nameof(IdRutaDia), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(IdRutaDia), value);
        }

        public static int EstatusRuta
        {
            // 0 when nothing has been stored.
            get => AppSettings.GetValueOrDefault(nameof(EstatusRuta), 0);
            set => AppSettings.AddOrUpdateValue(nameof(EstatusRuta), value);
        }

        /// <summary>
        /// Fecha de la ruta iniciada, como texto "dd/MM/yyyy".
        /// </summary>
        public static string RutaDiaFecha
        {
            get => AppSettings.GetValueOrDefault(nameof(RutaDiaFecha), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(RutaDiaFecha), value);
        }

        public static long IdRutaDiaPunto
        {
            get => AppSettings.GetValueOrDefault(nameof(IdRutaDiaPunto), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(IdRutaDiaPunto), value);
        }

        /// <summary>
        /// Radio, en kilómetros, dentro del cual el conductor está en la parada.
        /// </summary>
        public static double RadioUbicacion
        {
            // The default of 0.1 km means a 100-metre radius.
            get => AppSettings.GetValueOrDefault(nameof(RadioUbicacion), 0.1);
            set => AppSettings.AddOrUpdateValue(nameof(RadioUbicacion), value);
        }

        public static string StorageConnection
        {
            // This connection string and the container name are defaults used until values are
            // stored.
            get => AppSettings.GetValueOrDefault(nameof(StorageConnection), "UseDevelopmentStorage=true");
            set => AppSettings.AddOrUpdateValue(nameof(StorageConnection), value);
        }

        public static string StorageContainer
        {
            get => AppSettings.GetValueOrDefault(nameof(StorageContainer), "pridarex");
            set => AppSettings.AddOrUpdateValue(nameof(StorageContainer), value);
        }

        public static string GooglePlacesApiKey
        {
            get => AppSettings.GetValueOrDefault(nameof(GooglePlacesApiKey), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(GooglePlacesApiKey), value);
        }

        public static string Culture
        {
            // When unset, falls back to the name of Plugin.Multilingual's current culture, read
            // fresh on each access.
            get => AppSettings.GetValueOrDefault(nameof(Culture), Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.Name);
            set => AppSettings.AddOrUpdateValue(nameof(Culture), value);
        }
    }
}
