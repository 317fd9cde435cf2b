/*
 * Extends BaseResponse with one settable string property, ContractID, and adds no logic.
 */
using Lanlavik.Revit.LannoVik.Services.Responses;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
  public class CreateCustomerLicenseResponse : BaseResponse
  {
    public string ContractID { get; set; }
  }

}
