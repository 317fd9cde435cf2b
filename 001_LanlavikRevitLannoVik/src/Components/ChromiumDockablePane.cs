using System.Windows.Controls;
using Autodesk.Revit.UI;
using CefSharp;
using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Chromium;

namespace Lanlavik.Revit.LannoVik.Components
{
    // A Revit dockable pane showing a Chromium browser, with the JavaScript APIs of the pane pages bound into it.
    public class ChromiumDockablePane : UserControl, IDockablePaneProvider
    {
        public ChromiumWebBrowser Browser { get; }
        public DockablePaneId PaneId { get; private set; }
        public DockablePaneState State { get; private set; }
        public string Title { get; private set; }

        public JsApiCommon JsApiCommon { get; }
        public JsApiAnnotationSettings JsApiAnnotationSettings { get; }
        public JsApiAnnotator JsApiAnnotator { get; }
        public JsApiVisualizer JsApiVisualizer { get; }
        public JsApiSettings JsApiSettings { get; }
        public JsApiExporter JsApiExporter { get; }
        public JsApiExportIssuesResolver JsApiExportIssuesResolver { get; }
        public JsApiLicenseInfo JsApiLicenseInfo { get; }
        public JsApiAboutApplication JsApiAboutApplication { get; }
        public JsApiHelpViewer JsApiHelpViewer { get; }

        public ChromiumDockablePane()
        {
            Browser = new ChromiumWebBrowser();
            Content = Browser;
            JsApiCommon = Browser.Bind(new JsApiCommon(this, "jsApiCommon"));
            JsApiAnnotationSettings = Browser.Bind(new JsApiAnnotationSettings(this, "jsApiAnnotationSettings"));
            JsApiAnnotator = Browser.Bind(new JsApiAnnotator(this, "jsApiAnnotator"));
            JsApiVisualizer = Browser.Bind(new JsApiVisualizer(this, "jsApiVisualizer"));
            JsApiSettings = Browser.Bind(new JsApiSettings(this, "jsApiSettings"));
            JsApiExporter = Browser.Bind(new JsApiExporter(this, "jsApiExporter"));
            JsApiExportIssuesResolver = Browser.Bind(new JsApiExportIssuesResolver(this, "jsApiExportIssuesResolver"));
            JsApiLicenseInfo = Browser.Bind(new JsApiLicenseInfo(this, "jsApiLicenseInfo"));
            JsApiAboutApplication = Browser.Bind(new JsApiAboutApplication(this, "jsApiAboutApplication"));
            JsApiHelpViewer = Browser.Bind(new JsApiHelpViewer(this, "jsApiHelpViewer"));
        }

        // Registers the pane with Revit under its GUID and opens its start page.
        public void Configure(UIControlledApplication application, string uri, string guid, DockablePaneState state)
        {
            PaneId = new DockablePaneId(new Guid(guid));
            State = state;
            Title = TranslationManager.ApplicationName;
            application.RegisterDockablePane(PaneId, Title, this);
            Browser.Load(uri);
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = State;
        }

        public void Show()
        {
            Application.UIApplication.GetDockablePane(PaneId).Show();
        }

        public void Hide()
        {
            Application.UIApplication.GetDockablePane(PaneId).Hide();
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
