/*
 * Request body with a plugin type, defaulting to Constants.PluginLannoVik, and an integer per
 * language EN, DE, FR and IT.
 */
namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class CalculateCustomerLicenseRequest
{
    public string PluginType { get; set; } = Constants.PluginLannoVik;
    public int LicenseEN { get; set; }
    public int LicenseDE { get; set; }
    public int LicenseFR { get; set; }
    public int LicenseIT { get; set; }
}
