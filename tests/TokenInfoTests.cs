/*
 * Checks TokenInfo from its two sources. Login-page JSON already carries expiry times as formatted
 * date strings. A refresh response carries lifetimes in seconds, which become expiry times counted
 * from now.
 */
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Services.Responses;
using Newtonsoft.Json;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class TokenInfoTests
{
    [Fact]
    public void TokensFromTheLoginPageAreValidUntilTheyExpire()
    {
        string json = JsonConvert.SerializeObject(new
        {
            id_token = "id",
            access_token = "access",
            refresh_token = "refresh",
            expires_in = DateTime.Now.AddMinutes(5).ToString(TokenInfo.DateTimeFormat),
            refresh_expires_in = DateTime.Now.AddMinutes(-1).ToString(TokenInfo.DateTimeFormat)
        });

        var tokens = JsonConvert.DeserializeObject<TokenInfo>(json);

        Assert.True(tokens.IsValidAccessToken);
        // The refresh expiry lies one minute in the past, so only the access token is valid.
        Assert.False(tokens.IsValidARefreshToken);
        // An expiry alone is not enough: without an access token string the token counts as
        // invalid.
        Assert.False(new TokenInfo { AccessTokenExpiresIn = DateTime.Now.AddMinutes(5).ToString(TokenInfo.DateTimeFormat) }.IsValidAccessToken);
    }

    [Fact]
    public void RefreshResponseLifetimesBecomeExpiryTimes()
    {
        var response = JsonConvert.DeserializeObject<RefreshTokenResponse>(
            "{\"access_token\":\"a\",\"refresh_token\":\"r\",\"id_token\":\"i\",\"expires_in\":300,\"refresh_expires_in\":0}");

        var tokens = new TokenInfo(response);

        Assert.Equal(("a", "r", "i"), (tokens.AccessToken, tokens.RefreshToken, tokens.IdToken));
        // A lifetime of 300 seconds becomes an expiry about five minutes ahead; the lower bound
        // leaves 10 seconds for time passing during the test.
        Assert.InRange(tokens.AccessTokenExpirationDate, DateTime.Now.AddSeconds(290), DateTime.Now.AddSeconds(300));
        // A refresh lifetime of 0 is expected to give an expiry three days ahead rather than an
        // already expired one.
        Assert.InRange(tokens.RefreshTokenExpirationDate, DateTime.Now.AddDays(3).AddSeconds(-10), DateTime.Now.AddDays(3));
        Assert.True(tokens.IsValidAccessToken);
    }
}
