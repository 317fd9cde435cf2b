/*
 * Pins down the Success rule of the service responses. An OK or Created status counts only when no
 * exception was recorded, and the license response also needs an access code.
 */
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
        // A deserialization failure stored in Exception outweighs the 200 status.
        Assert.False(new PositionListResponse { StatusCode = HttpStatusCode.OK, Exception = new JsonReaderException("Unexpected character") }.Success);
    }

    [Fact]
    public void UsingALicenseSucceedsOnlyWithAnAccessCode()
    {
        Assert.True(new UseCustomerLicenseResponse { StatusCode = HttpStatusCode.Created, AccessCode = "A-1" }.Success);
        // OK without an access code fails, and Forbidden fails even with a code.
        Assert.False(new UseCustomerLicenseResponse { StatusCode = HttpStatusCode.OK }.Success);
        Assert.False(new UseCustomerLicenseResponse { StatusCode = HttpStatusCode.Forbidden, AccessCode = "A-1" }.Success);
    }
}
