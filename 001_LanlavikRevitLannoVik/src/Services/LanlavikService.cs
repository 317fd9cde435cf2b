/*
 * Keeps one stateful client for the remote catalog and licensing API, holding the signed-in user,
 * the selected catalog (service, year, revision, language) and the catalog data fetched for that
 * selection. Each public API method builds a RestSharp request from the current selection and
 * passes it to ProcessRequest, which runs it, deserializes the JSON into a BaseResponse subtype,
 * copies the HTTP status and raw body onto it, and marks the access token expired on a 401. The
 * sign-in state moves through AssignPluginUser, which builds the user from tokens, then
 * SetCustomerData, which fills in the profile, then Reauthenticate on refresh and SignOff, and
 * each of these updates the toolbar. The language preference is stored in the current user's
 * registry hive, and changing it reloads translations and toolbar labels and drops cached catalog
 * lists. Catalog calls put SelectedServiceName and SelectedVersionYear into the URL path, so those
 * must be set before any of them is called.
 */
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Services.Requests;
using Lanlavik.Revit.LannoVik.Services.Responses;
using TortaDex.Revit.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Lanlavik.Revit.LannoVik.Services
{
    /// <summary>
    /// One instance serves the whole plugin session. The catalog methods read the shared Selected*
    /// properties, so changing a selection affects every later request, and the cached lists stay
    /// tied to the selection that loaded them.
    /// </summary>
    public class LanlavikService
    {
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that both GetRuntimeLanguage and SetAndSaveLanguage open.
        /// It holds the Language and CheckForUpdates values.
        /// </summary>
        public const string RegistryPath = "Software\\Contoso\\eBKP-Plugin";

        /// <summary>
        /// RestSharp timeouts are in milliseconds, so this is two minutes. It is the client-wide
        /// default, and it only applies to requests that do not set their own Timeout, such as
        /// GetCustomerLicense called with useLongTimeout.
        /// </summary>
        public const int LongRequestTimeout = 120000;

        /// <summary>
        /// Five seconds. Nearly every request in this class sets this on itself, overriding the
        /// client default.
        /// </summary>
        public const int NormalRequestTimeout = 5000;

        /// <summary>
        /// Status given to every response object before a reply exists. It stays on the result when
        /// the request fails before any RestResponse is obtained.
        /// </summary>
        public const HttpStatusCode DefaultErrorStatusCode = HttpStatusCode.InternalServerError;

        /// <summary>
        /// Static, but assigned in the instance constructor, so every instance shares whichever
        /// logger the most recent construction created.
        /// </summary>
        public static ILogger Logger { get; private set; }

        /// <summary>
        /// Created once with the API base URL. Every request built here is run through it by
        /// ProcessRequest.
        /// </summary>
        public RestClient Client { get; }

        /// <summary>
        /// Computed once in the constructor from machine and hardware values. UseCustomerLicense,
        /// ReleaseCustomerLicense and ForceReleaseCustomerLicense send it.
        /// </summary>
        public string HardwareID { get; private set; }

        /// <summary>
        /// Null until AssignPluginUser succeeds, and null again after SignOff. Most methods here
        /// check it for null before touching tokens or license.
        /// </summary>
        public User CurrentUser { get; private set; }

        /// <summary>
        /// Set only by SetCustomerData, and only when a user is present.
        /// </summary>
        public string CustomerID { get; set; }

        public string CustomerToken { get; set; }

        /// <summary>
        /// Copy of the refresh token kept outside CurrentUser. It is updated on assignment and on
        /// every successful refresh, and Reauthenticate sends it when the user's token set has no
        /// refresh token.
        /// </summary>
        public string LastRefreshToken { get; set; }

        /// <summary>
        /// Goes into the URL path of every catalog request. It is also the name matched in
        /// GetLanguageRevisionNumber.
        /// </summary>
        public string SelectedServiceName { get; set; }

        /// <summary>
        /// Second path segment of every catalog request, and the release year matched in
        /// GetLanguageRevisionNumber.
        /// </summary>
        public string SelectedVersionYear { get; set; }

        /// <summary>
        /// Defaults to "1.0" in the constructor. It is sent as the revision parameter and compared
        /// against each revision's Number.ToString() in GetLanguageRevisionNumber.
        /// </summary>
        public string SelectedRevisionNumber { get; set; }

        public string SelectedRevisionDate { get; set; }

        public string SelectedRevisionFormat { get; set; }

        /// <summary>
        /// Language code sent with most catalog requests. It is first set from the registry or the
        /// UI culture during construction.
        /// </summary>
        public string SelectedLanguage { get; set; }

        /// <summary>
        /// Starts true and is then overwritten in GetRuntimeLanguage from the registry.
        /// SetAndSaveLanguage writes it back as the text "True" or "False".
        /// </summary>
        public bool CheckForUpdates { get; set; } = true;

        public List<string> LicensedLanguages { get; set; } = new List<string>();

        /// <summary>
        /// GetLanguages and GetCustomerData both replace this with an empty list before their
        /// request. Only GetLanguages fills it, and only on an HTTP 200.
        /// </summary>
        public List<Language> Languages { get; set; }

        /// <summary>
        /// Null until GetServices runs. After that call it holds the services sorted by name, or an
        /// empty list if the call failed. GetLanguageRevisionNumber walks this list.
        /// </summary>
        public List<ServiceInfo> Services { get; private set; }

        /// <summary>
        /// Emptied at the start of GetCustomMapping and replaced by the server's mapping on
        /// success. SetAndSaveLanguage clears it.
        /// </summary>
        public List<ElementTypeData> TypeMapping { get; private set; }

        /// <summary>
        /// Top-level positions, loaded by GetPositions when no parent code is given.
        /// GetLanlavikCategoryParameterValue searches this list, and a language change clears it.
        /// </summary>
        public List<LanlavikPositionInfo> Level1Positions { get; private set; }

        /// <summary>
        /// Filled by GetLevel4Positions, which clears this list in place before each request.
        /// </summary>
        public List<LanlavikPositionInfo> Level4Positions { get; private set; }

        /// <summary>
        /// Outer key is a service name. The constructor and SetAndSaveLanguage seed an empty inner
        /// dictionary for each of the two eBKP service names, so lookups by those names always find
        /// an entry.
        /// </summary>
        public Dictionary<string, Dictionary<int, List<LanlavikCatalogEntryInfo>>> CategoryMappedPositions { get; private set; }

        /// <summary>
        /// The logger is created first because the language lookup below can reach
        /// SetAndSaveLanguage, which logs on failure.
        /// </summary>
        public LanlavikService()
        {
            Logger = Logging.CreateContextLogger<LanlavikService>();
            Client = new RestClient(new RestClientOptions(Constants.LanlavikApiUrl) { MaxTimeout = LongRequestTimeout });
            // GetRuntimeLanguage also sets SelectedLanguage and CheckForUpdates itself. When no
            // preference is stored, it writes one to the registry.
            SelectedLanguage = GetRuntimeLanguage();
            SelectedRevisionNumber = "1.0";
            // Reads WMI and hashes the result, so construction queries the machine's hardware
            // once.
            HardwareID = GenerateHardwareID();
            CategoryMappedPositions = new Dictionary<string, Dictionary<int, List<LanlavikCatalogEntryInfo>>>()
            {
                { Constants.EbkpHServiceName, new() },
                { Constants.EbkpTServiceName, new() }
            };
        }

        public bool HasValidAccessToken()
        {
            // True only if a user exists, the user has a token set, and that set reports a valid
            // access token. After any 401, RevokeAuthenticationIfUnauthorized rewrites the expiry
            // to the current time so that later checks see the token as stale.
            return CurrentUser.NotNull() && CurrentUser.Tokens.NotNull() && CurrentUser.Tokens.IsValidAccessToken;
        }

        public bool AssignPluginUser(TokenInfo tokenInfo)
        {
            // Returns false, leaving CurrentUser unchanged, when either token is empty or when
            // parsing throws.
            bool success = false;

            try
            {
                JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();
                if (tokenInfo.IdToken.NotNullOrEmpty() && tokenInfo.AccessToken.NotNullOrEmpty())
                {
                    // The parsed token is discarded. The call only serves to throw on a malformed
                    // ID token, which sends control to the catch before any user is assigned.
                    handler.ReadToken(tokenInfo.IdToken);

                    // The profile fields are placeholders here. SetCustomerData fills them once
                    // the customer data request returns.
                    CurrentUser = new User()
                    {
                        UserID = "0",
                        UserName = string.Empty,
                        FirstName = string.Empty,
                        LastName = string.Empty,
                        Tokens = tokenInfo
                    };
                    LastRefreshToken = CurrentUser.Tokens.RefreshToken;
                    // Refreshes the toolbar so the login-dependent buttons reflect the new
                    // signed-in state.
                    Application.UpdateToolbarButtons();
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to assign plugin user");
            }

            return success;
        }

        public void SetCustomerData(GetCustomerDataResponse userDataResponse)
        {
            // userDataResponse is read without a null check, so callers must pass a response
            // object. Without a current user, the customer ID and token are left as they were and
            // only the logging user name is reset.
            if (CurrentUser.NotNull())
            {
                CurrentUser.UserID = userDataResponse.SubjectId;
                CurrentUser.UserName = userDataResponse.Email;
                CurrentUser.FirstName = userDataResponse.FirstName;
                CurrentUser.LastName = userDataResponse.LastName;
                CurrentUser.AccountType = userDataResponse.AccountType;
                CurrentUser.RegistrationComplete = userDataResponse.RegistrationComplete;
                CurrentUser.Company = userDataResponse.Company;
                CustomerID = userDataResponse.CustomerId;
                CustomerToken = userDataResponse.CustomerToken;
                // From here on, log entries carry the user's email through UserEnricher.
                UserEnricher.UserName = CurrentUser.UserName;
            }
            else
            {
                UserEnricher.UserName = "-";
            }
        }

        public bool Reauthenticate()
        {
            // Without a usable refresh token, no request is sent. The stale tokens and license are
            // dropped, the user is told authentication was revoked, and false is returned.
            if (!HasValidRefreshToken())
            {
                if (CurrentUser.NotNull())
                {
                    CurrentUser.Tokens = null;
                    CurrentUser.License = null;
                }
                Application.Logger.Warning("Authentication has been revoked");
                Application.ShowError(TranslationManager.MessageAutodeskAuthenticationRevoked, MessageSender.Login);
                Application.UpdateToolbarButtons();
                return false;
            }

            RefreshTokenResponse response = null;
            Logger.Information($"Starting /POST:{Constants.LanlavikPluginAuthRefreshTokenEndpoint}");
            // Serialized as a JSON object with a single refreshToken field. LastRefreshToken is
            // sent only when the current token set has no refresh token.
            var payload = new { refreshToken = CurrentUser?.Tokens?.RefreshToken ?? this.LastRefreshToken };
            // The explicit short timeout overrides the client's two-minute default.
            var request = new RestRequest(Constants.LanlavikPluginAuthRefreshTokenEndpoint, Method.Post) { Timeout = NormalRequestTimeout };
            request.AddJsonBody(payload);

            response = ProcessRequest<RefreshTokenResponse>(request, Constants.LanlavikPluginAuthRefreshTokenEndpoint);

            if (response.Success)
            {
                // Only a successful refresh replaces the token set. On failure, the old tokens
                // stay and only the toolbar is refreshed.
                CurrentUser.Tokens = new TokenInfo(response);
                this.LastRefreshToken = CurrentUser.Tokens.RefreshToken;
                Logger.Information("Login with refresh token was successful");
            }

            Application.UpdateToolbarButtons();
            // The caller gets the refresh outcome. The toolbar update above runs in both cases.
            return response.Success;
        }

        public void SignOff()
        {
            // Clears the user only locally. No request is sent and no license is released here.
            CurrentUser = null;
            UserEnricher.UserName = "-";
            Application.UpdateToolbarButtons();
            Logger.Information("User signed off");
        }

        public void SetAndSaveLanguage(string code)
        {
            // Registry writes come first, so if they throw, the selected language, translations
            // and caches are all left unchanged. Any exception in the block, including from the
            // toolbar updates, is logged and shown as an error instead of propagating.
            try
            {
                // CreateSubKey opens the key when it already exists and creates it otherwise.
                using var key = Registry.CurrentUser.CreateSubKey(RegistryPath);
                // These empty subkeys act as markers. GetRuntimeLanguage only reads a value when a
                // subkey of the same name exists, so without them the saved values would be
                // ignored on the next start.
                key.CreateSubKey("Language").Dispose();
                key.CreateSubKey("CheckForUpdates").Dispose();
                key.SetValue("Language", code);
                // Stored as text. GetRuntimeLanguage treats only the exact string "True" as
                // enabled.
                key.SetValue("CheckForUpdates", this.CheckForUpdates ? "True" : "False");

                this.SelectedLanguage = code;
                TranslationManager.CurrentLanguage = this.SelectedLanguage;
                // Load runs after CurrentLanguage is set, so the button labels assigned next come
                // from the new language.
                TranslationManager.Load();

                //Update the Toolbar
                Application.LoginButton.ItemText = TranslationManager.ButtonLoginTitle;
                Application.LoginButton.ToolTip = TranslationManager.ButtonLoginToolTip;
                Application.LogoutButton.ItemText = TranslationManager.ButtonLogoutTitle;
                Application.LogoutButton.ToolTip = TranslationManager.ButtonLogoutToolTip;
                Application.AnnotatorButton.ItemText = TranslationManager.ButtonEbkpAnnotatorTitle;
                Application.AnnotatorButton.ToolTip = TranslationManager.ButtonEbkpAnnotatorToolTip;
                Application.VisualizeButton.ItemText = TranslationManager.ButtonVisualizeTitle;
                Application.VisualizeButton.ToolTip = TranslationManager.ButtonVisualizeToolTip;
                Application.ExportButton.ItemText = TranslationManager.ButtonIfcExportTitle;
                Application.ExportButton.ToolTip = TranslationManager.ButtonIfcExportToolTip;
                Application.LicenseButton.ItemText = TranslationManager.ButtonLicenseTitle;
                Application.LicenseButton.ToolTip = TranslationManager.ButtonLicenseToolTip;
                Application.InfoButton.ItemText = TranslationManager.ButtonInfoTitle;
                Application.InfoButton.ToolTip = TranslationManager.ButtonInfoToolTip;
                Application.HelpButton.ItemText = TranslationManager.ButtonHelpTitle;
                Application.HelpButton.ToolTip = TranslationManager.ButtonHelpToolTip;
                Application.GuideButton.ItemText = TranslationManager.ButtonEbkpGuideTitle;
                Application.GuideButton.ToolTip = TranslationManager.ButtonEbkpGuideToolTip;
                Application.SettingsButton.ItemText = TranslationManager.ButtonSettingsTitle;
                Application.SettingsButton.ToolTip = TranslationManager.ButtonSettingsToolTip;

                // Every catalog request sends the language, so these cached results belong to the
                // old language and are cleared. The category map is re-seeded with its two empty
                // service entries.
                this.Level1Positions?.Clear();
                this.TypeMapping?.Clear();
                CategoryMappedPositions = new Dictionary<string, Dictionary<int, List<LanlavikCatalogEntryInfo>>>()
                {
                    { Constants.EbkpHServiceName, new() },
                    { Constants.EbkpTServiceName, new() }
                };
            }
            catch (Exception ex)
            {
                LanlavikService.Logger.Error(ex, "Unable to save user language preferences {code}", code);
                Application.ShowError(TranslationManager.MessageUnableToSaveLanguagePreferences, MessageSender.Settings);
            }
        }

        public string GetRuntimeLanguage()
        {
            // Returns null when the key has never been written, which the check below handles by
            // falling through to culture detection.
            using var key = Registry.CurrentUser.OpenSubKey(RegistryPath);
            string language = string.Empty;
            bool checkForUpdates = true;


            if (key.NotNull())
            {
                var keyNames = key.GetSubKeyNames();
                // A value is read only when a subkey with the same name exists, matching the
                // marker subkeys SetAndSaveLanguage creates.
                if (keyNames.NotNull() && keyNames.Length > 0)
                {
                    var subKeyNames = keyNames.ToList();
                    if (subKeyNames.Contains("Language"))
                    {
                        var revitInstallInfo = key.GetValue("Language", string.Empty).ToString();
                        language = revitInstallInfo;
                    }

                    if (subKeyNames.Contains("CheckForUpdates"))
                    {
                        var userCheckForUpdates = key.GetValue("CheckForUpdates", "True").ToString();
                        // Any text other than exactly "True", including "true", disables update
                        // checks.
                        checkForUpdates = userCheckForUpdates == "True";
                    }
                }
            }

            //If no language preference is stored, attempt to detect the proper language to use
            if (language.IsEmpty())
            {
                // The UI culture picks the language, for example "fr-CH" gives French and "it-IT"
                // gives Italian. Any culture not listed, such as "en-US", falls back to German.
                switch (System.Globalization.CultureInfo.CurrentUICulture.Name)
                {
                    case "de-CH":
                    case "de-DE":
                        language = Constants.DefaultGerman;
                        break;
                    case "fr-CH":
                    case "fr-FR":
                        language = Constants.DefaultFrench;
                        break;
                    case "it-CH":
                    case "it-IT":
                        language = Constants.DefaultItalian;
                        break;
                    default:
                        language = Constants.DefaultGerman;
                        break;
                }

                // Saves the detected choice so the next start reads it from the registry. The
                // CheckForUpdates value written is the property's current value, because the value
                // read above is only assigned to the property at the end of this method.
                SetAndSaveLanguage(language);
            }

            SelectedLanguage = language;
            TranslationManager.CurrentLanguage = SelectedLanguage;
            CheckForUpdates = checkForUpdates;
            return language;
        }

        public void RevokeAuthenticationIfUnauthorized(RestResponse response)
        {
            // Only a 401 with an existing token set changes state. The access token expiry is set
            // to the current UTC time in ISO form, which makes HasValidAccessToken report the
            // token as no longer usable.
            if (CurrentUser.NotNull() && CurrentUser.Tokens.NotNull() && response.NotNull() && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                CurrentUser.Tokens.AccessTokenExpiresIn = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            }

            // Other status codes are not logged here. ProcessRequest passes null after an
            // exception, which produces the connection message.
            if (response.NotNull() && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                Logger.Information("Unable to connect to LANLAVIK API service (authentication required)");
            }
            else if (response.IsNull())
            {
                Logger.Information("Unable to connect to LANLAVIK API service");
            }
        }

        private bool HasValidRefreshToken()
        {
            // Same checks as HasValidAccessToken, applied to the refresh token.
            return CurrentUser.NotNull() && CurrentUser.Tokens.NotNull() && CurrentUser.Tokens.IsValidARefreshToken;
        }

        private void RevokeLicenseIfForbidden(RestResponse response)
        {
            // Only a 403 for a user who holds a license drops that license from the user, and only
            // locally. response must be non-null because its status is read first.
            if (response.StatusCode == HttpStatusCode.Forbidden && this.CurrentUser != null && this.CurrentUser.License != null)
            {
                Logger.Information("The license for {license} is no longer valid", this.CurrentUser.License.AccessCode);
                //The license has already been used or it has expired.
                this.CurrentUser.License = null;
            }
        }

        public string GetLanlavikCategoryParameterValue(string ebkpCode)
        {
            // Matches only the first character of the code, for example "C02.01" is looked up as
            // "C". ebkpCode needs at least one character, and Level1Positions must already be
            // loaded by GetPositions called without a parent code.
            var foundPosition = Application.LanlavikService.Level1Positions.FirstOrDefault(p => p.EbkpCode == ebkpCode[0].ToString());
            if (foundPosition.NotNull())
            {
                return foundPosition.FullName;
            }

            return string.Empty;
        }

        public string GetLanguageName(string code)
        {
            // Maps the four known language codes to their translated display names. Any other code
            // gets the English name.
            if (code == Constants.DefaultEnglish)
            {
                return TranslationManager.LanguageEN;
            }
            else if (code == Constants.DefaultGerman)
            {
                return TranslationManager.LanguageDE;
            }
            else if (code == Constants.DefaultFrench)
            {
                return TranslationManager.LanguageFR;
            }
            else if (code == Constants.DefaultItalian)
            {
                return TranslationManager.LanguageIT;
            }
            return TranslationManager.LanguageEN;
        }

        public string GetLanguageRevisionNumber()
        {
            // Walks Services for the selected service, then its release for the selected year,
            // then the first revision whose Number text equals SelectedRevisionNumber. Services
            // must already be loaded by GetServices.
            var revision = this.Services.Where(p => p.Name == SelectedServiceName)
                .SelectMany(p => p.Releases).Where(p => p.VersionYear == SelectedVersionYear)
                .SelectMany(p => p.Revisions).FirstOrDefault(p => p.Number.ToString() == SelectedRevisionNumber);

            if (revision.NotNull())
            {
                // German returns the base number. English, French and Italian return their own
                // number only when it is set; otherwise the break leads to the "not found"
                // exception below.
                switch (SelectedLanguage)
                {
                    case Constants.DefaultEnglish:
                        if (revision.NumberEN.HasValue)
                        {
                            return revision.NumberEN.Value.ToString();
                        }
                        break;
                    case Constants.DefaultGerman:
                        return revision.Number.ToString();
                    case Constants.DefaultFrench:
                        if (revision.NumberFR.HasValue)
                        {
                            return revision.NumberFR.Value.ToString();
                        }
                        break;
                    case Constants.DefaultItalian:
                        if (revision.NumberIT.HasValue)
                        {
                            return revision.NumberIT.Value.ToString();
                        }
                        break;
                    default:
                        // A language outside the four known codes throws here, even when the
                        // revision exists.
                        throw new Exception("Revision number does not exist for this language");
                }
            }

            throw new Exception("Revision number not found");
        }

        /// <summary>
        /// Checks, and returns to the caller, whether the customer holds a valid license.
        /// contractId is sent as null when not given.
        /// </summary>
        public CustomerLicenseResponse GetCustomerLicense(string contractId = null, bool useLongTimeout = false)
        {
            //The GetCustomerLicense endpoint checks if a customer has a valid SaaS license  
            CustomerLicenseResponse customerLicenseResponse = null;
            Logger.Information($"Starting /POST:{Constants.LanlavikGetCustomerLicenseEndpoint}");
            var payload = new { apiKey = Constants.ApiKey, contractID = contractId };
            var request = new RestRequest(Constants.LanlavikGetCustomerLicenseEndpoint, Method.Post);
            // With useLongTimeout, no timeout is set on the request, so the client's two-minute
            // default applies.
            if (!useLongTimeout)
            {
                request.Timeout = NormalRequestTimeout;
            }
            request.AddAuthorizationHeaders();
            request.AddJsonBody(payload);

            customerLicenseResponse = ProcessRequest<CustomerLicenseResponse>(request, Constants.LanlavikGetCustomerLicenseEndpoint);
            // The response is returned whatever its status. The branches below only log, and
            // callers must read HasValidLicense and StatusCode themselves.
            if (customerLicenseResponse.StatusCode == HttpStatusCode.OK)
            {
                if (customerLicenseResponse.HasValidLicense)
                {
                    Logger.Information("Customer has access for validated contract");
                }
                else
                {
                    Logger.Information("Customer has no access or contract requires validation");
                }
            }
            else
            {
                Logger.Error("Error while checking license for validity");
            }
            return customerLicenseResponse;
        }

        public UseCustomerLicenseResponse UseCustomerLicense(string language = null, string contractId = null)
        {
            UseCustomerLicenseResponse license = null;
            // A null language means the current selection. On success, the requested language
            // becomes the selected one.
            if (language == null)
            {
                language = this.SelectedLanguage;
            }
            Logger.Information($"Starting /POST:{Constants.LanlavikUseCustomerLicenseEndpoint}");
            // Sends the hardware ID so the request identifies this machine. The returned license
            // is not stored on CurrentUser here.
            var payload = new { apiKey = Constants.ApiKey, language = language, hardwareId = this.HardwareID, contractID = contractId };
            var request = new RestRequest(Constants.LanlavikUseCustomerLicenseEndpoint, Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders();
            request.AddJsonBody(payload);

            // This label only appears in the error log when the request throws.
            license = ProcessRequest<UseCustomerLicenseResponse>(request, $"{Constants.LanlavikUseCustomerLicenseEndpoint} {Constants.ApiKey} {this.HardwareID} {this.SelectedLanguage}");
            if (license.StatusCode == HttpStatusCode.OK)
            {
                this.SelectedLanguage = language;
                Logger.Information("Created license {license}", license.AccessCode);
            }
            else
            {
                Logger.Error("Error while attempting to create a license");
            }
            return license;
        }

        public ReleaseCustomerLicenseResponse ReleaseCustomerLicense(bool shutdown = false)
        {
            // Only the shutdown path returns null, when there is no user or no license. Outside
            // shutdown, CurrentUser must be non-null because its License is read below.
            if (shutdown)
            {
                //1. If the method is called during application shutdown:
                if (this.CurrentUser.IsNull() || this.CurrentUser.License.IsNull())
                {
                    return null;
                    //a. If the calling process doesn't have credentials or a SaaS license, validation must skip
                    //b. The Method must not update the username or log messages to ApplicationLog.txt
                }
            }

            Logger.Information($"Starting /POST: {Constants.LanlavikReleaseCustomerLicenseEndpoint}");
            // The access code is null when the user holds no license; the ?. guards only the
            // License, not CurrentUser.
            var payload = new { apiKey = Constants.ApiKey, accessCode = this.CurrentUser.License?.AccessCode, hardwareId = this.HardwareID };
            var request = new RestRequest(Constants.LanlavikReleaseCustomerLicenseEndpoint, Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders();
            request.AddJsonBody(payload);

            var response = ProcessRequest<ReleaseCustomerLicenseResponse>(request, Constants.LanlavikReleaseCustomerLicenseEndpoint);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // A 200 clears the local license only when one was held. The same response is
                // returned on every path.
                if (CurrentUser.License.NotNull())
                {
                    Logger.Information("Released license {license}", CurrentUser.License.Language);
                    CurrentUser.License = null;
                    return response;
                }
            }
            else
            {
                Logger.Error("Error while attempting to release license");
            }

            return response;
        }

        public ReleaseCustomerLicenseResponse ForceReleaseCustomerLicense()
        {
            Logger.Information($"Starting /POST: {Constants.LanlavikReleaseCustomerLicenseEndpoint}");
            var payload = new { apiKey = Constants.ApiKey, hardwareId = this.HardwareID };
            var request = new RestRequest(Constants.LanlavikReleaseCustomerLicenseEndpoint, Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders();
            request.AddJsonBody(payload);

            var response = ProcessRequest<ReleaseCustomerLicenseResponse>(request, Constants.LanlavikReleaseCustomerLicenseEndpoint);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                Logger.Information("Licenses for customer were released");
            }
            else
            {
                Logger.Error("Error while attempting to release license for customer");
            }
            return response;
        }

        public ServiceListResponse GetServices()
        {
            ServiceListResponse response = null;
            // Reset before the request, so a failed call leaves Services empty rather than holding
            // the previous list.
            this.Services = new List<ServiceInfo>();
            Logger.Information($"Starting /GET:{Constants.LanlavikGetServicesEndpoint}");
            var request = new RestRequest(Constants.LanlavikGetServicesEndpoint, Method.Get) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            // For a GET, RestSharp sends a GetOrPost parameter in the query string.
            request.AddParameter("language", this.SelectedLanguage, ParameterType.GetOrPost);

            response = ProcessRequest<ServiceListResponse>(request, Constants.LanlavikGetServicesEndpoint + this.SelectedLanguage);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Sorted by name so lists built from Services show a stable order.
                Services = response.Services.OrderBy(p => p.Name).ToList();
                Logger.Information("Services retrieved successfully");
            }
            else
            {
                Logger.Error("Error while attempting to retrieve EBKP services");
            }
            return response;
        }

        public CustomMappingResponse GetCustomMapping()
        {
            CustomMappingResponse response = null;
            // Emptied first, so a failed request leaves no mapping from an earlier selection.
            TypeMapping = new List<ElementTypeData>();

            Logger.Information($"Starting /GET:/toolset/api/v1/servicecatalogs/services/serviceId/years/revitYear/catalogcodecustom");
            // Service and year go in the path, while revision and language go in the query string.
            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/catalogcodecustom", Method.Get) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddParameter("revision", this.SelectedRevisionNumber, ParameterType.QueryString);
            request.AddParameter("language", this.SelectedLanguage, ParameterType.QueryString);

            response = ProcessRequest<CustomMappingResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/revisions/{this.SelectedRevisionNumber}/languages/{this.SelectedLanguage}");

            if (response.Success)
            {
                this.TypeMapping = response.Mapping;
                Logger.Information("Found mapping for {SelectedServiceName}");
            }

            return response;
        }

        public CategoryMappingResponse GetCategoryMapping(int revitCategoryId)
        {
            // Nothing is cached. The caller receives the mapping for one Revit category under the
            // current selection, with the category ID sent as text.
            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/categories/mapping", Method.Get) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddParameter("revitCategoryId", $"{revitCategoryId}", ParameterType.QueryString);
            request.AddParameter("revision", this.SelectedRevisionNumber, ParameterType.QueryString);
            request.AddParameter("language", this.SelectedLanguage, ParameterType.QueryString);

            return ProcessRequest<CategoryMappingResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/revisions/{this.SelectedRevisionNumber}/languages/{this.SelectedLanguage}/categories/{revitCategoryId}");
        }

        public CreateMappingResponse CreateMapping(ElementTypeInfo type, string ebkpCode, bool isCustom, bool isGlobal)
        {
            Logger.Information("Attempting to create position mapping for {category} and {ebkpCode}", type.Category.Name, ebkpCode);
            // Uses the Revit UI language rather than SelectedLanguage. The category ID comes from
            // the category's ElementId, so type.Category must be non-null.
            var payload = new CreateMappingRequest()
            {
                Revision = this.SelectedRevisionNumber,
                EbkpCode = ebkpCode,
                IsCustomPosition = isCustom,
                IsGlobalMapping = isGlobal,
                Language = Application.RevitUILanguageCode,
                RevitCategoryID = type.Category.Id.IntegerValue,
                TypeName = type.TypeName
            };
            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/mapping", Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddJsonBody(payload);

            var response = ProcessRequest<CreateMappingResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/mapping");
            if (response.Success)
            {
                Logger.Information("Mapping between {category} and {ebkpCode} was successfully created", type.Category.Name, ebkpCode);
            }
            else
            {
                Logger.Information("Unable to create mapping between {category} and {ebkpCode}", type.Category.Name, ebkpCode);
            }

            return response;
        }

        public DeleteMappingResponse DeleteMapping(ElementTypeInfo type, string ebkpCode)
        {
            Application.Logger.Information("Attempting to delete position mapping for {category} and {ebkpCode}", type.Category.Name, ebkpCode);

            // Built from the same type, code, language and revision fields as CreateMapping,
            // without the custom and global flags.
            var payload = new DeleteMappingRequest()
            {
                EbkpCode = ebkpCode,
                Language = Application.RevitUILanguageCode,
                RevitCategoryID = type.Category.Id.IntegerValue,
                TypeName = type.TypeName,
                Revision = this.SelectedRevisionNumber
            };
            // Posts to the same mapping path as CreateMapping. Only the request body type differs.
            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/mapping", Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddJsonBody(payload);

            var response = ProcessRequest<DeleteMappingResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/mapping");

            if (response.Success)
            {
                Logger.Information("Mapping between {category} and {ebkpCode} was successfully deleted", type.Category.Name, ebkpCode);
            }
            else
            {
                Logger.Information("Unable to delete mapping between {category} and {ebkpCode}", type.Category.Name, ebkpCode);
            }

            return response;
        }

        public PositionListResponse GetPositions(string parentCode = null)
        {
            PositionListResponse response = null;

            // Created on first use so readers of Level1Positions never see null after the first
            // call, even if it fails.
            if (Level1Positions.IsNull())
            {
                Level1Positions = new List<LanlavikPositionInfo>();
            }

            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}", Method.Get) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddParameter("revision", this.SelectedRevisionNumber, ParameterType.GetOrPost);
            // parentCode selects which level's children are returned. A null or empty value asks
            // for the top level.
            request.AddParameter("ebkpCode", parentCode, ParameterType.GetOrPost);
            request.AddParameter("language", this.SelectedLanguage, ParameterType.GetOrPost);

            response = ProcessRequest<PositionListResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/revisions/{this.SelectedRevisionNumber}/languages/{this.SelectedLanguage}/positions/{parentCode}");

            if (response.Success)
            {
                // Only the top level is cached. Child lists are just returned to the caller.
                if (parentCode.IsEmpty())
                {
                    this.Level1Positions = response.Positions;
                }
            }

            return response;
        }

        public PositionListResponse GetLevel4Positions()
        {
            PositionListResponse response = null;
            if (this.Level4Positions.IsNull())
            {
                this.Level4Positions = new List<LanlavikPositionInfo>();
            }
            // Cleared in place, so anyone holding a reference to the old list also sees it empty.
            // If the request fails, it stays empty.
            this.Level4Positions.Clear();

            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/positions", Method.Get) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddParameter("revision", this.SelectedRevisionNumber, ParameterType.GetOrPost);
            request.AddParameter("language", this.SelectedLanguage, ParameterType.GetOrPost);

            response = ProcessRequest<PositionListResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/revisions/{this.SelectedRevisionNumber}/languages/{this.SelectedLanguage}");

            if (response.Success)
            {
                this.Level4Positions = response.Positions;
            }

            return response;
        }

        public CreatePositionResponse CreateCustomPosition(ElementTypeInfo currentType, string ebkpCode, string ebkpDescription)
        {
            Logger.Information("Creating custom position {ebkp}", ebkpCode);
            // The parent code is derived from the new code by GetParentEbkpCode, and is null
            // unless the code has exactly four parts.
            var payload = new CreatePositionRequest()
            {
                EbkpCode = ebkpCode,
                ParentEbkpCode = GetParentEbkpCode(ebkpCode),
                Description = ebkpDescription,
                Language = this.SelectedLanguage
            };
            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/position", Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddParameter("revision", this.SelectedRevisionNumber, ParameterType.QueryString);
            request.AddJsonBody(payload);

            var response = ProcessRequest<CreatePositionResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/revisions/{this.SelectedRevisionNumber}/positions/{ebkpCode}");

            if (response.Success)
            {
                Logger.Information("Created custom position {ebkp}", ebkpCode);
            }
            else
            {
                Logger.Information("Unable to create custom position {ebkp}", ebkpCode);
            }
            return response;
        }

        public UpdatePositionResponse UpdateCustomPosition(ElementTypeInfo currentType, string oldEbkpCode, string newEbkpCode, string ebkpDescription)
        {
            Logger.Information("Updating custom position {ebkp}", oldEbkpCode);
            // Both the old and the new code are sent, so a single call can rename the position and
            // change its description.
            var payload = new UpdatePositionRequest()
            {
                OldEbkpCode = oldEbkpCode,
                NewEbkpCode = newEbkpCode,
                Description = ebkpDescription,
                Language = this.SelectedLanguage
            };
            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/update", Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddParameter("revision", this.SelectedRevisionNumber, ParameterType.QueryString);
            request.AddJsonBody(payload);

            var response = ProcessRequest<UpdatePositionResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/revisions/{this.SelectedRevisionNumber}/positions/{oldEbkpCode}/update/{newEbkpCode}");

            if (response.Success)
            {
                Logger.Information("Position updated old:{old} new:{new}", oldEbkpCode, newEbkpCode);
            }
            else
            {
                Logger.Information("Unable to update position {ebkp}", oldEbkpCode);
            }

            return response;
        }

        public DeletePositionResponse DeleteCustomPosition(ElementTypeInfo currentType, string ebkpCode)
        {
            Logger.Information("Deleting custom position {ebkp}", ebkpCode);
            // Only the code is sent. The revision goes in the query string like the other position
            // requests.
            var payload = new DeletePositionRequest()
            {
                EbkpCode = ebkpCode
            };
            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/delete", Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            request.AddParameter("revision", this.SelectedRevisionNumber, ParameterType.QueryString);
            request.AddJsonBody(payload);

            var response = ProcessRequest<DeletePositionResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/revisions/{this.SelectedRevisionNumber}/positions/{ebkpCode}");

            if (response.Success)
            {
                Logger.Information("Deleted custom position {ebkp}", ebkpCode);
            }
            else
            {
                Logger.Information("Unable to delete position {ebkp}", ebkpCode);
            }

            return response;
        }

        public SearchPositionResponse SearchPositions(string searchPhrase)
        {
            SearchPositionResponse response = null;
            Logger.Information("Searching for positions containing {search}", searchPhrase);
            var payload = new SearchPositionRequest()
            {
                SearchPhrase = searchPhrase,
                Language = this.SelectedLanguage
            };
            var request = new RestRequest($"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/search", Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders(true);
            // The revision comes from GetLanguageRevisionNumber, not SelectedRevisionNumber. That
            // lookup runs before ProcessRequest, so a missing revision or unknown language throws
            // out of this method without sending a request.
            request.AddParameter("revision", GetLanguageRevisionNumber(), ParameterType.QueryString);
            request.AddParameter("language", this.SelectedLanguage, ParameterType.QueryString);
            request.AddJsonBody(payload);

            response = ProcessRequest<SearchPositionResponse>(request, $"/toolset/api/v1/servicecatalogs/services/{SelectedServiceName}/years/{SelectedVersionYear}/revisions/{this.SelectedRevisionNumber}/languages/{this.SelectedLanguage}/searchphrase/{searchPhrase}?");

            if (response.Success)
            {
                // On success, Positions is read without a null check.
                Logger.Information("Found {count} positions with matching search phrase", response.Positions.Count);
            }
            else
            {
                Logger.Information("No positions found");
            }

            return response;
        }

        public GetLanguagesResponse GetLanguages()
        {
            GetLanguagesResponse response = null;
            Logger.Information($"Starting /GET: {Constants.LanlavikGetPluginLanguagesEndpoint}");
            // Emptied first, so a failed call leaves an empty list. Only an HTTP 200 replaces it.
            this.Languages = new List<Language>();
            var request = new RestRequest(Constants.LanlavikGetPluginLanguagesEndpoint, Method.Get) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders();

            response = ProcessRequest<GetLanguagesResponse>(request, Constants.LanlavikGetPluginLanguagesEndpoint);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                this.Languages = response.Languages;
            }

            return response;
        }

        public GetTranslationsResponse GetTranslations(string language)
        {
            Logger.Information("Starting /POST: /toolset/api/v1/localization/translations");
            // Sent without authorization headers. The language and the fixed "revit" set name form
            // the last two path segments.
            var request = new RestRequest($"{Constants.LanlavikGetTranslationsEndpoint}/{language}/revit", Method.Get) { Timeout = NormalRequestTimeout };
            return ProcessRequest<GetTranslationsResponse>(request, $"{Constants.LanlavikGetTranslationsEndpoint}/{language}/revit");
        }

        public CreateTranslationsResponse CreateTranslation(string translationKey, string fallbackText, Dictionary<string, string> languageValues)
        {
            Logger.Information($"Starting /POST: Sending translation key for {translationKey}");
            // The set name "revit" matches the set segment that GetTranslations reads from.
            var payload = new CreateTranslationsRequest()
            {
                TranslationKey = translationKey,
                FallbackText = fallbackText,
                LanguageValues = languageValues,
                SetName = "revit"
            };
            var request = new RestRequest(Constants.LanlavikCreateTranslationsEndpoint, Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders();
            request.AddJsonBody(payload);

            CreateTranslationsResponse response = ProcessRequest<CreateTranslationsResponse>(request, $"{Constants.LanlavikCreateTranslationsEndpoint} {translationKey}?");

            if (response.Success)
            {
                Logger.Information($"Successfully sent {translationKey} for translation moderation");
            }
            return response;
        }

        public ArticleListResponse GetArticleList(string categoryCode)
        {
            ArticleListResponse response = null;
            Logger.Information($"Starting /GET: /knowledgebase/categories/{categoryCode}/numbers");
            // categoryCode is appended directly to the endpoint constant with no separator added,
            // followed by "/articles".
            var request = new RestRequest($"{Constants.LanlavikGetArticleListEndpoint}{categoryCode}/articles", Method.Get) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders();
            request.AddParameter("language", this.SelectedLanguage, ParameterType.QueryString);

            response = ProcessRequest<ArticleListResponse>(request, $"{Constants.LanlavikGetArticleListEndpoint}{categoryCode}/articles?language={this.SelectedLanguage}");

            if (response.Success)
            {
                Logger.Information("Successfully sent {count} articles are available", response.Articles.Count);
            }
            return response;
        }

        public PluginVersionListResponse GetPluginVersions()
        {
            Logger.Information($"Starting /GET: {Constants.LanlavikGetPluginVersionsEndpoint}");
            // Sent without authorization headers. The query carries the language, the API key as
            // product name, a fixed product version and the running Revit version number.
            var request = new RestRequest(Constants.LanlavikGetPluginVersionsEndpoint, Method.Get) { Timeout = NormalRequestTimeout };
            request.AddParameter("language", this.SelectedLanguage, ParameterType.QueryString);
            request.AddParameter("productName", Constants.ApiKey, ParameterType.QueryString);
            request.AddParameter("productVersion", "1.2.0", ParameterType.QueryString);
            request.AddParameter("revitVersion", Application.UIApplication.ControlledApplication.VersionNumber, ParameterType.QueryString);

            var response = ProcessRequest<PluginVersionListResponse>(request, $"{Constants.LanlavikGetPluginVersionsEndpoint}?language={this.SelectedLanguage}&productName={Constants.ApiKey}&productVersion={Application.UIApplication.ControlledApplication.VersionNumber}");
            if (response.Success)
            {
                Logger.Information("Successfully retrieved version and update information");
            }
            return response;
        }

        public GetCustomerDataResponse GetCustomerData()
        {
            Logger.Information($"Starting /POST: {Constants.LanlavikGetCustomerDataEndpoint}");
            // Also resets Languages to an empty list, although this method never fills it.
            this.Languages = new List<Language>();
            // Posts with no body, so the server identifies the customer from the authorization
            // headers alone.
            var request = new RestRequest(Constants.LanlavikGetCustomerDataEndpoint, Method.Post) { Timeout = NormalRequestTimeout };
            request.AddAuthorizationHeaders();

            var response = ProcessRequest<GetCustomerDataResponse>(request, Constants.LanlavikGetCustomerDataEndpoint);

            if (response.Success)
            {
                Logger.Information("Retrieved customer data");
            }

            return response;
        }

        private T ProcessRequest<T>(RestRequest request, string endpointName) where T : BaseResponse, new()
        {
            RestResponse response = null;
            // Starts as a 500 so that a failure before any reply still returns a response object
            // with an error status.
            T parsedResponse = new T { StatusCode = DefaultErrorStatusCode };
            try
            {
                response = Client.Execute(request);
                if (response.NotNull())
                {
                    parsedResponse.StatusCode = response.StatusCode;
                    parsedResponse.ResponseContent = response.Content;

                    // Deserialization replaces the object, dropping the status and content set
                    // just above. That is why both are copied again after this point.
                    parsedResponse = JsonConvert.DeserializeObject<T>(response.Content);
                }

                // Covers a body that deserializes to null, for example the literal JSON null. A
                // fresh object is made so the status can still be attached.
                if (parsedResponse.IsNull())
                {
                    parsedResponse = new T { StatusCode = DefaultErrorStatusCode };
                }

                // If Execute returned null, reading response here throws, which sends control to
                // the catch with the status still 500.
                parsedResponse.StatusCode = response.StatusCode;
                parsedResponse.ResponseContent = response.Content;

                // A 401 response expires the access token here. For example, a 401 with a JSON
                // error body is parsed, copied and then marks the token stale.
                RevokeAuthenticationIfUnauthorized(response);
            }
            catch (Exception ex)
            {
                // Copies the real status when a response exists. When response is null, the
                // exception is swallowed and the status stays 500.
                try
                {
                    parsedResponse.StatusCode = response.StatusCode;
                    parsedResponse.ResponseContent = response.Content;

                }
                catch { }
                Logger.Error(ex, "Error with request to {endpoint}", endpointName);
                // Message combines the exception text, the final status and the stack trace,
                // separated by vertical bars.
                parsedResponse.Message = $"{ex.Message} | {parsedResponse.StatusCode} | {ex.StackTrace}";
                parsedResponse.Exception = ex;
                // Passing null only logs the connection message. A request that throws never
                // expires the token, even if the reply was a 401.
                RevokeAuthenticationIfUnauthorized(null);
            }
            return parsedResponse;
        }

        private string GetParentEbkpCode(string ebkpCode)
        {
            // Splits on spaces and dots alike. For example, "A.B.C.D" and "A B.C.D" both give four
            // parts and the parent "A.B.C", while any other part count returns null.
            var parts = ebkpCode.Split(new char[] { ' ', '.' });
            if (parts.Length == 4)
            {
                return $"{parts[0]}.{parts[1]}.{parts[2]}";
            }

            return null;
        }

        private string GenerateHardwareID()
        {
            byte[] hashValue;
            SHA256Managed sha256 = new SHA256Managed();
            // Joins every hardware value with no separator, then hashes the UTF-8 bytes with
            // SHA-256.
            string hardwareIDs = string.Join(string.Empty, EnumerateHardwareValues());
            hashValue = sha256.ComputeHash(Encoding.UTF8.GetBytes(string.Join(string.Empty, hardwareIDs)));
            // Each hash byte becomes two lowercase hex digits, giving a 64-character string.
            var revisionId = string.Join(string.Empty, hashValue.Select(x => x.ToString("x2")));

            // The result is the Base64 of the UTF-8 text machine name, hyphen, hash. The same
            // machine with unchanged hardware values always yields the same ID.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(Environment.MachineName + "-" + revisionId));
        }

        internal static IEnumerable<string> EnumerateHardwareValues()
        {
            // Three WMI classes, each with the properties to read from it, in the order they are
            // hashed.
            var uuids = new Dictionary<string, string[]>
            {
                { "Win32_BaseBoard", new[] { "SerialNumber", "Tag", "PartNumber", "Model" } },
                { "Win32_Bios", new[] { "SerialNumber", "SMBIOSBIOSVersion", "Version", "Tag" } },
                { "Win32_OperatingSystem", new[] { "SerialNumber", "Tag", "Version", "BootDevice" } }
            };

            // This is a lazy iterator, so the WMI queries run only when the caller enumerates it,
            // as string.Join does in GenerateHardwareID.
            foreach (var uuid in uuids)
            {
                // Only the first instance of each class is used.
                var bmSearcher = new ManagementClass(uuid.Key).GetInstances().Cast<ManagementBaseObject>()
                  .First();

                foreach (var s in uuid.Value)
                {
                    var id = bmSearcher[s];
                    // Null properties are skipped, so the number of values yielded, and therefore
                    // the hashed text, depends on what the machine reports.
                    if (id != null)
                        yield return id.ToString();
                }
            }
        }
    }
}
