/*
 * Result of consuming a customer license: it counts as successful only with an OK or Created
 * status and a non-empty access code, and ShowError reports other outcomes through the Login
 * sender.
 */
using System.Net;

namespace Lanlavik.Revit.LannoVik.Services.Responses;

public class UseCustomerLicenseResponse : BaseResponse 
{
    /// <summary>
    /// The is/or pattern binds before &amp;&amp;, so this means (Created or OK) and a non-empty
    /// AccessCode; being declared new, it applies only when the object is typed as this class.
    /// </summary>
    public new bool Success => StatusCode is HttpStatusCode.Created or HttpStatusCode.OK && AccessCode.NotNullOrEmpty();

    public string AccessCode { get; set; }

    public bool NoFreeSlots { get; set; }

    public void ShowError()
    {
        if (!Success)
        {
            if (IsRemoteHostUnreachable)
            {
                Application.Logger.Error("Unable to reach remote host. Probably down.");
                Application.ShowError(TranslationManager.MessageLanlavikIntermediateApiIsDown, MessageSender.Login);
            }
            else if (!NoFreeSlots)
            {
                switch (StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        Application.ShowError(TranslationManager.MessageUnableToAuthorizeRequest, MessageSender.Login);
                        break;
                    case HttpStatusCode.Forbidden:
                        Application.Logger.Information("Unable to fetch services due to expired license!");
                        Application.ShowError(TranslationManager.MessageLicenseRevoked, MessageSender.Login);
                        break;
                    default:
                        Application.Logger.Error("Unable to validate plugin type {@Type}!", Application.LanlavikService.SelectedLanguage, this);
                        Application.ShowError(string.Format(TranslationManager.MessageUnableToConsumeLicense, Application.LanlavikService.GetLanguageName(TranslationManager.CurrentLanguage)), MessageSender.Login);
                        break;
                }
            }
        }
    }
}
