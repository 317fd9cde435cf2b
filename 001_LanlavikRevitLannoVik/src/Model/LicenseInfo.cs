/*
 * Holds a licence's access code and language as plain properties.
 */
namespace Lanlavik.Revit.LannoVik.Model;

public class LicenseInfo
{
    public string AccessCode { get; set; }
    public string Language { get; set; }
}
