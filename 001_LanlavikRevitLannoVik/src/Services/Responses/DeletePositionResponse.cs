/*
 * Response of deleting a custom position; a failure is reported to the Annotator sender.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class DeletePositionResponse : BaseResponse
    {
        public void ShowError()
        {
            ShowError(TranslationManager.MessageCustomPositionDeleteFailed, MessageSender.Annotator);
        }
    }
}
