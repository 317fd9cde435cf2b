/*
 * Holds a token-refresh reply deserialized by Json.NET, which fills each property from the
 * snake_case key in its JsonProperty attribute, for example expires_in into AccessTokenExpiresIn.
 */
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class RefreshTokenResponse : BaseResponse
    {
        [JsonProperty("id_token")]
        public string IdToken { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        // Lifetimes in seconds.
        [JsonProperty("expires_in")]
        public int AccessTokenExpiresIn { get; set; }

        [JsonProperty("refresh_expires_in")]
        public int RefreshTokenExpiresIn { get; set; }
    }
}
