/*
 * Response carrying the user's custom mappings; a failure is reported to the Annotator sender as a
 * mapping retrieval error.
 */
using System.Collections.Generic;
using Lanlavik.Revit.LannoVik.Model;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class CustomMappingResponse : BaseResponse
    {
        public List<ElementTypeData> Mapping { get; set; } = new List<ElementTypeData>();

        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToRetrieveMapping, MessageSender.Annotator);
        }
    }
}
