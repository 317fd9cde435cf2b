/*
 * One licence with its language slots, which start as an empty list.
 */
using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class CustomLicense
    {
        public List<CustomLicenseLanguage> LaguageSlots { get; set; } = new List<CustomLicenseLanguage>();
    }
}
