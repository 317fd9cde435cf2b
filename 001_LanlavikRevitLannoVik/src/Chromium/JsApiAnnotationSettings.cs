/*
 * Drives the annotation settings page. LoadPageData builds a catalog list from the service's
 * entries and sends it to the page once loading completes. Page callbacks then record the chosen
 * catalog and the exclusion checkbox in SelectedAnnotationCatalog and ExcludeNotAnnotated. Both
 * launch buttons rely on that state. They copy the chosen catalog into the service's selected
 * properties and request the custom mapping. They then configure the annotator launch handler with
 * a selection type and raise its event. Selection lookups only work after LoadPageData has filled
 * AvailableAnnotationCatalogs.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CefSharp;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services;
using Newtonsoft.Json;

using Resources.Strings;
#endregion

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiAnnotationSettings : JsApiBase
    {
        #region Properties
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.AnnotationSettingsPage;
        /// <summary>
        /// Stays null until CatalogSelectComboboxSelectionChanged finds a matching name, and both
        /// launch buttons stop with a warning while it is null.
        /// </summary>
        public JsonAnnotationCatalog SelectedAnnotationCatalog { get; set; }
        /// <summary>
        /// Cleared and rebuilt on every LoadPageData call, so a selection is only found among
        /// entries from the latest build.
        /// </summary>
        public List<JsonAnnotationCatalog> AvailableAnnotationCatalogs { get; set; } = new List<JsonAnnotationCatalog>();
        /// <summary>
        /// Only the page checkbox callback sets this. When true, the buttons pick the "only not
        /// annotated" selection types.
        /// </summary>
        public bool ExcludeNotAnnotated { get; set; }
        #endregion

        #region Constructors
        public JsApiAnnotationSettings(Components.ChromiumDockablePane dockablePane, string namespaceName)
            : base(dockablePane, namespaceName) { }
        public JsApiAnnotationSettings(Components.ChromiumWindow window, string namespaceName)
            : base(window, namespaceName) { }
        #endregion

        #region Event handlers
        /// <summary>
        /// Runs once, after the page finishes loading, then detaches both handlers and sends the
        /// catalog list.
        /// </summary>
        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                return;
            }

            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;

            SetCatalogSelectComboboxData();
        }

        /// <summary>
        /// Detaches on the first error of any code. It stays quiet during startup and reports only
        /// the two connectivity codes.
        /// </summary>
        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            Browser.LoadError -= OnBrowserLoadError;

            if (Application.StartupInProgress)
            {
                return;
            }

            if (e.ErrorCode == CefErrorCode.InternetDisconnected || e.ErrorCode == CefErrorCode.NameNotResolved)
            {
                Application.Logger.Information(TextResources.StringTable.긭긿());
                Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Annotator);
            }
        }
        #endregion

        #region JavaScript callbacks
        /// <summary>
        /// Adds one catalog per service whose latest version and that version's latest revision
        /// both exist, and skips the others. For example, a service whose GetLatest() returns null
        /// never appears on the page. IsSelected only flags the entry whose Name equals serviceName
        /// for the page, and SelectedAnnotationCatalog is not set here.
        /// </summary>
        public void LoadPageData(string serviceName = null)
        {
            AvailableAnnotationCatalogs.Clear();

            foreach (var item in Application.LanlavikService.Services)
            {
                // The outer GetLatest() supplies VersionYear, and its own GetLatest() supplies
                // Number, RevisionDate and Format, so both levels must be non-null before the
                // fields are read.
                if (item.GetLatest() is null || item.GetLatest().GetLatest() is null)
                {
                    continue;
                }

                var jsonCatalog = new JsonAnnotationCatalog()
                {
                    Name = item.Name,
                    DisplayName = item.Name,
                    VersionYear = item.GetLatest()?.VersionYear,
                    Revision = item.GetLatest().GetLatest().Number,
                    RevisionDate = item.GetLatest().GetLatest().RevisionDate,
                    Format = item.GetLatest().GetLatest().Format,
                    IsSelected = item.Name == serviceName,
                };

                AvailableAnnotationCatalogs.Add(jsonCatalog);
            }

            // The handlers are attached only after the list is complete, so
            // SetCatalogSelectComboboxData sends the full list once loading ends.
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;

            LoadPage(Target);
        }

        /// <summary>
        /// Serialises the whole list, including each entry's IsSelected flag, and passes it to a
        /// page-side script function.
        /// </summary>
        public void SetCatalogSelectComboboxData()
        {
            var json = JsonConvert.SerializeObject(AvailableAnnotationCatalogs, SerializerSettings);

            Browser.ExecuteScriptAsync(TextResources.StringTable.긭깡(), json);
        }

        /// <summary>
        /// Matches the page's catalog against AvailableAnnotationCatalogs by Name only, so other
        /// fields sent by the page are ignored. If no name matches, the selection becomes null. If
        /// the deserialised value fails NotNull(), the previous selection is kept.
        /// </summary>
        public void CatalogSelectComboboxSelectionChanged(string json)
        {
            var catalog = JsonConvert.DeserializeObject<JsonAnnotationCatalog>(json);

            if (catalog.NotNull())
            {
                SelectedAnnotationCatalog = AvailableAnnotationCatalogs.FirstOrDefault(p => p.Name == catalog.Name);
            }
        }

        /// <summary>
        /// Only updates the page checkbox. ExcludeNotAnnotated changes only when the page reports
        /// the change back.
        /// </summary>
        public void SetExcludeAnnotatedCheckboxState(bool state)
        {
            Browser.ExecuteScriptAsync(TextResources.StringTable.긭귳(), state);
        }

        public void ExcludeAnnotatedCheckboxStateChanged(bool state)
        {
            ExcludeNotAnnotated = state;
        }

        /// <summary>
        /// Blocks the UI for the whole operation, and every exit path unblocks it before any
        /// message is shown. A Forbidden mapping response also closes the annotator pane.
        /// </summary>
        public void ButtonSelectAllClicked()
        {
            try
            {
                Application.Logger.Information(TextResources.StringTable.긭귬());

                Application.BlockUI();

                if (SelectedAnnotationCatalog is null)
                {
                    // Unblocking happens before the early return, otherwise the UI would stay
                    // blocked.
                    Application.UnblockUI();
                    Application.ShowWarning(TranslationManager.MessageNoServiceSelected, MessageSender.Login);
                    return;
                }

                Application.LanlavikService.SelectedServiceName = SelectedAnnotationCatalog.Name;
                Application.LanlavikService.SelectedVersionYear = SelectedAnnotationCatalog.VersionYear;
                Application.LanlavikService.SelectedRevisionNumber = $"{SelectedAnnotationCatalog.Revision}";
                // Joins the revision date, a string-table separator and the revision number. For
                // example, revision 3 gives the date text, then the separator, then "3".
                Application.LanlavikService.SelectedRevisionDate = $"{SelectedAnnotationCatalog.RevisionDate}{TextResources.StringTable.귵()}{SelectedAnnotationCatalog.Revision}";
                Application.LanlavikService.SelectedRevisionFormat = SelectedAnnotationCatalog.Format;

                // The mapping request follows the five assignments above, so the service has the
                // chosen catalog in place when the request runs.
                var response = Application.LanlavikService.GetCustomMapping();

                if (!response.Success)
                {
                    Application.UnblockUI();
                    response.ShowError();

                    // After the error is shown, an HTTP 403 response closes the annotator pane
                    // through TerminateDockablePane.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        TerminateDockablePane();
                    }

                    return;
                }

                // The checkbox state selects between the current-view-all and
                // current-view-only-not-annotated types.
                if (ExcludeNotAnnotated)
                {
                    EventHandlers.LaunchAnnotatorEventHandler.Configure(SelectedAnnotationCatalog, SelectionType.CurrentViewOnlyNotAnnotated);
                }
                else
                {
                    EventHandlers.LaunchAnnotatorEventHandler.Configure(SelectedAnnotationCatalog, SelectionType.CurrentViewAll);
                }

                // The UI is unblocked before the launch event is raised and Revit takes focus.
                Application.UnblockUI();
                Application.LaunchAnnotatorEvent.Raise();
                Application.FocusRevit();
            }
            catch (Exception exception)
            {
                // The exception path unblocks too. The message falls back to a string-table value
                // when the translation is null.
                Application.UnblockUI();
                Application.Logger.Error(exception, TextResources.StringTable.긭긴());
                Application.ShowError(TranslationManager.MessageUnableToLaunchEbkpAnnotator ?? TextResources.StringTable.귲긖(), MessageSender.Annotator);
            }
        }

        /// <summary>
        /// Follows the same steps as ButtonSelectAllClicked, but without blocking the UI and
        /// without special handling of Forbidden. It uses the user-selection types.
        /// </summary>
        public void ButtonCustomSelectionClicked()
        {
            try
            {
                Application.Logger.Information(TextResources.StringTable.긭긶());

                if (SelectedAnnotationCatalog is null)
                {
                    Application.ShowWarning(TranslationManager.MessageNoServiceSelected, MessageSender.Annotator);
                    return;
                }

                Application.LanlavikService.SelectedServiceName = SelectedAnnotationCatalog.Name;
                Application.LanlavikService.SelectedVersionYear = SelectedAnnotationCatalog.VersionYear;
                Application.LanlavikService.SelectedRevisionNumber = $"{SelectedAnnotationCatalog.Revision}";
                Application.LanlavikService.SelectedRevisionDate = $"{SelectedAnnotationCatalog.RevisionDate}{TextResources.StringTable.귵()}{SelectedAnnotationCatalog.Revision}";
                Application.LanlavikService.SelectedRevisionFormat = SelectedAnnotationCatalog.Format;

                var response = Application.LanlavikService.GetCustomMapping();

                if (!response.Success)
                {
                    response.ShowError();
                    return;
                }

                if (ExcludeNotAnnotated)
                {
                    EventHandlers.LaunchAnnotatorEventHandler.Configure(SelectedAnnotationCatalog, SelectionType.UserSelectionOnlyNotAnnotated);
                }
                else
                {
                    EventHandlers.LaunchAnnotatorEventHandler.Configure(SelectedAnnotationCatalog, SelectionType.UserSelection);
                }

                Application.LaunchAnnotatorEvent.Raise();
                Application.FocusRevit();
            }
            catch (Exception ex)
            {
                Application.Logger.Error(ex, TextResources.StringTable.긭긍());
                Application.ShowError(TranslationManager.MessageUnableToLaunchEbkpAnnotator ?? TextResources.StringTable.귲긖(), MessageSender.Annotator);
            }
        }

        /// <summary>
        /// Only asks for confirmation, passing the message, the sender and a string-table value.
        /// </summary>
        public void ButtonClearAnnotationsClicked()
        {
            Application.ShowConfirmation(TranslationManager.MessageClearAnnotationsConfirmation, MessageSender.Annotator, TextResources.StringTable.귱깙());
        }

        public void ButtonModelCheckerClicked()
        {
        }

        /// <summary>
        /// The pane handler is configured with the annotator pane before the event is raised, so
        /// the handler knows which pane to close.
        /// </summary>
        public void TerminateDockablePane()
        {
            EventHandlers.TerminateDockablePaneEventHandler.Configure(Application.AnnotatorDockablePane);
            Application.TerminateDockablePaneEvent.Raise();
        }
        #endregion
    }
}
