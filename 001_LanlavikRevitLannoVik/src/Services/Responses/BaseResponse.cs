/*
 * Base of the service responses: status code, raw content, message and exception, plus the Success
 * test and the shared error reporting that each derived ShowError calls with its own message and
 * sender.
 */
using System;
using System.Net;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class BaseResponse
    {
        public HttpStatusCode StatusCode { get; set; }

        public string ResponseContent { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// The pattern `OK or Created` binds before &amp;&amp;, so a success needs status 200 or
        /// 201 and no exception; a 201 that carries an exception is not a success.
        /// </summary>
        public bool Success => StatusCode is HttpStatusCode.OK or HttpStatusCode.Created && Exception.IsNull();

        // No HTTP answer came back (connection refused, name not resolved, timeout).
        public bool IsRemoteHostUnreachable => StatusCode == 0;

        /// <summary>
        /// Does nothing on success. An unreachable host is checked before any status. After that,
        /// 401 and 403 get fixed messages, and any other status logs its code and Message before
        /// showing defaultMessage.
        /// </summary>
        protected void ShowError(string defaultMessage, MessageSender sender, string conflictMessage = null)
        {
            if (Success)
            {
                return;
            }

            if (IsRemoteHostUnreachable)
            {
                Application.Logger.Error("Unable to reach remote host. Probably down.");
                Application.ShowError(TranslationManager.MessageLanlavikIntermediateApiIsDown, sender);
                return;
            }

            switch (StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    Application.Logger.Information("Unable to authorize {Response} request!", GetType().Name);
                    Application.ShowError(TranslationManager.MessageUnableToAuthorizeRequest, sender);
                    break;
                case HttpStatusCode.Forbidden:
                    Application.Logger.Information("{Response} refused due to expired license!", GetType().Name);
                    Application.ShowError(TranslationManager.MessageLicenseRevoked, sender);
                    break;
                // A 409 uses conflictMessage only when one is passed; without it, a 409 falls to
                // the default branch and shows defaultMessage.
                case HttpStatusCode.Conflict when conflictMessage.NotNull():
                    Application.Logger.Error("{Response}: the item already exists!", GetType().Name);
                    Application.ShowError(conflictMessage, sender);
                    break;
                default:
                    Application.Logger.Error("{Response} failed with {StatusCode}: {Message}", GetType().Name, StatusCode, Message);
                    Application.ShowError(defaultMessage, sender);
                    break;
            }
        }
    }
}
