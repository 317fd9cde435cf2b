/*
 * Extends BaseResponse with two settable strings, ClientID and ClientSecret, and adds no logic.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
  public class RegisterResponse : BaseResponse
  {
    public string ClientID { get; set; }

    public string ClientSecret { get; set; }
  }
}
