using System.Windows;
using CefSharp;
using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Chromium;

namespace Lanlavik.Revit.LannoVik.Components
{
    // A window showing a Chromium browser, with the JavaScript APIs of the window pages bound into it.
    public class ChromiumWindow : Window
    {
        public ChromiumWebBrowser Browser { get; }

        // What a dialog page hands back to the code that opened the window (keys: JsonReturnDataKey).
        public Dictionary<string, object> ReturnData { get; } = new Dictionary<string, object>();

        public JsApiCommon JsApiCommon { get; }
        public JsApiPreLogin JsApiPreLogin { get; }
        public JsApiCheckout JsApiCheckout { get; }
        public JsApiEbkpGuide JsApiEbkpGuide { get; }
        public JsApiPositionDialog JsApiPositionDialog { get; }

        public ChromiumWindow()
        {
            Title = TranslationManager.ApplicationName;
            Browser = new ChromiumWebBrowser();
            Browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            Browser.JavascriptObjectRepository.Settings.AlwaysInterceptAsynchronously = true;
            Content = Browser;
            JsApiCommon = Browser.Bind(new JsApiCommon(this, "jsApiCommon"));
            JsApiPreLogin = Browser.Bind(new JsApiPreLogin(this, "jsApiPreLogin"));
            JsApiCheckout = Browser.Bind(new JsApiCheckout(this, "jsApiCheckout"));
            JsApiEbkpGuide = Browser.Bind(new JsApiEbkpGuide(this, "jsApiEbkpGuide"));
            JsApiPositionDialog = Browser.Bind(new JsApiPositionDialog(this, "jsApiPositionDialog"));
        }

        public void ShowAndActivate()
        {
            Dispatcher.Invoke(() =>
            {
                Show();
                Activate();
            });
        }

        // Once the page has loaded, the browser takes the keyboard focus; the handler is attached for each load.
        public void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Frame.IsMain)
            {
                Browser.FrameLoadEnd -= OnFrameLoadEnd;
                Dispatcher.Invoke(() => Browser.Focus());
            }
        }
    }
}
