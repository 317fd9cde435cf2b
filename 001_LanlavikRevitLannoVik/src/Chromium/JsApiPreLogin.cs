/*
 * Loads the pre-login page and, the first time any instance finishes loading it, initializes the
 * common JS API of its host. The initialization flag is static, so across dockable pane and window
 * instances this happens only once. When loading ends, both handlers are detached. Connection
 * errors outside startup are logged and shown. The login button sends the login window's browser
 * to the login page.
 */
using CefSharp;
using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Components;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiPreLogin : JsApiBase
    {
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.PreLoginPage;

        /// <summary>
        /// Static, so it is shared by every instance. Once one instance has initialized, later
        /// pre-login loads skip this step.
        /// </summary>
        private static bool IsInitialized { get; set; } = false;

        public JsApiPreLogin(ChromiumDockablePane dockablePane, string namespaceName)
            : base(dockablePane, namespaceName)
        {
        }

        public JsApiPreLogin(ChromiumWindow window, string namespaceName)
            : base(window, namespaceName)
        {
        }

        public void LoadPageData()
        {
            // Handlers are attached before LoadPage, so the events of this load are caught.
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;
            LoadPage(Target);
        }

        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // Only the end of loading triggers the one-time initialization.
            if (e.IsLoading)
            {
                return;
            }

            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;

            if (!IsInitialized)
            {
                // Either host may be set. Each one that is not null has its JsApiCommon
                // initialized.
                if (DockablePane.NotNull())
                {
                    DockablePane.JsApiCommon.Initialize();
                }

                if (Window.NotNull())
                {
                    Window.JsApiCommon.Initialize();
                }

                // Set even when neither host was present, so initialization is never attempted
                // again.
                IsInitialized = true;
            }
        }

        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            // Detaches on the first error, so one load gives at most one message.
            Browser.LoadError -= OnBrowserLoadError;
            if (Application.StartupInProgress)
            {
                return;
            }

            // Only connection loss and name-resolution failure are logged and shown. Other codes
            // pass silently.
            switch (e.ErrorCode)
            {
                case CefErrorCode.InternetDisconnected:
                case CefErrorCode.NameNotResolved:
                    Application.Logger.Information(Strings.logErrWebPageBlank);
                    Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable,
                        MessageSender.Login);
                    break;
            }
        }

        /// <summary>
        /// Navigates the login window's browser, not the host of this instance.
        /// </summary>
        public void ButtonLoginClicked()
        {
            // Redirect to login page if button clicked
            Application.LoginWindow.JsApiCommon.LoadPageData(ChromiumPageTarget.LoginPage);
        }
    }
}
