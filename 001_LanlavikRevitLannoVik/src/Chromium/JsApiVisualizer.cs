/*
 * Connects the visualizer browser page to the Revit visualisation workflow. LoadPageData
 * subscribes to the browser events and loads the page. When loading finishes, the handlers detach
 * themselves, push the color group table into the page and switch highlighting on. The page's
 * callbacks for the highlight button, the switches and the table selection write their values onto
 * Application.VisualisationManager and then call Visualize. Visualize bundles that state with
 * SelectedEbkpCodes into a request, raises the visualization event and refocuses Revit.
 */
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Lanlavik.Revit.LannoVik.Model;
using CefSharp;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiVisualizer : JsApiBase
    {
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.VisualizerPage;

        /// <summary>
        /// Holds the codes from the last table selection. It stays empty until the page reports a
        /// selection and is sent with every Visualize request, including those started by the
        /// switches or the highlight button.
        /// </summary>
        public List<string> SelectedEbkpCodes = new List<string>();

        public JsApiVisualizer(ChromiumDockablePane dockablePane, string namespaceName)
            : base(dockablePane, namespaceName) { }

        public JsApiVisualizer(ChromiumWindow window, string namespaceName)
            : base(window, namespaceName) { }

        public void LoadPageData()
        {
            // Both handlers are subscribed before LoadPage, so this load's events reach them. Each
            // handler removes itself, so calling LoadPageData again attaches them afresh.
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;
            LoadPage(Target);
        }

        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // LoadingStateChanged fires both when loading starts and when it ends; only the
            // finished state goes on to push data.
            if (e.IsLoading)
            {
                return;
            }

            // Unsubscribing here means later navigations of the same browser do not push the table
            // data again.
            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;

            // update visualisation groups table data
            SetColorGroupsTableData();

            // show checked on launch
            SetHighLightButtonToggleState(true);
        }

        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            // Only the first error of a load is handled. LoadingStateChanged stays attached, so
            // completion still runs.
            Browser.LoadError -= OnBrowserLoadError;

            // hide error if plugin loads and launches logic before window shows up,
            // it will instead be shown in the transparent login window of CheckoutLock
            if (Application.StartupInProgress)
            {
                return;
            }

            // Only a lost connection and failed name resolution produce a message; any other error
            // code is ignored.
            switch (e.ErrorCode)
            {
                case CefErrorCode.InternetDisconnected:
                case CefErrorCode.NameNotResolved:
            Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
            Application.Logger.Information("Settings page did not load: no internet connection available.");
            Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Visualizer);
                    break;
            }
        }

        // button refresh ---------------

        public void RefreshButtonClicked()
        {
            // has visualization workflow initialized?
            if (Application.VisualisationManager != null)
            {
                // Refresh always passes load true, so it reloads even when the manager reports
                // IsLoaded.
                Visualize(load: true);
            }
        }

        // button highlight ---------------

        public void HighlightButtonClicked(bool toggled)
        {
            if (toggled)
            {
                Application.VisualisationManager.VisualisationMode = VisualisationMode.Manual;
            }
            else
            {
                Application.VisualisationManager.VisualisationMode = VisualisationMode.None;
            }

            // Load is requested only while nothing is loaded; an already loaded state is reused
            // and only the mode changes.
            Visualize(load: !Application.VisualisationManager.IsLoaded);
        }

        public void SetHighLightButtonToggleState(bool toggled)
        {
            // Unlike HighlightButtonClicked, this also sets the button in the page, keeping both
            // sides in step. On page load it runs with true: Manual mode plus a first Visualize.
            Browser.ExecuteScriptAsync("setHighlightButtonToggleState", toggled);

            if (toggled)
            {
                Application.VisualisationManager.VisualisationMode = VisualisationMode.Manual;
            }
            else
            {
                Application.VisualisationManager.VisualisationMode = VisualisationMode.None;
            }

            Visualize(load: !Application.VisualisationManager.IsLoaded);
        }

        // switches -----------------

        public void ControlPanelStateChanged(string jsonState)
        {
            // has visualization workflow initialized?
            if (Application.VisualisationManager != null)
            {
                // The three flags from the page overwrite the manager's values before Visualize
                // builds its request from them.
                var state = JsonConvert.DeserializeObject<ChromiumControlState>(jsonState);

                Application.VisualisationManager.Select = state.Select;
                Application.VisualisationManager.Isolate = state.Isolate;
                Application.VisualisationManager.Zoom = state.Zoom;

                Visualize(load: !Application.VisualisationManager.IsLoaded);
            }
        }

        public void SetControlPaneState(ChromiumControlState state)
        {
            // has visualization workflow initialized?
            if (Application.VisualisationManager != null)
            {
                // This sends the state to the page and the manager but does not call Visualize.
                // The new flags take effect on the next Visualize.
                Browser.ExecuteScriptAsync("setControlState", JsonConvert.SerializeObject(state, SerializerSettings));

                Application.VisualisationManager.Select = state.Select;
                Application.VisualisationManager.Isolate = state.Isolate;
                Application.VisualisationManager.Zoom = state.Zoom;
            }
        }

        // table -----------------

        public void SetColorGroupsTableData()
        {
            // has visualization workflow initialized?
            if (Application.VisualisationManager != null)
            {
                // Nothing is sent while the workflow is uninitialized, so the table stays as it
                // was.
                var json = JsonConvert.SerializeObject(Application.VisualisationManager.VisualisationGroups, SerializerSettings);
                Browser.ExecuteScriptAsync("setColorGroupsTableData", json);
            }
        }

        public void ColorGroupsTableSelectionChanged(string jsonElements)
        {
            // has visualization workflow initialized?
            if (Application.VisualisationManager != null)
            {
                var ebkpItems = JsonConvert.DeserializeObject<List<ChromiumEbkpItem>>(jsonElements);
                // Only each row's EbkpCode is kept; for example, rows with codes C1 and C2 give
                // the list C1, C2, which replaces the previous selection.
                SelectedEbkpCodes = ebkpItems.Select(p => p.EbkpCode).ToList();
                Application.VisualisationManager.SetSelection(SelectedEbkpCodes, false);

                Visualize(load: !Application.VisualisationManager.IsLoaded);
            }
        }


        public void Visualize(bool load)
        {
            // The request is a snapshot of the manager's current flags, mode and groups, taken at
            // call time.
            VisualizationEventHandler.Configure(new VisualizationRequest
            {
                Load = load,
                Select = Application.VisualisationManager.Select,
                Isolate = Application.VisualisationManager.Isolate,
                Zoom = Application.VisualisationManager.Zoom,
                VisualisationMode = Application.VisualisationManager.VisualisationMode,
                SelectedGroups = Application.VisualisationManager.SelectedVisualisationGroups,
                SelectedEbkpCodes = SelectedEbkpCodes
            });

            // Configure has to run before Raise so the raised event's handler receives this
            // request.
            Application.VisualizationEvent.Raise();

            // focus revit since toolbar window will be focused
            // uses windows api
            Application.FocusRevit();
        }
    }
}
