/*
 * Declares a type derived from BaseResponse that adds no members of its own.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
  public class UpdateCustomerDataResponse : BaseResponse
  {

  }
}
