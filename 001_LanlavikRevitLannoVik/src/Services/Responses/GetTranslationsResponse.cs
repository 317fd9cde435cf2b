/*
 * Response carrying translations keyed by name; a failed load is reported under the Startup
 * sender.
 */
using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class GetTranslationsResponse : BaseResponse
    {
        public Dictionary<string, string> Translations { get; set; } = new Dictionary<string, string>();

        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToLoadTranslations, MessageSender.Startup);
        }
    }
}
