using System.Net;
using Lanlavik.Revit.LannoVik.Services.Requests;
using Lanlavik.Revit.LannoVik.Services.Responses;
using Newtonsoft.Json;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class ResponseTests
{
    [Fact]
    public void SuccessMeansOkOrCreated()
    {
        Assert.True(new ServiceListResponse { StatusCode = HttpStatusCode.OK }.Success);
        Assert.True(new UpdatePositionResponse { StatusCode = HttpStatusCode.Created }.Success);
        Assert.False(new ServiceListResponse { StatusCode = HttpStatusCode.Forbidden }.Success);
    }

    [Fact]
    public void AnswerThatCouldNotBeReadIsNoSuccess()
    {
        var response = new PositionListResponse { StatusCode = HttpStatusCode.OK, Exception = new JsonReaderException("Unexpected character") };

        Assert.False(response.Success);
        Assert.False(response.IsRemoteHostUnreachable);
    }

    [Fact]
    public void NoHttpAnswerMeansTheRemoteHostIsUnreachable()
    {
        var response = new SearchPositionResponse { StatusCode = 0, Exception = new ArgumentNullException("value") };

        Assert.True(response.IsRemoteHostUnreachable);
        Assert.False(response.Success);
        Assert.False(new SearchPositionResponse { StatusCode = HttpStatusCode.GatewayTimeout }.IsRemoteHostUnreachable);
    }

    [Fact]
    public void UsingALicenseSucceedsOnlyWithAnAccessCode()
    {
        Assert.True(new UseCustomerLicenseResponse { StatusCode = HttpStatusCode.Created, AccessCode = "A-1" }.Success);
        Assert.False(new UseCustomerLicenseResponse { StatusCode = HttpStatusCode.OK }.Success);
        Assert.False(new UseCustomerLicenseResponse { StatusCode = HttpStatusCode.Forbidden, AccessCode = "A-1" }.Success);
    }

    [Fact]
    public void BackendAnswersFillTheResponses()
    {
        var licence = JsonConvert.DeserializeObject<CustomerLicenseResponse>(
            "{\"hasValidLicense\":true,\"licenses\":[{\"laguageSlots\":[{\"language\":\"de-CH\",\"reservedSlots\":1,\"freeSlots\":2}]}]}");
        var positions = JsonConvert.DeserializeObject<PositionListResponse>(
            "{\"positions\":[{\"ebkpCode\":\"C.2.1\",\"ebkpCodeFormatted\":\"C02.01\",\"description\":\"Wall\",\"level\":3}]}");
        var versions = JsonConvert.DeserializeObject<PluginVersionListResponse>(
            "{\"versions\":[{\"versionName\":\"1.3.0.0\",\"releaseMinVersion\":\"24.0.0\",\"isLatest\":true,\"downloadPageUrl\":\"https://downloads.example/1.3\"}]}");

        Assert.True(licence.HasValidLicense);
        Assert.Equal(2, licence.Licenses[0].LaguageSlots.Single(p => p.Language == Constants.DefaultGerman).FreeSlots);
        Assert.Equal(("C.2.1", "C02.01", 3), (positions.Positions[0].EbkpCode, positions.Positions[0].EbkpCodeFormatted, positions.Positions[0].Level));
        Assert.True(versions.Versions[0].IsLatest);
        Assert.Equal("24.0.0", versions.Versions[0].ReleaseMinVersion);
    }
}
