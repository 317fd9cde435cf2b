/*
 * Response carrying the signed-in customer's data: subject and customer ids, email, names,
 * company, account type, customer token and registration flag. A failed fetch is reported under
 * the Login sender as a user-info error.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class GetCustomerDataResponse : BaseResponse
    {
        public string SubjectId { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string AccountType { get; set; }

        public string Company { get; set; }

        public string CustomerId { get; set; }

        public string CustomerToken { get; set; }

        public bool RegistrationComplete { get; set; }

        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToRetrieveUserInfo, MessageSender.Login);
        }
    }
}
