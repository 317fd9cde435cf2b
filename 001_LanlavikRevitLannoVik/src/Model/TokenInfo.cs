/*
 * Holds login tokens mapped to snake_case JSON names, with expiry times kept as absolute timestamp
 * strings. The constructor from a refresh response turns second counts into timestamps in the
 * "yyyy-MM-ddTHH:mm:ss.fffffffzzz" format, and the expiration getters parse that format back. The
 * validity flags combine a non-empty token with an expiry later than the local clock.
 */
using System;
using Lanlavik.Revit.LannoVik.Services.Responses;
using TortaDex.Revit.Extensions;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Model;

public class TokenInfo
{
    public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffffzzz";

    [JsonProperty("id_token")]
    public String IdToken { get; set; }


    [JsonProperty("access_token")]
    public String AccessToken { get; set; }

    [JsonProperty("refresh_token")]
    public String RefreshToken { get; set; }

    [JsonProperty("expires_in")]
    public String AccessTokenExpiresIn { get; set; }

    [JsonProperty("refresh_expires_in")]
    public String RefreshTokenExpiresIn { get; set; }

    public DateTime AccessTokenExpirationDate
    {
        get
        {
            // An empty value or a parse failure is swallowed and yields the current local time.
            if (!string.IsNullOrEmpty(AccessTokenExpiresIn))
                try
                {
                    var provider = System.Globalization.CultureInfo.InvariantCulture;
                    // A trailing Z is turned into +00:00 because the zzz pattern only accepts
                    // numeric offsets.
                    return DateTime.ParseExact(AccessTokenExpiresIn.Replace("Z", "+00:00"), "yyyy-MM-ddTHH:mm:ss.fffffffzzz", provider);
                }
                catch
                {
                }
            return DateTime.Now;
        }
    }

    public DateTime RefreshTokenExpirationDate
    {
        get
        {
            if (!string.IsNullOrEmpty(RefreshTokenExpiresIn))
                try
                {
                    var provider = System.Globalization.CultureInfo.InvariantCulture;
                    return DateTime.ParseExact(RefreshTokenExpiresIn.Replace("Z", "+00:00"), "yyyy-MM-ddTHH:mm:ss.fffffffzzz", provider);
                }
                catch 
                {
                }
            return DateTime.Now;
        }
    }

    public Boolean IsValidAccessToken => AccessToken.NotNullOrEmpty() && AccessTokenExpirationDate > DateTime.Now;

    public Boolean IsValidARefreshToken => RefreshToken.NotNullOrEmpty() && RefreshTokenExpirationDate > DateTime.Now;

    public TokenInfo()
    {
        
    }

    public TokenInfo(RefreshTokenResponse tokenResponse)
    {
        AccessToken = tokenResponse.AccessToken;
        RefreshToken = tokenResponse.RefreshToken;
        IdToken = tokenResponse.IdToken;

        // With AccessTokenExpiresIn = 300, this stores the local time 300 seconds from now, with
        // its offset, as text.
        AccessTokenExpiresIn = DateTime.Now.AddSeconds(tokenResponse.AccessTokenExpiresIn).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
        // A zero or negative refresh lifetime falls back to three days from now.
        if (tokenResponse.RefreshTokenExpiresIn > 0)
        {
            RefreshTokenExpiresIn = DateTime.Now.AddSeconds(tokenResponse.RefreshTokenExpiresIn).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
        }
        else
        {
            RefreshTokenExpiresIn = DateTime.Now.AddDays(3).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
        }
    }
}
