using Lanlavik.Revit.LannoVik.Services.Responses;

namespace Services.Responses
{
  public class CreateCustomerLicenseResponse : BaseResponse
  {
    public string ContractID { get; set; }
  }

}
