/*
 * Reports a failed position update to the user: nothing happens on success, an unreachable host
 * gets its own message, and otherwise the HTTP status picks a log line and a translated message
 * shown through the Annotator sender.
 */
using System.Net;
using Lanlavik.Revit.LannoVik.Services.Responses;

namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class UpdatePositionResponse : BaseResponse
{
    public void ShowError()
        {
            if (!Success)
            {
                // Checked before the status code, so an unreachable host never falls into the
                // status switch.
                if (IsRemoteHostUnreachable)
                {
                    Application.Logger.Error("Unable to reach remote host. Probably down.");
                    Application.ShowError(TranslationManager.MessageLanlavikIntermediateApiIsDown, MessageSender.Annotator);
                }
                else
                {
                    // Forbidden maps to a revoked license, Unauthorized to a rejected request and
                    // Conflict to an existing position; these three are logged without the
                    // response object.
                    switch (StatusCode)
                    {
                        case HttpStatusCode.Forbidden:
                            Application.Logger.Error("Unable to abck.create custom position due to expired license!");
                            Application.ShowError(TranslationManager.MessageLicenseRevoked, MessageSender.Annotator);
                            break;
                        case HttpStatusCode.Unauthorized:
                            Application.Logger.Error("Unable to authorize update position request!");
                            Application.ShowError(TranslationManager.MessageUnableToAuthorizeRequest, MessageSender.Annotator);
                            break;
                        case HttpStatusCode.Conflict:
                            Application.Logger.Error("Unable to create custom postion! Group already exists!");
                            Application.ShowError(TranslationManager.MessageCustomPositionAlreadyExists, MessageSender.Annotator);
                            break;
                        default:
                            // Only this fallback passes the whole response to the logger, so
                            // unexpected statuses keep their details in the log.
                            Application.Logger.Error("Unable to create custom postion!", this);
                            Application.ShowError(TranslationManager.MessageCustomPositionUpdateFailed, MessageSender.Annotator);
                            break;
                    }
                }
            }
        }
}
