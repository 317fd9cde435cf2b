using System;
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services;
using Lanlavik.Revit.LannoVik.Services.Responses;
using CefSharp;
using CefSharp.Wpf;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiSettings : JsApiBase
    {
        public JsonLanguage SelectedLanguage { get; set; }

        public ChromiumPageTarget Target { get; private set; } = ChromiumPageTarget.SettingsPage;

        public JsApiSettings(ChromiumDockablePane dockablePane, string namespaceName)
            : base(dockablePane, namespaceName) { }

        public JsApiSettings(ChromiumWindow window, string namespaceName)
            : base(window, namespaceName) { }

        public void LoadPageData()
        {
            SelectedLanguage = new JsonLanguage { Code = Application.LanlavikService.SelectedLanguage };
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;
            LoadPage(Target);
        }

        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                return;
            }

            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;

            // update to/ translate licensed languages combobox
            foreach (var item in Application.LanlavikService.Languages)
            {
                item.LanguageName = TranslationManager.GetTranslation(translationKey: item.TranslationKey, fallbackText: item.Name);
            }

            var combobox = Application.LanlavikService.Languages
                .Where(p => p.IsActive && Application.LanlavikService.LicensedLanguages.Contains(p.Code))
                .Select(p => new JsonLanguage
                {
                    Code = p.Code,
                    Title = p.LanguageName,
                    IsSelected = SelectedLanguage.Code == p.Code
                })
                .ToList();

            if (combobox.Count == 0)
            {
                combobox = Application.LanlavikService.Languages
                .Where(p => p.IsActive && p.Code == $"{Defaults.DefaultLanguage}-{Defaults.DefaultCountry}")
                .Select(p => new JsonLanguage
                {
                    Code = p.Code,
                    Title = p.LanguageName,
                    IsSelected = SelectedLanguage.Code == p.Code
                })
                .ToList();
            }

            SetLanguageSelectorData(combobox);

            // update check for updates checkbox state
            SetCheckboxCheckForUpdatesState(Application.LanlavikService.CheckForUpdates);
        }

        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            Browser.LoadError -= OnBrowserLoadError;

            // hide error if plugin loads and launches logic before window shows up,
            // it will instead be shown in the transparent login window of CheckoutLock
            if (Application.StartupInProgress)
            {
                return;
            }

            switch (e.ErrorCode)
            {
                case CefErrorCode.InternetDisconnected:
                case CefErrorCode.NameNotResolved:
            Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
            Application.Logger.Information("Settings page did not load: no internet connection available.");
            Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Settings);
                    break;
            }
        }

        // set language selector combobox data -----------

        public void SetLanguageSelectorData(List<JsonLanguage> list)
        {
            if (list is null)
            {
                throw new ArgumentNullException("Parameter must not be null.");
            }

            string json = JsonConvert.SerializeObject(list, SerializerSettings);
            Browser.ExecuteScriptAsync("setLanguageSelectorData", json);
        }

        // the following function is called by EvaluateJs (via getter/ setter functions and vue.js watchers)
        // every time the index of the selected language has changed

        public void LanguageSelectorValueChanged(string json)
        {
            var item = JsonConvert.DeserializeObject<JsonLanguage>(json);
            if (item.NotNull())
            {
                SelectedLanguage = item;
            }
        }

        // check for updates checkbox -----------

        public void SetCheckboxCheckForUpdatesState(bool enable)
        {
            Browser.ExecuteScriptAsync("setCheckboxCheckForUpdatesState", enable);
        }

        public void CheckboxCheckForUpdatesStateChanged(bool state)
        {
            Application.LanlavikService.CheckForUpdates = state;
        }

        public void ButtonSaveSettingsClicked()
        {
            Application.Logger.Information("Settings window 'Save' button clicked.");

            // Check if SelectedLanguage is valid
            if (SelectedLanguage.NotNull() && SelectedLanguage.Code.NotNullOrEmpty())
            {
                // Save selected language if the current user has a license
                if (SelectedLanguage.Code == Application.LanlavikService.SelectedLanguage && Application.LanlavikService.CurrentUser.License.NotNull())
                {
                    // Dispatch action
                    TerminateDockablePaneEventHandler.Configure(Application.UtilityDockablePane);

                    // Save language in local xprefs and xml
                    Application.LanlavikService.SetAndSaveLanguage(SelectedLanguage.Code);

                    // Perform all actions necessary for a language switch
                    DockablePane.JsApiCommon.SetTranslations();

                    // Raise the event to terminate the dockable pane language switcher progressbar
                    Application.TerminateDockablePaneEvent.Raise();

                    // Focus Revit (uses Win API) since toolbar window will be focused
                    Application.FocusRevit();
                }

                // Switching to another language needs a free slot of the customer license
                else
                {
                    // Step 1) get customer license
                    var customerLicenseResponse = Application.LanlavikService.GetCustomerLicense();
                    if (!customerLicenseResponse.Success)
                    {
                        customerLicenseResponse.ShowError(true);
                        return;
                    }

                    // Step 2) use customer license only if the customer license has more than one language slot available 
                    // for the selected language
                    if (customerLicenseResponse.HasValidLicense)
                    {
                       var slot = customerLicenseResponse.Licenses[0].LaguageSlots.FirstOrDefault(p => p.Language == SelectedLanguage.Code);
                        if (slot.NotNull())
                        {
                            if (slot.FreeSlots > 0)
                            {
                                // Step 3) Logout from current language
                                var releaseCustomerLicenseResponse = Application.LanlavikService.ReleaseCustomerLicense(false);
                                if (releaseCustomerLicenseResponse.Success)
                                {
                                    // Step 4) use language license
                                    var useCustomerLicenseResponse = Application.LanlavikService.UseCustomerLicense(SelectedLanguage.Code);
                                    if (useCustomerLicenseResponse.Success)
                                    {
                                        Application.LanlavikService.CurrentUser.License = new LicenseInfo
                                        {
                                            AccessCode = useCustomerLicenseResponse.AccessCode,
                                            Language = SelectedLanguage.Code
                                        };

                                        // Step 5) save selected language on local xprefs and xml
                                        // =======================================================

                                        // Dispatch action
                                        TerminateDockablePaneEventHandler.Configure(Application.UtilityDockablePane);

                                        // Save language in local xprefs and xml
                                        Application.LanlavikService.SetAndSaveLanguage(SelectedLanguage.Code);

                                        // Perform all actions necessary for a language change
                                        DockablePane.JsApiCommon.SetTranslations();

                                        // Raise the event to terminate the dockable pane language switcher progressbar
                                        Application.TerminateDockablePaneEvent.Raise();

                                        // Focus Revit (uses Win API) since toolbar window will be focused
                                        Application.FocusRevit();
                                    }
                                    else
                                    {
                                        useCustomerLicenseResponse.ShowError();
                                        Application.ShowError(TranslationManager.MessageUnableToSaveLanguagePreferences, MessageSender.Settings);
                                    }
                                }
                                else
                                {
                                    releaseCustomerLicenseResponse.ShowError(false);
                                    Application.ShowError(TranslationManager.MessageUnableToSaveLanguagePreferences, MessageSender.Settings);
                                }
                            }
                            else
                            {
                                Application.Logger.Error("There are no license slots left for the selected language {SelectedLanguage}", Application.LanlavikService.SelectedLanguage);
                                Application.ShowError(string.Format(TranslationManager.MessageLicenseNoSlotsLeft, SelectedLanguage.Title), MessageSender.Settings);
                            }
                        }
                    }
                    // Update toolbar buttons - after customer license was asked
                    Application.UpdateToolbarButtons();

                    if (!customerLicenseResponse.HasValidLicense)
                    {
                        Application.Logger.Error("No valid customer license available.");
                        Application.ShowError(TranslationManager.MessageLicenseMissing, MessageSender.Settings);
                    }
                }
            }
        }
    }
}
