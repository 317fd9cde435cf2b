/*
 * Response of a category mapping request with its format and positions; a failure is reported to
 * the Annotator sender as a mapping retrieval error.
 */
using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class CategoryMappingResponse : BaseResponse
    {
        public string Format { get; set; }

        public List<CategoryMappedPosition> Positions { get; set; } = new List<CategoryMappedPosition>();

        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToRetrieveMapping, MessageSender.Annotator);
        }
    }
}
