/*
 * Shows a license information article and the customer's license status on a Chromium page once it
 * has loaded. LoadPageData hooks a load-finished handler and a load-error handler, then starts the
 * load. When loading ends, the handler detaches both handlers and fetches the article list. It
 * shows only the first article, or a translated placeholder when the list is empty or the call
 * failed. It then asks the service for the customer license and sends the result to the page.
 * Connection errors outside startup close the login window's checkout flow and show an error.
 */
using System;
using CefSharp;
using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services.Responses;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiLicenseInfo : JsApiBase
    {
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.LicenseInfoPage;

        public JsApiLicenseInfo(ChromiumDockablePane dockablePane, string namespaceName)
            : base(dockablePane, namespaceName)
        {
        }

        public JsApiLicenseInfo(ChromiumWindow window, string namespaceName)
            : base(window, namespaceName)
        {
        }

        public void LoadPageData()
        {
            // Subscribing before LoadPage ensures the events of this load reach the handlers.
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;
            LoadPage(Target);
        }

        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // Ignores the "loading started" notification and acts only once loading has finished.
            if (e.IsLoading)
            {
                return;
            }

            // Both handlers are removed, so later navigations in this browser do not repeat the
            // fetch or the error report.
            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;
            var response = Application.LanlavikService.GetArticleList(Strings.lanlavik304Code);

            if (response.Success)
            {
                if (response.Articles.Count != 0)
                {
                    // Only the first article is shown. Any further articles in the response are
                    // ignored.
                    var responseArticle = response.Articles[0];
                    SetAticleReaderContent(new JsonArticle
                    {
                        Title = responseArticle.Title, Content = responseArticle.Content
                    });
                }
                else
                {
                    // The call succeeded but returned no articles.
                    SetAticleReaderContent(new JsonArticle
                    {
                        Title = TranslationManager.MessageNoListingsTitle, Content = TranslationManager.MessageNoListings
                    });
                }
            }
            else
            {
                // The call failed, so the "page not available" texts are shown.
                SetAticleReaderContent(new JsonArticle
                {
                    Title = TranslationManager.MessagePageNotAvailable,
                    Content = TranslationManager.MessagePageNotAvailableBody
                });
            }

            // Runs after whichever article branch was taken, so the license status is requested
            // even when the article fetch failed.
            SetLicenseStatus();
        }

        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            // Unsubscribes on the first error, so repeated errors in one load produce at most one
            // message.
            Browser.LoadError -= OnBrowserLoadError;
            if (Application.StartupInProgress)
            {
                return;
            }

            // Only connection loss and name-resolution failure lead to any action. Other codes are
            // ignored.
            switch (e.ErrorCode)
            {
                case CefErrorCode.InternetDisconnected:
                case CefErrorCode.NameNotResolved:
                    // Close LoginWindow
                    Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
                    Application.Logger.Information(Strings.loginWebPageError);
                    Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable,
                        MessageSender.License);
                    break;
            }
        }

        /// <summary>
        /// Sends a single article object, not a list, to the page's article script, serialized with
        /// the shared settings. Null is refused with ArgumentNullException.
        /// </summary>
        public void SetAticleReaderContent(JsonArticle article)
        {
            if (article is null)
            {
                throw new ArgumentNullException(Strings.articleNotNull);
            }

            var articleJson = JsonConvert.SerializeObject(article, SerializerSettings);
            Browser.ExecuteScriptAsync(Strings.setArticleContent, articleJson);
        }

        /// <summary>
        /// On success the whole response object is serialized and sent to the page's status script.
        /// On failure the page gets nothing and the response shows its own error with the argument
        /// false.
        /// </summary>
        public void SetLicenseStatus()
        {
            var response = Application.LanlavikService.GetCustomerLicense();

            if (response.Success)
            {
                var responseJson = JsonConvert.SerializeObject(response, SerializerSettings);
                Browser.ExecuteScriptAsync(Strings.showLicenseStatus, responseJson);
            }
            else
            {
                response.ShowError(false);
            }
        }
        
        /// <summary>
        /// Called from the page for link clicks. The URL is passed on unchanged.
        /// </summary>
        public void LinkClicked(string url)
        {
            JsApiCommon.OpenBrowser(url);
        }
    }
}
