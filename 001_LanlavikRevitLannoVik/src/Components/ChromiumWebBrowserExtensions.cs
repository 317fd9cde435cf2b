using System.Text.RegularExpressions;
using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Chromium;

namespace Lanlavik.Revit.LannoVik.Components
{
    public static class ChromiumWebBrowserExtensions
    {
        // The frontend page of a target: AnnotationSettingsPage is {root}/annotation-settings, with the query appended.
        public static string GetPageUrl(ChromiumPageTarget target, string query = null)
        {
            string name = Regex.Replace(target.ToString().Substring(0, target.ToString().Length - "Page".Length), "(?<=[a-z])(?=[A-Z])", "-").ToLowerInvariant();
            return $"{Constants.ChromiumFrontendRootUrl}/{name}{query}";
        }

        // Registers a page's JavaScript API in the browser under its namespace name.
        public static T Bind<T>(this ChromiumWebBrowser browser, T jsApi) where T : JsApiBase
        {
            browser.JavascriptObjectRepository.Register(jsApi.NamespaceName, jsApi, true, jsApi.BindingOptions);
            return jsApi;
        }

        public static void LoadPage(this ChromiumWebBrowser browser, ChromiumPageTarget target, string query = null)
        {
            browser.Load(GetPageUrl(target, query));
        }
    }
}
