/*
 * Drives the checkout page and the license step that follows login. When the page has finished
 * loading, a cart of language items is built from the price properties, which are read at that
 * moment, and sent to the page. The page then calls CustomerTokenReceived with the customer's
 * credentials. This stores them, fetches the license from the service and, if the selected
 * language has a free slot, locks one and records the access code on the current user. Each branch
 * of that path that completes without an exception hides the login window, and failures are
 * reported through the service responses or Application.ShowError.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services;
using Lanlavik.Revit.LannoVik.Components;
using CefSharp;
using Newtonsoft.Json;
using Lanlavik.Revit.LannoVik.Services.Responses;

namespace Lanlavik.Revit.LannoVik.Chromium;

public class JsApiCheckout : JsApiBase
{
    /// <summary>
    /// Discount and Total are copied into the cart unchanged; the prices set the price of each
    /// language item.
    /// </summary>
    public int Discount { get; set; }
    public float PriceEN { get; set; }
    public float PriceDE { get; set; }
    public float PriceFR { get; set; }
    public float PriceIT { get; set; }
    public float Total { get; set; }

    public ChromiumPageTarget Target { get; } = ChromiumPageTarget.CheckoutPage;

    public JsApiCheckout(ChromiumDockablePane dockablePane, string namespaceName)
        : base(dockablePane, namespaceName)
    {
    }

    public JsApiCheckout(ChromiumWindow window, string namespaceName)
        : base(window, namespaceName)
    {
    }

    /// <summary>
    /// Same pattern as the other page bridges: handlers are attached before navigation and remove
    /// themselves after the first completed load.
    /// </summary>
    public void LoadPageData()
    {
        Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
        Browser.LoadError += OnBrowserLoadError;
        LoadPage(Target);
    }
        

    private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
    {
        if (e.IsLoading)
            return;

        Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
        Browser.LoadError -= OnBrowserLoadError;

        // German starts with one unit and French and Italian with zero, so the page opens with one
        // German license in the cart.
        var checkout = new JsonCheckout()
        {
            Total = Total,
            Discount = Discount,
            Items = new()
            {
                new()
                {
                    ItemId = Constants.LanlavikShopItemIdGerman,
                    Title = TranslationManager.LanguageDE,
                    UnitCount = 1,
                    Price = PriceDE,
                },
                new()
                {
                    ItemId = Constants.LanlavikShopItemIdFrench,
                    Title = TranslationManager.LanguageFR,
                    UnitCount = 0,
                    Price = PriceFR,
                },
                new()
                {
                    ItemId = Constants.LanlavikShopItemIdItalian,
                    Title = TranslationManager.LanguageIT,
                    UnitCount = 0,
                    Price = PriceIT,
                }
            }
        };

        // English is offered only when it has a positive price; it is appended after the other
        // three.
        if (PriceEN > 0)
        {
            checkout.Items.Add(new ()
            {
                ItemId = Constants.LanlavikShopItemIdEnglish,
                Title = TranslationManager.LanguageEN,
                UnitCount = 0,
                Price = PriceEN,
            });
        }

        // Update UI
        SetCheckoutTableData(checkout);
    }

    private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
    {
        // On a missing connection or an unresolved host, the login window is hidden before the
        // error is reported; errors during startup are ignored.
        Browser.LoadError -= OnBrowserLoadError;
        if (Application.StartupInProgress)
            return;

        switch (e.ErrorCode)
        {
            case CefErrorCode.InternetDisconnected:
            case CefErrorCode.NameNotResolved:
                Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
                Application.Logger.Information("Login: No internet connection");
                Application.Logger.Information("Login canceled");
                Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Login);
                break;
        }
    }

    public void CustomerTokenReceived(string customerId, string customerToken)
    {
        Application.Logger.Information("Receiving Customer Token");
        try
        {
            // Store values
            Application.LanlavikService.CustomerID = customerId;
            // Credentials are stored on the service before the license calls that follow, and any
            // stored license is released before a new one is requested.
            Application.LanlavikService.CustomerToken = customerToken;

            // Cleanup stored license
            Application.LanlavikService.ForceReleaseCustomerLicense();


            // Get customer license from LANLAVIK-WS
            var licenseResponse = Application.LanlavikService.GetCustomerLicense();
            if (licenseResponse.Success)
            {
                if (licenseResponse.HasValidLicense)
                {
                    Application.Logger.Information("Customer License available");
                    bool licenseAvailable = false;

                    // Store available languages
                    Application.LanlavikService.LicensedLanguages = licenseResponse.Licenses[0].LaguageSlots
                        .Select(p => p.Language)
                        .ToList();
                    
                    // Has the customer a free slot?
                    try
                    {
                        // Looks up the slot of the selected language and checks for free places; a
                        // language matching none of the four cases leaves licenseAvailable false,
                        // and a missing slot makes First throw, which is logged and also leaves it
                        // false.
                        switch (Application.LanlavikService.SelectedLanguage)
                        {
                            case Constants.LanlavikShopItemIdGerman:
                                licenseAvailable = licenseResponse.Licenses[0].LaguageSlots.First(p => p.Language == Constants.LanlavikShopItemIdGerman).FreeSlots > 0;
                                break;
                            case Constants.LanlavikShopItemIdEnglish:
                                licenseAvailable = licenseResponse.Licenses[0].LaguageSlots.First(p => p.Language == Constants.LanlavikShopItemIdEnglish).FreeSlots > 0;
                                break;
                            case Constants.LanlavikShopItemIdFrench:
                                licenseAvailable = licenseResponse.Licenses[0].LaguageSlots.First(p => p.Language == Constants.LanlavikShopItemIdFrench).FreeSlots > 0;
                                break;
                            case Constants.LanlavikShopItemIdItalian:
                                licenseAvailable = licenseResponse.Licenses[0].LaguageSlots.First(p => p.Language == Constants.LanlavikShopItemIdItalian).FreeSlots > 0;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Application.Logger.Error(ex, "Language id of license slot could not be determined");
                    }

                    if (licenseAvailable)
                    {
                        // Use it
                        var useLicenseResponse = Application.LanlavikService.UseCustomerLicense();
                        if (useLicenseResponse.Success)
                        {
                            Application.LanlavikService.CurrentUser.License = new LicenseInfo
                            {
                                AccessCode = useLicenseResponse.AccessCode,
                                Language = Application.LanlavikService.SelectedLanguage,
                            };
                            CloseLoginWindow();
                            Application.Logger.Information("Customer License locked - starting trial [{language}]", Application.LanlavikService.SelectedLanguage);
                        }
                        else
                        {
                            // Show error
                            CloseLoginWindow();
                            useLicenseResponse.ShowError();
                        }
                    }
                    else
                    {
                        // No free slot available
                        CloseLoginWindow();
                        // Reached when the license exists but the selected language has no free
                        // slot; the message names that language.
                        Application.Logger.Error("Language license [{languageId}] seems not available while validation - remote database already locked", Application.LanlavikService.SelectedLanguage);
                        Application.ShowError(string.Format(TranslationManager.MessageLicenseNoSlotsLeft, Application.LanlavikService.GetLanguageName(Application.LanlavikService.SelectedLanguage)), MessageSender.Login);
                    }
                }
                else
                {
                    // No license available
                    CloseLoginWindow();
                    Application.Logger.Error("Customer License not available");
                    Application.ShowError(TranslationManager.MessageLicenseMissing, MessageSender.Login);
                }
            }
            else
            {
                // Response was not valid
                CloseLoginWindow();
                // ShowError is called with false here, unlike the other error paths, which use the
                // parameterless form.
                licenseResponse.ShowError(false);
            }
        }
        catch (Exception ex)
        {
            // An exception from any step above is logged, and the method still goes on to refresh
            // the toolbar.
            Application.Logger.Error(ex, "Exception while using customer license");
        }

        // Runs after every branch so the toolbar reflects the license state that was just set.
        Application.UpdateToolbarButtons();
    }
        
    public void SetCheckoutTableData(JsonCheckout checkout)
    {
        // A null cart is rejected before anything is sent to the page.
        if (checkout == null)
            throw new ArgumentNullException("checkout");

        var data = JsonConvert.SerializeObject(checkout, SerializerSettings);
        Browser.ExecuteScriptAsync("setCheckoutTableData", data);
    }

    /// <summary>
    /// Page callback that takes no action here.
    /// </summary>
    public void LicenseCountChanged(string json)
    {
    }

    public JsonCheckout GetCheckoutTableData()
    {
        // Waits synchronously for the result of the page's getCheckoutTableData and parses its
        // string form as a JsonCheckout.
        return JsonConvert.DeserializeObject<JsonCheckout>(Browser.EvaluateScriptAsync("getCheckoutTableData")
            .Result.Result.ToString());
    }

    public void ButtonFinishClicked()
    {
    }

    public void TermsLinkClicked()
    {
        // The shop terms open in the system browser.
        JsApiCommon.OpenBrowser(Constants.LanlavikShopTermsUrl);
    }

    public void CloseLoginWindow()
    {
        // The window is hidden rather than closed so it can be shown again, and the log entry is
        // written only if it was visible; off the window's thread the same check runs through a
        // dispatcher Invoke.
        if (Application.LoginWindow.CheckAccess())
        {
            if (Application.LoginWindow.IsVisible)
            {
                Application.LoginWindow.Hide(); // Keep open
                Application.Logger.Information("Login canceled");
            }
        }
        else
        {
            // Hide cross-thread
            Application.EbkpGuideWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (Application.LoginWindow.IsVisible)
                {
                    Application.LoginWindow.Hide(); // Keep open
                    Application.Logger.Information("Login canceled");
                }
            }));
        }
    }
}
