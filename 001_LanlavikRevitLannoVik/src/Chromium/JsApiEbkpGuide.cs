/*
 * Shows a PDF guide in a Chromium page and can jump to a bookmark in it. LoadPageData stores the
 * bookmark, hooks the load events and loads the fixed guide page. When loading finishes, the hooks
 * are removed and the PDF URL is sent to the page. If a bookmark was given, the page is then told
 * to go to it. A timed-out or refused connection closes the login window and shows the offline
 * message for the guide.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using CefSharp;
using Lanlavik.Revit.LannoVik.Commands;
using TortaDex.Revit.Extensions;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiEbkpGuide : JsApiBase
    {
        #region Properties

        public String BookmarkName { get; private set; }
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.EbkpGuidePage;

        #endregion
        
        #region Constructors

        public JsApiEbkpGuide(ChromiumDockablePane dockablePane, String namespaceName) : base(dockablePane, namespaceName)
        {
            
        }

        public JsApiEbkpGuide(ChromiumWindow window, String namespaceName) : base(window, namespaceName)
        {

        }

        #endregion

        #region Methods

        public void LoadPageData(String bookmark = null)
        {
            // Kept until loading ends, because the bookmark can only be applied after the page has
            // loaded and received its PDF URL.
            BookmarkName = bookmark;
            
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
            // The URL is the production API URL with every "API" substring removed, followed by
            // the fixed document path.
            SetPdfUrl($"{Constants.LanlavikApiProductionUrl.Replace("API", "")}/docs/EBKP_Guide-5.01-DE.pdf");
            // A null or empty bookmark opens the PDF without jumping anywhere.
            if (BookmarkName.NotNullOrEmpty())
            {
                SetBookmark(BookmarkName);
            }
        }
        
        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            Browser.LoadError -= OnBrowserLoadError;

            // The handler is already detached, so an error during startup is dropped without a
            // message.
            if (Application.StartupInProgress)
            {
                return;
            }
            
            // Other error codes are ignored and show no message.
            if (e.ErrorCode == CefErrorCode.ConnectionTimedOut || e.ErrorCode == CefErrorCode.ConnectionRefused)
            {
                Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
                Application.Logger.Information("Offline mode activated.");
                Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Guide);
            }
        }

        public void SetPdfUrl(String pdfUrl)
        {
            Browser.ExecuteScriptAsync("window.setPdfUrl", pdfUrl);
        }

        public void SetBookmark(String bookmark)
        {
            Browser.ExecuteScriptAsync("window.goToBookmark", bookmark);
        }
        #endregion
    }
}
