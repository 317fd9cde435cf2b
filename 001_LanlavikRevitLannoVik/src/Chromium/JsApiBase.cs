/*
 * Holds what every page bridge shares: the browser of the hosting dock pane or window, a namespace
 * name, binding options and JSON settings that camel-case property names. LoadPage focuses the
 * browser on its host's dispatcher, attaches the host's frame-load handler, navigates and records
 * the target.
 */
using System.Windows;
using Lanlavik.Revit.LannoVik.Components;
using CefSharp;
using CefSharp.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Lanlavik.Revit.LannoVik.Chromium;

public class JsApiBase
{
    public string NamespaceName { get; }

    public ChromiumDockablePane DockablePane { get; }

    public ChromiumWindow Window { get; }

    public ChromiumWebBrowser Browser { get; }

    public ChromiumPageTarget CurrentTarget { get; protected set; }

    public JsonSerializerSettings SerializerSettings { get; }

    public BindingOptions BindingOptions { get; }

    /// <summary>
    /// Only this dock pane constructor turns on legacy binding and asynchronous interception in the
    /// browser's object repository.
    /// </summary>
    public JsApiBase(ChromiumDockablePane dockablePane, string namespaceName)
    {
        Browser = dockablePane.Browser;
        NamespaceName = namespaceName;
        DockablePane = dockablePane;

        Browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
        Browser.JavascriptObjectRepository.Settings.AlwaysInterceptAsynchronously = true;

        BindingOptions = new BindingOptions();

        // Camel casing makes C# names match the page's fields, for example GroupCount becomes
        // groupCount.
        SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            }
        };
    }

    public JsApiBase(ChromiumWindow window, string namespaceName)
    {
        Browser = window.Browser;
        NamespaceName = namespaceName;
        Window = window;
        BindingOptions = new BindingOptions();

        SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            }
        };
    }

    /// <summary>
    /// The two constructors set only one of Window and DockablePane, so only one branch runs; Focus
    /// goes through Invoke because the browser belongs to its host's UI thread.
    /// </summary>
    public ChromiumPageTarget LoadPage(ChromiumPageTarget target, string query = null)
    {
        if (Window.NotNull())
        {
            Window.Dispatcher.Invoke(() => { Browser.Focus(); });
            Browser.FrameLoadEnd += Window.OnFrameLoadEnd;
        }
        if (DockablePane.NotNull())
        {
            DockablePane.Dispatcher.Invoke(() => { Browser.Focus(); });
            Browser.FrameLoadEnd += DockablePane.OnFrameLoadEnd;
        }

        Browser.LoadPage(target, query);
        CurrentTarget = target;

        return CurrentTarget;
    }
}
