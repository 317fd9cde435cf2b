/*
 * Carries the list of services from the server, lets callers pick one by name, and turns a failed
 * request into a log entry and a translated message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lanlavik.Revit.LannoVik.Model;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class ServiceListResponse : BaseResponse
    {
        /// <summary>
        /// Starts as an empty list, so GetByName on a newly created response returns null rather
        /// than throwing.
        /// </summary>
        public List<ServiceInfo> Services { get; set; } = new List<ServiceInfo>();

        public ServiceInfo GetByName(string name)
        {
            // The name match is exact and case-sensitive; with duplicates the first in list order
            // is returned, and no match gives null.
            return Services.Where(p => p.Name == name).FirstOrDefault();
        }
        
        public void ShowError()
        {
            if (!Success)
            {
                if (IsRemoteHostUnreachable)
                {
                    Application.Logger.Error("Unable to reach remote host. Probably down.");
                    Application.ShowError(TranslationManager.MessageLanlavikIntermediateApiIsDown, MessageSender.Annotator);
                }
                else
                {
                    switch (StatusCode)
                    {
                        // Authorization and license failures are logged at Information level,
                        // while any other status is logged as an Error.
                        case HttpStatusCode.Unauthorized:
                            Application.Logger.Information("Unable to authorize service list request!");
                            Application.ShowError(TranslationManager.MessageUnableToAuthorizeRequest, MessageSender.Annotator);
                            break;
                        case HttpStatusCode.Forbidden:
                            Application.Logger.Information("Unable to fetch services due to expired license!");
                            Application.ShowError(TranslationManager.MessageLicenseRevoked, MessageSender.Annotator);
                            break;
                        default:
                            Application.Logger.Error("Unable to retrieve services!");
                            Application.ShowError(TranslationManager.MessageUnableToRetrieveServices, MessageSender.Annotator);
                            break;
                    }
                }
            }
        }
    }
}
