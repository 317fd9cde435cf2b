/*
 * Carries a client ID and a client secret as plain strings.
 */
namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class RegisterRequest
{
    public string ClientID { get; set; }

    public string ClientSecret { get; set; }
}
