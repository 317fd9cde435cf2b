namespace Lanlavik.Revit.LannoVik.Model;

public class User
{
    public string UserID { get; set; }
    public string UserName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Company { get; set; }
    public string AccountType { get; set; }
    public bool RegistrationComplete { get; set; }
    public TokenInfo Tokens { get; set; }

    // The licence slot the user holds; null without a licence.
    public LicenseInfo License { get; set; }
}
