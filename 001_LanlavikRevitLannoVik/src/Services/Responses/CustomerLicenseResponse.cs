/*
 * Licence check result with a validity flag and the licences. ShowError reports a validation
 * failure under Settings when its argument is true and under License otherwise.
 */
using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class CustomerLicenseResponse : BaseResponse
    {
        public bool HasValidLicense { get; set; }

        public List<CustomLicense> Licenses { get; set; } = new List<CustomLicense>();

        public void ShowError(bool settings)
        {
            ShowError(TranslationManager.MessageLicenseValidationFailed, settings ? MessageSender.Settings : MessageSender.License);
        }
    }
}
