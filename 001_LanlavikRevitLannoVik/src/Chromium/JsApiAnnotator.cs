/*
 * Bridges the annotator web page and the annotation workflow: C# pushes element, group and
 * suggestion data to the page as camel-cased JSON through named script functions. The page calls
 * back the public methods here on navigation, selection and button clicks, and these mostly
 * forward to Application.AnnotationManager. SelectedCatalogEntry is the state the callbacks share.
 * The suggestions table data, the table's selection callback and the custom position dialog set
 * it, and it is read when an element or a group is annotated. The position selector dialog runs on
 * its own STA thread with its own dispatcher, and PositionSelectorWindowOpen keeps a second one
 * from opening while it is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Properties;
using Lanlavik.Revit.LannoVik.Services.Responses;
using CefSharp;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Chromium;

/// <summary>
/// Created either for the annotator dock pane or for a standalone window, and reaches the rest of
/// the add-in through the static Application members.
/// </summary>
public class JsApiAnnotator : JsApiBase
{
    /// <summary>
    /// Last created position selector dialog; it is assigned on the dialog's own thread and
    /// returned by GetPositionSelectorWindow.
    /// </summary>
    private ChromiumWindow positionSelectorWindow;

    /// <summary>
    /// Set before the dialog thread starts and cleared when the dialog closes or its thread cannot
    /// be started.
    /// </summary>
    public bool PositionSelectorWindowOpen { get; private set; }

    public bool EbkpGuideWindowOpen { get; private set; }

    /// <summary>
    /// Entry used by both annotate buttons; null until the suggestions table fills it or the user
    /// picks one.
    /// </summary>
    public LanlavikCatalogEntryInfo SelectedCatalogEntry { get; private set; }

    public ChromiumPageTarget Target { get; } = ChromiumPageTarget.AnnotatorPage;

    public JsApiAnnotator(ChromiumDockablePane dockablePane, string namespaceName)
        : base(dockablePane, namespaceName)
    {
    }

    public JsApiAnnotator(ChromiumWindow window, string namespaceName)
        : base(window, namespaceName)
    {
    }

    /// <summary>
    /// Hooks the load handlers before navigation starts so that both the end of loading and an
    /// early error are caught; each handler detaches itself, so the first render runs once per
    /// call.
    /// </summary>
    public void LoadPageData()
    {
        Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
        Browser.LoadError += OnBrowserLoadError;
        LoadPage(Target);
    }

    private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
    {
        // Loading-state events also fire when loading begins; only the transition to not loading
        // is acted on.
        if (e.IsLoading)
            return;
        
        DockablePane.Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
        Browser.LoadError -= OnBrowserLoadError;
        // The first render happens only after the page has finished loading, so the script
        // functions the render calls exist in the page.
        Application.AnnotationManager.FirstRender();
    }

    private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
    {
        // Detaches on the first error, so later errors for this load are not reported.
        Browser.LoadError -= OnBrowserLoadError;
        // Errors during application startup are ignored, and only a missing connection or an
        // unresolved host name is shown to the user; all other error codes are dropped.
        if (Application.StartupInProgress)
            return;

        switch (e.ErrorCode)
        {
            case CefErrorCode.InternetDisconnected:
            case CefErrorCode.NameNotResolved:
                Application.Logger.Information("Annotator: No internet connection");
                Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Annotator); 
                break;
        }
    }

    public void SetAnnotationProgress(int percent)
    {
        // The integer is passed as a script argument unchanged; no range is enforced here.
        Browser.ExecuteScriptAsync("setAnnotationProgress", percent);
    }

    /// <summary>
    /// Builds the single-element view: text fields pass through FormatValue, while count, id and
    /// position are sent as numbers, the count being the number of instances of the element's
    /// parent type.
    /// </summary>
    public void SetElementSectionViewData(ElementInstanceInfo instance)
    {
        var data = new JsonElementSectionData
        {
            ElementName = Application.AnnotationManager.FormatValue(instance.InstanceName),
            ServiceName = Application.AnnotationManager.FormatValue(instance.LanlavikElementServiceName),
            VersionYear = Application.AnnotationManager.FormatValue(instance.LanlavikElementVersionYear),
            RevisionDate = Application.AnnotationManager.FormatValue(instance.LanlavikElementRevisionDate),
            EbkpCategory = Application.AnnotationManager.FormatValue(instance.LanlavikElementCategory),
            EbkpCode = Application.AnnotationManager.FormatValue(instance.LanlavikElementEbkpCode),
            EbkpDescription = Application.AnnotationManager.FormatValue(instance.LanlavikElementEbkpDescription),
            ElementCount = instance.Parent.Instances.Count,
            ElementID = instance.ElementId.IntegerValue,
            ElementPosition = Application.AnnotationManager.GetInstanceIndex(),
            RevisionNumber = Constants.PluginRevisionNumber
        };

        var elementJson = JsonConvert.SerializeObject(data, SerializerSettings);
        // The payload goes to the page as one camel-cased JSON string, so ElementCount arrives as
        // elementCount.
        DockablePane.Browser.ExecuteScriptAsync("setElementSectionViewData", elementJson);
    }

    public void ElementSectionNavigatedPrevious()
    {
        Application.AnnotationManager.SelectPreviousInstance();
    }

    public void ElementSectionNavigatedNext()
    {
        // Moving on is refused while the current instance is unannotated; a confirmation tagged
        // AbortNextInstance is shown instead and the selection stays where it is.
        if (!Application.AnnotationManager.CurrentInstance.IsAnnotated)
        {
            Application.ShowConfirmation(TranslationManager.MessageCurrentInstanceNotAnnotated, MessageSender.Annotator, "AbortNextInstance");
            return;
        }
        Application.AnnotationManager.SelectNextInstance();
    }

    public void AnnotateElementButtonClicked()
    {
        // Does nothing unless both a current instance and a selected catalog entry exist.
        if (Application.AnnotationManager.CurrentInstance.NotNull() && SelectedCatalogEntry.NotNull())
        {
            Application.AnnotationManager.CurrentInstance.Annotate(Application.AnnotationManager, SelectedCatalogEntry);
        }
    }

    public void ElementSelectionRefreshButtonClicked()
    {
        Application.AnnotationManager.UpdateInstanceSection();
    }

    /// <summary>
    /// Builds the group view, whose count and position come from the manager's list of types to
    /// annotate rather than from the type itself.
    /// </summary>
    public void SetElementGroupSectionViewData(ElementTypeInfo type)
    {
        var data = new JsonElementGroupSectionData
        {
            GroupCount = Application.AnnotationManager.TypesToAnnotate.Count,
            GroupPosition = Application.AnnotationManager.GetTypeIndex(),
            GroupName = Application.AnnotationManager.FormatValue(type.TypeName),
            ObjectKind = Application.AnnotationManager.FormatValue(type.FamilyDisplayName),
            RevisionNumber = Constants.PluginRevisionNumber
        };

        // When a type's instances carry differing annotations, each shown annotation field reads
        // as the mixed-values label; EbkpDescription is filled only in the other branch.
        if (type.HasMixedAnnotations)
        {
            data.ServiceName = TranslationManager.LabelMixedValues;
            data.VersionYear = TranslationManager.LabelMixedValues;
            data.EbkpCode = TranslationManager.LabelMixedValues;
            data.EbkpCategory = TranslationManager.LabelMixedValues;
            data.RevisionDate = TranslationManager.LabelMixedValues;
        }
        else
        {
            data.ServiceName = Application.AnnotationManager.FormatValue(type.LanlavikElementServiceName);
            data.VersionYear = Application.AnnotationManager.FormatValue(type.LanlavikElementVersionYear);
            data.EbkpCode = Application.AnnotationManager.FormatValue(type.LanlavikElementEbkpCode);
            data.EbkpCategory = Application.AnnotationManager.FormatValue(type.LanlavikElementCategory);
            data.EbkpDescription = Application.AnnotationManager.FormatValue(type.LanlavikElementEbkpDescription);
            data.RevisionDate = Application.AnnotationManager.FormatValue(type.LanlavikElementRevisionDate);
        }

        var groupJson = JsonConvert.SerializeObject(data, SerializerSettings);
        Browser.ExecuteScriptAsync("setElementGroupSectionViewData", groupJson);
    }

    public void ElementGroupSectionNavigatedPrevious()
    {
        Application.AnnotationManager.SelectPreviousType();
    }

    public void ElementGroupSectionNavigatedNext()
    {
        // Same guard as for instances: an unannotated type triggers the AbortNextType confirmation
        // and the type selection is kept.
        if (!Application.AnnotationManager.CurrentType.IsAnnotated)
        {
            Application.ShowConfirmation(TranslationManager.MessageCurrentTypeNotAnnotated, MessageSender.Annotator, "AbortNextType");
            return;
        }
        Application.AnnotationManager.SelectNextType();
    }

    public void AnnotateElementGroupButtonClicked()
    {
        // Annotates the whole current type with the selected entry, and only when both exist.
        if (Application.AnnotationManager.CurrentType.NotNull() && SelectedCatalogEntry.NotNull())
        {
            Application.AnnotationManager.CurrentType.Annotate(Application.AnnotationManager, SelectedCatalogEntry);
        }
    }

    /// <summary>
    /// Set data for the dictionary table directly in the annotator's UI.
    /// </summary>
    /// <param name="list">The collection of available catalog entries.</param>
    public void SetSuggestionsTableData(List<LanlavikCatalogEntryInfo> list, bool forceSelectedPosition)
    {
        // An empty selection defaults to the first entry; with an empty list it stays null.
        if (SelectedCatalogEntry.IsNull() && list.Count > 0)
            SelectedCatalogEntry = list.First();

        // An instance that already has an eBKP code present in the list takes that entry as the
        // selection, unless forceSelectedPosition is true, which keeps the current one. Example:
        // the instance's code matches the third entry and force is false, so the third entry is
        // selected even if the first was chosen before.
        if (Application.AnnotationManager.CurrentInstance.NotNull())
        {
            if (Application.AnnotationManager.CurrentInstance.LanlavikElementEbkpCode.NotNullOrEmpty())
            {
                var found = list.Any(p => p.EbkpCodeFormatted == Application.AnnotationManager.CurrentInstance.LanlavikElementEbkpCode);
                if (found && forceSelectedPosition == false)
                {
                    // Select first existing mapping corresponding to current instance
                    SelectedCatalogEntry = list.First(p => p.EbkpCodeFormatted == Application.AnnotationManager.CurrentInstance.LanlavikElementEbkpCode);
                }
            }
        }

        // Exactly the entry whose raw EbkpCode equals the selection's is flagged IsSelected, while
        // the instance match above compares formatted codes.
        var positions = list.Select(p => new JsonEbkpPosition
        {
            EbkpCode = p.EbkpCode,
            EbkpCodeFormatted = p.EbkpCodeFormatted,
            Description = p.Description,
            Type = p.IsCustomString,
            IsCustom = p.IsCustomMapping,
            IsLast = p.IsLastlyUsed,
            IsSelected = SelectedCatalogEntry.NotNull() && SelectedCatalogEntry.EbkpCode == p.EbkpCode
        }).ToList();

        var positionsJson = JsonConvert.SerializeObject(positions, SerializerSettings);
        Browser.ExecuteScriptAsync("setSuggestionsTableData", positionsJson);
    }

    /// <summary>
    /// Selection has changed in the client's suggestions table
    /// </summary>
    /// <param name="json">The ebkp position in json format</param>
    public void SuggestionsTableSelectionChanged(string json)
    {
        // Receive ebkp position from chromium web browser
        var position = JsonConvert.DeserializeObject<JsonEbkpPosition>(json);
        // Select and use it for annotation
        if (position.NotNull())
        {
            // Matches by EbkpCode against the manager's SuggestedPositions; with no match the
            // selection becomes null and both annotate buttons do nothing.
            SelectedCatalogEntry = Application.AnnotationManager.SuggestedPositions.FirstOrDefault(p => p.EbkpCode == position.EbkpCode);
        }
    }

    /// <summary>
    /// Remove the selected entry from the positions table and delete its mapping
    /// </summary>
    /// <param name="json">The ebkp position in json format</param>
    public void SuggestionsTableRowDeleteButtonClicked(string json)
    {
        var position = JsonConvert.DeserializeObject<JsonEbkpPosition>(json);
        if (position.NotNull())
        {
            // The mapping is deleted through the service first; the local mapping and the table
            // change only when the service reports success, otherwise the response shows its own
            // error.
            var response = Application.LanlavikService.DeleteMapping(Application.AnnotationManager.CurrentType, position.EbkpCode);
            if (response.Success)
            {
                Application.AnnotationManager.RemoveTypeMapping(Application.AnnotationManager.CurrentType, position.EbkpCode);
                Application.AnnotationManager.UpdateAvailableAnnotationsSection(false);
            }
            else
            {
                response.ShowError();
            }
        }
    }

    /// <summary>
    /// Triggered when a help button is clicked in a row of the annotation suggestions table
    /// </summary>
    /// <param name="bookmark">The guide bookmark</param>
    public void SuggestionsTableRowHelpButtonClicked(string bookmark)
    {
        try
        {
            // CheckAccess tells whether this thread owns the guide window's dispatcher; a WPF
            // window may only be touched from that thread, so otherwise the same three steps are
            // run synchronously through Dispatcher.Invoke.
            if (Application.EbkpGuideWindow.CheckAccess())
            {
                Application.EbkpGuideWindow.Show();
                Application.EbkpGuideWindow.Focus();
                Application.EbkpGuideWindow.JsApiEbkpGuide.LoadPageData(bookmark);
            }
            else
            {
                // Show cross-thread
                Application.EbkpGuideWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    Application.EbkpGuideWindow.Show();
                    Application.EbkpGuideWindow.Focus();
                    Application.EbkpGuideWindow.JsApiEbkpGuide.LoadPageData(bookmark);
                }));
            }
        }
        catch (Exception ex)
        {
            // Any failure while showing the guide is logged and not rethrown, so the page call
            // returns normally.
            Application.Logger.Error(ex, "Error opening e-BKP guide window");
        }
    }

    public void SetIsolateCheckboxState(bool state)
    {
        Browser.ExecuteScriptAsync("setIsolateCheckboxState", state);
    }

    public void IsolateCheckboxStateChanged(bool state)
    {
        // Stores the flag and then rebuilds the instance section so that the new isolation setting
        // takes effect.
        Application.AnnotationManager.IsolateInstances = state;
        Application.AnnotationManager.UpdateInstanceSection();
    }

    public void EnlistEbkpPositionButtonClicked()
    {
        // Do not open window twice
        if (PositionSelectorWindowOpen)
            return;

        // Remember that we open the window, before its thread starts, so a second click opens none
        PositionSelectorWindowOpen = true;

        // The dialog needs its own thread because Dispatcher.Run below blocks until that
        // dispatcher is shut down.
        try
        {
            // Open the positions dialog in a new window
            var thread = new System.Threading.Thread(() =>
            {
                // Create the chromium window
                positionSelectorWindow = new ChromiumWindow
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Width = 1000,
                    MinWidth = 1000,
                    Height = 720,
                    MinHeight = 720,
                    Topmost = true,
                };

                // Show it
                positionSelectorWindow.Show();
                // Activate together with Topmost brings the dialog in front of the host
                // application's windows.
                positionSelectorWindow.Activate();

                // Wait until the browser has initialized (Wpf gurus pls excuse my ugly wait loop)
                while (!positionSelectorWindow.Browser.IsInitialized)
                {
                    // Wait 10ms
                    System.Threading.Thread.Sleep(10);
                }

                // Load the page data
                positionSelectorWindow.JsApiPositionDialog.LoadPageData();

                // Runs on the dialog's thread when it closes; when the dialog has left a custom
                // position in ReturnData, the handler turns it into a catalog entry and makes it
                // the current selection.
                positionSelectorWindow.Closed += (sender, e) =>
                {
                    PositionSelectorWindowOpen = false;
                    // End this window's message loop, and with it its thread, once the handler has run
                    positionSelectorWindow.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Background);

                    // Check if user has created and selected a custom position
                    if (!positionSelectorWindow.ReturnData.TryGetValue(JsonReturnDataKey.SelectedCustomPosition, out object value))
                        return;

                    // The stored value is read as a JsonSegmentedPosition; its code is formatted
                    // with the position's own format, and service name, version and revision come
                    // from the service's current selection.
                    var customPosition = value as JsonSegmentedPosition;
                    var catalogEntry = new LanlavikCatalogEntryInfo()
                    {
                        EbkpCode = customPosition.EbkpCode,
                        EbkpCodeFormatted = EbkpCodeHelper.ConvertToFormat(customPosition.EbkpCode, customPosition.Format),
                        IsCustomPosition = customPosition.IsCustom,
                        Category = Application.LanlavikService.GetLanlavikCategoryParameterValue(customPosition.EbkpCode),
                        Description = customPosition.EbkpDescription,
                        ServiceName = Application.LanlavikService.SelectedServiceName,
                        VersionYear = Application.LanlavikService.SelectedVersionYear,
                        RevisionDate = Application.LanlavikService.SelectedRevisionDate,
                        IsCustomMapping = true
                    };
                    // The selection is set on the dock pane's annotator reached through
                    // Application, and the entry is added to the current instance's list before
                    // the suggestions section is refreshed so the new entry is shown.
                    Application.AnnotatorDockablePane.JsApiAnnotator.SelectedCatalogEntry = catalogEntry;
                    Application.AnnotationManager.CurrentInstance.AvailableCatalogEntries.Add(catalogEntry);
                    Application.AnnotationManager.UpdateAvailableAnnotationsSection(true);
                };

                // Start a UI message loop for this window and block this thread until the window is closed.
                System.Windows.Threading.Dispatcher.Run();
            });

            // WPF windows require a single-threaded apartment, and as a background thread it does
            // not keep the process alive on exit.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();

        }
        catch
        {
            // No window was opened, so the next click may open one
            PositionSelectorWindowOpen = false;
        }
    }

    public void FinishButtonClicked()
    {
        // Hands control to the annotation manager to end the annotation session.
        Application.AnnotationManager.Finish();
    }

    /// <summary>
    /// Returns null until a position dialog has been created, and the last one after it closes.
    /// </summary>
    public ChromiumWindow GetPositionSelectorWindow() => positionSelectorWindow;
}
