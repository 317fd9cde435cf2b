/*
 * Response of creating a custom mapping; a 409 shows the already-exists message, and other
 * failures show the create error.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class CreateMappingResponse : BaseResponse
    {
        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToCreateCustomMapping, MessageSender.Annotator, TranslationManager.MessageCustomMappingAlreadyExists);
        }
    }
}
