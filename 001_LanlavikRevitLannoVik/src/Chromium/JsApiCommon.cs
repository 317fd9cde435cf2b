/*
 * Drives a Chromium page inside Revit. LoadPageData hooks the browser's load events and then loads
 * either the requested page or the landing page. When loading finishes, both hooks are removed.
 * Only a landing-page load (no Target) then pushes version, environment and translations into the
 * page through window-level script functions. A timed-out or refused connection while loading the
 * login or logout page closes the login window and shows an offline message. The other public
 * methods serve page actions: TokenReceived signs the user in and opens checkout, Logout releases
 * the license and signs off, and the footer links open the system browser.
 */
using System;
using System.Diagnostics;
using Serilog;
using CefSharp;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.Services;
using Lanlavik.Revit.LannoVik.Services.Responses;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiCommon : JsApiBase
    {
        #region Properties

        /// <summary>
        /// The page requested in the latest LoadPageData call; null means the landing page was
        /// loaded and Initialize should run once loading ends.
        /// </summary>
        public ChromiumPageTarget? Target { get; private set; }

        #endregion
        
        #region Constructors

        public JsApiCommon(ChromiumDockablePane dockablePane, String namespaceName) : base(dockablePane, namespaceName) { }
        
        public JsApiCommon(ChromiumWindow window, String namespaceName) : base(window, namespaceName) { }

        #endregion

        #region Methods

        public void LoadPageData(ChromiumPageTarget? target = null)
        {
            Target = target;

            // Hooks are attached before LoadPage so that events from this very load are seen; the
            // handlers then detach them, so they act on a single load.
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;
            
            if (target.HasValue)
            {
                LoadPage(target.Value);
                
            }
            else
            {
                LoadPage(ChromiumPageTarget.LandingPage);
            }
        }
        
        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            // Detached at once so only the first error of this load is handled; during startup
            // that error is then dropped without any message.
            Browser.LoadError -= OnBrowserLoadError;

            if (Application.StartupInProgress)
            {
                return;
            }
            
            if (e.ErrorCode == CefErrorCode.ConnectionTimedOut || e.ErrorCode == CefErrorCode.ConnectionRefused)
            {
                // A null Target or any page other than login and logout falls through with no
                // action.
                switch (Target)
                {
                    case ChromiumPageTarget.LoginPage:
                        Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
                        Application.Logger.Information("Cef browser failed to load external frontend: {Error}", e.ErrorCode);
                        Application.Logger.Information("Offline mode activated.");
                        Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Login);
                        break;
                    
                    case ChromiumPageTarget.LogoutPage:
                        Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
                        Application.Logger.Information("Cef browser failed to load external frontend: {Error}", e.ErrorCode);
                        Application.Logger.Information("Offline mode activated.");
                        Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Login);
                        break;
                }
            }
        }
        
        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                return;
            }
            
            // Both hooks are removed once the first load completes, so later navigations neither
            // re-run Initialize nor raise offline errors.
            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;

            // An explicit target skips Initialize, so only the landing page receives version,
            // environment and translations here.
            if (Target.HasValue)
            {
                return;
            }

            Initialize();
        }

        public void Initialize()
        {
            SetVersion(Application.GetVersion());
            SetEnvironment(Constants.Environment);
            SetTranslations();
        }

        public void SetEnvironment(EnvironmentType environment)
        {
            // Fire-and-forget script call: the page gets the enum's name rather than its number,
            // and nothing is awaited.
            Browser.ExecuteScriptAsync("window.setEnvironment", environment.ToString());
        }

        public void SetVersion(String version)
        {
            Browser.ExecuteScriptAsync("window.setVersion", version);
        }

        public void SetTranslations()
        {
            // All three values travel as one JSON string in a single call; baseUrl is the
            // production API URL with every "API" substring removed.
            var serializedData = JsonConvert.SerializeObject(new
                {
                    translations = TranslationManager.Translations, 
                    language = Application.LanlavikService.SelectedLanguage ,
                    baseUrl = Constants.LanlavikApiProductionUrl.Replace("API", "")
                },
                SerializerSettings);
            Browser.ExecuteScriptAsync("window.setChromiumTranslations", serializedData);
        }

        public void TokenReceived(String jsonData)
        {
            Application.Logger.Information("Cef browser token received.");
            if (jsonData.NotNullOrEmpty())
            {
                // A JSON literal null deserializes to null and ends in the "could not load all
                // data" error below; null or empty input only writes the log line.
                var response = JsonConvert.DeserializeObject<Model.TokenInfo>(jsonData);
                if (response.NotNull())
                {
                    // The refresh expiry is set locally to three days from now, in TokenInfo's
                    // format; for example, a token received on the 1st at 09:00 expires on the 4th
                    // at 09:00.
                    response.RefreshTokenExpiresIn = DateTime.Now.AddDays(3).ToString(Model.TokenInfo.DateTimeFormat);
                    var success = Application.LanlavikService.AssignPluginUser(response);
                    if (success)
                    {
                        GetCustomerDataResponse getCustomerDataResponse = Application.LanlavikService.GetCustomerData();
                        if (getCustomerDataResponse.Success)
                        {
                            Application.LanlavikService.SetCustomerData(getCustomerDataResponse);
                            if (getCustomerDataResponse.RegistrationComplete)
                            {
                                // Customer id and token are passed in the query string of the
                                // checkout page, which loads in this same browser.
                                LoadPage(ChromiumPageTarget.CheckoutPage, $"?customer={getCustomerDataResponse.CustomerId}&token={getCustomerDataResponse.CustomerToken}");
                            }
                            else
                            {
                                Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
                                Application.ShowError(TranslationManager.MessageIncompleteAccount, MessageSender.Login);
                            }
                            
                        }
                        else
                        {
                            getCustomerDataResponse.ShowError();
                        }
                    }
                    else
                    {
                        // The return below keeps this case from also showing the "could not load
                        // all data" error.
                        Application.ShowError("Cef browser did not receive all data.", MessageSender.Login);
                    }
                    return;
                }
                Application.ShowError("Cef browser could not load all data.", MessageSender.Login);
            }
        }

        public void Logout()
        {
            // A license is released only when a signed-in user holds one; if the release fails,
            // the error is shown and neither the local sign-off nor the page's Logout runs.
            if (Application.LanlavikService.CurrentUser.NotNull() && Application.LanlavikService.CurrentUser.License.NotNull())
            {
                ReleaseCustomerLicenseResponse response = Application.LanlavikService.ReleaseCustomerLicense(false);
                if (!response.Success)
                {
                    response.ShowError(false);
                    return;
                }
            }

            // When the browser is not on the frontend root, the local sign-off happens here
            // directly; window.Logout() is still called in either case.
            if (!Browser.Address.StartsWith(Constants.ChromiumFrontendRootUrl))
            {
                LoggedOut();
            }
            
            Browser.ExecuteScriptAsync("window.Logout()");
        }

        public void LoggedOut()
        {
            Application.LanlavikService.SignOff();
        }

        public void FooterTortaDexLinkClicked()
        {
            OpenBrowser(Constants.TortaDexUrl);
        }

        public void FooterLanlavikLinkClicked()
        {
            OpenBrowser(Constants.LanlavikUrl);
        }

        public static void OpenBrowser(String url)
        {
            url = url.Replace("https//", "https://");
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        #endregion
    }
}
