/*
 * Response of deleting a custom mapping; a failure is reported to the Annotator sender.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class DeleteMappingResponse : BaseResponse
    {
        public void ShowError()
        {
            ShowError(TranslationManager.MessageDeleteCustomMappingFailed, MessageSender.Annotator);
        }
    }
}
