/*
 * Response carrying the available languages; a failed load is reported under the Settings sender.
 */
using System.Collections.Generic;
using Lanlavik.Revit.LannoVik.Model;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class GetLanguagesResponse : BaseResponse
    {
        public List<Language> Languages { get; set; } = new List<Language>();

        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToLoadLanguages, MessageSender.Settings);
        }
    }
}
