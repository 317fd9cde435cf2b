/*
 * Carries a customer ID and a token as two string properties.
 */
namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class UpdateCustomerDataRequest
{
    public string CustomerID { get; set; }

    public string CustomerToken { get; set; }
}
