/*
 * Shows the licence-release failure through ShowError, tagged Settings when the flag is true, else
 * Login.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class ReleaseCustomerLicenseResponse : BaseResponse
    {
        public void ShowError(bool settings)
        {
            ShowError(TranslationManager.MessageUnableToReleaseCustomerLicense, settings ? MessageSender.Settings : MessageSender.Login);
        }
    }
}
