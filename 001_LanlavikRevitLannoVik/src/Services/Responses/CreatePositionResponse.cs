/*
 * Response of creating a custom position; a 409 shows the already-exists message, and other
 * failures show the create error.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class CreatePositionResponse : BaseResponse
    {
        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToCreateCustomPosition, MessageSender.Annotator, TranslationManager.MessageCustomPositionAlreadyExists);
        }
    }
}
