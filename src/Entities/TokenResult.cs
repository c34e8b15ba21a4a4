/*
 * Maps a token endpoint response, copying its "access_token" and ".expires" JSON fields onto
 * AccessToken and Expires.
 */
using System;
using Newtonsoft.Json;

namespace PridaRex.Entities
{
    public class TokenResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(".expires")]
        public DateTime Expires { get; set; }
    }
}
