/*
 * Response of creating translations, with only the status and error data of its base.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class CreateTranslationsResponse : BaseResponse
    {
    }
}
