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

        public static void LoadPage(this ChromiumWebBrowser browser, ChromiumPageTarget target, string query = null)
        {
            browser.Load(GetPageUrl(target, query));
        }
    }
}
