using RestSharp;

namespace Lanlavik.Revit.LannoVik.Services
{
    public static class RestRequestExtensions
    {
        // The signed-in user's bearer token; catalogue calls also send the licence's access code, which the backend
        // refuses (403) once the licence is revoked.
        public static RestRequest AddAuthorizationHeaders(this RestRequest request, bool withLicense = false)
        {
            var user = Application.LanlavikService?.CurrentUser;
            if (user?.Tokens?.AccessToken.NotNullOrEmpty() == true)
            {
                request.AddHeader("Authorization", $"Bearer {user.Tokens.AccessToken}");
            }

            if (withLicense && user?.License?.AccessCode.NotNullOrEmpty() == true)
            {
                request.AddHeader("X-Access-Code", user.License.AccessCode);
            }

            return request;
        }
    }
}
