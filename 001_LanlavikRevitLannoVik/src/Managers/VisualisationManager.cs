/*
 * Builds colour groups from the active view's elements and applies them as per-element graphic
 * overrides. Load reads the model's classification revision, fetches the level 4 positions for it,
 * collects the elements that carry all five classification parameters, groups them by their code
 * string and gives each group a description and an evenly spaced hue. Colorize then writes either
 * those colours or empty overrides to the view in one transaction, depending on VisualisationMode.
 * Load must therefore run first, and the mode must be set before Colorize. SetSelection,
 * RestoreView and Reset change only manager state and the dockable pane; the view's colours change
 * only in Colorize.
 */
namespace Lanlavik.Revit.LannoVik.Managers;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Model;
using Model.UI;
using Serilog;

/// <summary>
/// Manager that handles the visualisation
/// </summary>
public class VisualisationManager
{
    /// <summary>
    /// Current logger instance
    /// </summary>
    public ILogger Logger { get; private set; }
    /// <summary>
    /// Currently active document in Revit
    /// </summary>
    public Document Document { get; private set; }
    /// <summary>
    /// Currently active ui document in Revit
    /// </summary>
    public UIDocument UIDocument { get; private set; }
    /// <summary>
    /// Currently active view in Revit
    /// </summary>
    public View ActiveView { get; private set; }
    /// <summary>
    /// Visualisation mode
    /// </summary>
    public VisualisationMode VisualisationMode { get; set; }
    /// <summary>
    /// List that holds the elements inside of the selected view
    /// </summary>
    public List<ElementId> ViewElementIds { get; private set; }
    /// <summary>
    /// List of supported annotatable system types
    /// </summary>
    public Dictionary<string, string> AnnotatableSystemTypes { get; private set; }
    /// <summary>
    /// Current GridView Type index
    /// </summary>
    public int CurrentTypeIndex { get; private set; }
    /// <summary>
    /// Visualisation groups
    /// </summary>
    public List<EbkpCodeVisualisationGroup> VisualisationGroups { get; private set; } = [];
    /// <summary>
    /// Selected visualisation groups
    /// </summary>
    public List<EbkpCodeVisualisationGroup> SelectedVisualisationGroups { get; private set; } = [];
    /// <summary>
    /// Determines if the selection should isolate the view
    /// </summary>
    public bool Isolate { get; set; }
    /// <summary>
    /// Determines if the selection should select the affected elements
    /// </summary>
    public bool Select { get; set; }
    /// <summary>
    /// Determines if the view should zoom to the affected elements
    /// </summary>
    public bool Zoom { get; set; }
    /// <summary>
    /// Determines if there is a active coloration for the affected elements
    /// </summary>
    public bool IsColored { get; set; }
    /// <summary>
    /// Determines if the data for the visualisation groups is loaded
    /// </summary>
    public bool IsLoaded { get; set; }
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="document">The current active document</param>
    /// <param name="activeView">The current active view</param>
    public VisualisationManager(Document document, UIDocument uiDocument, View activeView)
    {
        // The logger is a context logger typed to this class. Colorize and element collection use
        // Document.ActiveView, not the ActiveView value stored here.
        Logger = TortaDex.Revit.Logging.Logging.CreateContextLogger<VisualisationManager>();
        Document = document;
        UIDocument = uiDocument;
        ActiveView = activeView;
    }
    /// <summary>
    /// Loads the data for the visualisation groups
    /// </summary>
    /// <returns>Loaded or not</returns>
    public bool Load()
    {
        // Cleared first so that a failed or aborted load reports the manager as not loaded; it
        // becomes true again only after every group is built.
        IsLoaded = false;

        Logger.Information(Strings.LogLoadVisualisationManager, Document.PathName);

        //get all visualisation groups in the Revit model
        VisualisationGroups.Clear();

        CurrentTypeIndex = 0;
        // The UI stays blocked for the whole load; every path unblocks it before leaving.
        Application.BlockUI();
        try
        {
            // prepare the annotation manager
            if (Application.AnnotationManager.IsNull())
            {
                // The annotation manager is created once and reused on later loads. It is built
                // for all elements of the current view and is the source of the model's revision
                // below.
                Application.AttachAnnotatorManager(new Managers.AnnotationManager(Document, UIDocument, null, SelectionType.CurrentViewAll));
            }

            //1 retrieve the ebkp revision from the model
            JsonAnnotationCatalog ebkpRevision = Application.AnnotationManager.RetrieveEbkpRevisionFromModel();
            // Without a stored revision no code can be resolved, so the load ends with false and
            // IsLoaded stays false.
            if (ebkpRevision.IsNull())
            {
                Application.Logger.Error(Strings.ErrorNoEbkpRevision);
                Application.ShowError(TranslationManager.MessageCannotDetermineEbkpRevision, MessageSender.Visualizer);
                Application.UnblockUI();
                return false;
            }

            // The revision's name, year, number and format are set on the service right before the
            // level 4 positions are requested; the revision number is stored as text.
            Application.LanlavikService.SelectedServiceName = ebkpRevision.Name;
            Application.LanlavikService.SelectedVersionYear = ebkpRevision.VersionYear;
            Application.LanlavikService.SelectedRevisionNumber = ebkpRevision.Revision.ToString();
            Application.LanlavikService.SelectedRevisionFormat = ebkpRevision.Format;

            //2 retrieve all level  positions eBKP codes
            var apiResult = Application.LanlavikService.GetLevel4Positions();
            // On failure the load stops with false; the position list is what supplies the group
            // descriptions further down.
            if (!apiResult.Success)
            {
                Application.Logger.Error(Strings.ErrorNoLevel4Positions);
                Application.ShowError(TranslationManager.MessageUnableToLoadLevel4Positions, MessageSender.Visualizer);
                Application.UnblockUI();
                return false;
            }

            //3 query all elements and filter by lanlavik parameters
            List<IGrouping<string, Tuple<Element, string>>> groupedElements = GetAllElementsInView()
                .GroupBy(p => p.Item2 ?? string.Empty)
                .ToList();

            //4 generate the colors for the visualisation groups based upon the distinct ebkp codes
            List<Color> availableColors = this.GenerateColorSchema(groupedElements.Count);
            
            //5 create the visualisation groups and assign the elements to it
            int colorIndex = 0;
            // Groups are walked in ascending key order, and colorIndex advances once per group, so
            // each code takes its own colour from a list sized to the group count. With four codes
            // the hues are 0, 0.25, 0.5 and 0.75, and the first code in sort order gets the red
            // one; the empty key of unset and empty codes sorts first.
            foreach (var group in groupedElements.OrderBy(p => p.Key))
            {
                //5.1 create or get the visualisation group
                string groupEbkpCode = group.Key;
                string groupEbkpDescription = string.Empty;
                // A null or empty code, which AsString gives for an unset parameter, is shown
                // under the missing-annotation label instead of a code.
                if (groupEbkpCode.IsNullOrEmpty())
                {
                    groupEbkpCode = TranslationManager.LabelAnnotationMissing;
                    groupEbkpDescription = TranslationManager.LabelAnnotationMissingDescription;
                }
                else
                {
                    // The description is matched on the formatted code; a code absent from the
                    // level 4 list gets the unknown-description label rather than failing.
                    LanlavikPositionInfo? position = Application.LanlavikService.Level4Positions.FirstOrDefault(p => p.EbkpCodeFormatted == group.Key);
                    if (position.NotNull())
                        groupEbkpDescription = position.Description;
                    else
                        groupEbkpDescription = TranslationManager.LabelEbkpDescriptionUnknown;
                }

                // The list was cleared above and grouping keys are distinct, so this normally
                // finds nothing and a new group is created with the next colour.
                var visualisationGroup = VisualisationGroups.FirstOrDefault(p => p.EbkpCode == group.Key);
                if (visualisationGroup is null)
                {
                    visualisationGroup = new EbkpCodeVisualisationGroup()
                    {
                        EbkpCode = groupEbkpCode,
                        EbkpDescription = groupEbkpDescription,
                        Color = availableColors[colorIndex]
                    };
                    VisualisationGroups.Add(visualisationGroup);
                }

                foreach (var element in group)
                {
                    // An element holds a single code, so it lands in one group only; this check
                    // keeps each group free of duplicate element ids.
                    var visualisationElement = 
                        visualisationGroup.VisualisationElements.FirstOrDefault(p => p.Element.Id == element.Item1.Id);
                    if (visualisationElement.IsNull())
                    {
                        // The stored original settings are an empty OverrideGraphicSettings, so
                        // restoring clears the element's overrides in the view instead of
                        // reapplying earlier ones. The colour settings are derived from the group
                        // colour.
                        visualisationElement = new VisualisationElement()
                        {
                            Element = element.Item1,
                            OriginalGraphicSettings = new OverrideGraphicSettings(),
                        };
                        visualisationElement.CreateVisualisationGraphicSettings(visualisationGroup.Color);
                        visualisationGroup.VisualisationElements.Add(visualisationElement);
                    }
                }
                colorIndex++;
            }

            //6 clear the selection        
            SelectedVisualisationGroups.Clear();
            // The selection is cleared only after a complete build, and IsLoaded is set last, so
            // it is true only when every step succeeded.
            Application.UnblockUI();
            IsLoaded = true;

        }
        catch (Exception ex)
        {
            // The error is logged and the UI unblocked before the exception is rethrown to the
            // caller; IsLoaded stays false.
            Logger.Error(ex, Strings.ErrorLoadVisualisationManager);
            Application.UnblockUI();
            throw;
        }
        return true;
    }
    /// <summary>
    /// Set a changed document
    /// </summary>
    /// <param name="document">The active document</param>
    /// <param name="uiDocument">The active ui document</param>
    public void SetDocument(Document document, UIDocument uiDocument)
    {
        // Only the document handles change; groups, selection and ActiveView keep their earlier
        // values until the next Load.
        Document = document;
        UIDocument = uiDocument;
    }
    /// <summary>
    /// Sets the current selection on the items
    /// </summary>
    /// <param name="ebkpCodes">The list with eBKP codes to select</param>
    /// <param name="source">For manual selected visualisation elements, the parameter has to be set to true - otherwise it would reset the manual selection and would run into an infinite loop</param>
    public void SetSelection(List<string> ebkpCodes, bool source = false)
    {
        // The selected list is replaced by every group whose code appears in ebkpCodes. Codes
        // without a group are ignored, and an empty list clears the selection.
        SelectedVisualisationGroups = [.. VisualisationGroups.Where(p => ebkpCodes.Contains(p.EbkpCode))];

        // IsSelected is set to true here only when source is true, and groups left out of the list
        // keep their current flag.
        if (source)
        {
            foreach(var visGroup in VisualisationGroups.Where(p => ebkpCodes.Contains(p.EbkpCode)))
            {
                visGroup.IsSelected = true;
            }
        }
    }
    /// <summary>
    /// Clears the selection of all elements
    /// </summary>
    public void ClearSelection()
        => UIDocument.Selection.SetElementIds([ElementId.InvalidElementId]);
    /// <summary>
    /// Colorizes elements based on their property value states
    /// </summary>
    public void Colorize()
    {
        // IsColored ends true only if at least one element received colour overrides; with no
        // groups, or in None mode, it stays false.
        IsColored = false;
        using Transaction t = new(Document);
        // One transaction covers every element, so all overrides are committed together; its name
        // tells whether colours are applied or removed.
        t.Start(this.VisualisationMode is VisualisationMode.None ? Strings.TransactionRestoreOriginalColorization : Strings.TransactionColorizeElements);

        foreach (var visGroup in VisualisationGroups)
        {
            foreach (var element in visGroup.VisualisationElements)
            {
                switch (this.VisualisationMode)
                {
                    case VisualisationMode.None:
                        // None writes the empty original settings, which removes the colour from
                        // the element in the active view.
                        this.Document.ActiveView.SetElementOverrides(element.Element.Id, element.OriginalGraphicSettings);
                        break;
                    // Manual and SlideShow write the same colour settings here.
                    case VisualisationMode.Manual:
                    case VisualisationMode.SlideShow:
                        this.Document.ActiveView.SetElementOverrides(element.Element.Id, element.VisualisationGraphicSettings);
                        IsColored = true;
                        break;
                }
            }
        }
        t.Commit();
    }
    /// <summary>
    /// Restores the original view to show all elements
    /// </summary>
    public void RestoreView()
    {
        // Only the flags, the mode and the visualizer pane change; element colours stay in the
        // view until Colorize runs with the None mode.
        Isolate = false;
        Zoom = false;
        this.VisualisationMode = VisualisationMode.None;
        Application.VisualizerDockablePane.JsApiVisualizer.Visualize(false);
    }
    /// <summary>
    /// Resets the manager
    /// </summary>
    public void Reset()
    {
        // Reset does nothing beyond RestoreView.
        this.RestoreView();
    }
    /// <summary>
    /// Gets all elements in the active view
    /// </summary>
    /// <returns></returns>
    private IList<Tuple<Element, string>> GetAllElementsInView()
    {
        // The supported type table is refreshed on every collection. Its keys are .NET class names
        // of element types, compared below with type.GetType().Name.
        AnnotatableSystemTypes = Document.GetAnnotatableSystemTypes();

        Document.ClearIsolationMode();

        // The collector is scoped to the active view's id, so elements outside that view are never
        // considered.
        IList<Element> allElements = new FilteredElementCollector(Document, Document.ActiveView.Id).ToElements();
        IList<Tuple<Element, string>> elementsWithEbkp = [];
        
        foreach (Element element in allElements)
        {
            // An element without a type gives an invalid type id, for which GetElement returns
            // null, so such an element can pass the test below only as a DirectShape.
            ElementId elementTypeId = element.GetTypeId();
            Element type = Document.GetElement(elementTypeId);

            // Levels are skipped even when they carry the parameters.
            if (element.Category.NotNull() && element.IsCategoryOf(BuiltInCategory.OST_Levels))
            {
                continue;
            }

            // Because && binds tighter than ||, an element qualifies in two cases. One is when its
            // type is an ElementType whose class name is in the table. The other is when it is a
            // DirectShape, whatever its type.
            if (type is ElementType && AnnotatableSystemTypes.ContainsKey(type.GetType().Name) || element is DirectShape)
            {
                Parameter lanlavikParameterService = element.GetLanlavikParameterByDefinition(Constants.LanlavikServiceParameterName);
                Parameter lanlavikParameterCategory = element.GetLanlavikParameterByDefinition(Constants.LanlavikCategoryParameterName);
                Parameter lanlavikParameterVersion = element.GetLanlavikParameterByDefinition(Constants.LanlavikVersionYearParameterName);
                Parameter lanlavikParameterRevision = element.GetLanlavikParameterByDefinition(Constants.LanlavikRevisionDateParameterName);
                Parameter lanlavikParameterEbkpCode = element.GetLanlavikParameterByDefinition(Constants.LanlavikEbkpCodeParameterName);
                
                // An element counts only if all five classification parameters exist. The code is
                // read as text and may be null or empty, which Load turns into the
                // missing-annotation group.
                if (lanlavikParameterService is not null &&
                    lanlavikParameterCategory is not null &&
                    lanlavikParameterVersion is not null &&
                    lanlavikParameterRevision is not null &&
                    lanlavikParameterEbkpCode is not null)
                {
                    elementsWithEbkp.Add(new Tuple<Element, string>(element, lanlavikParameterEbkpCode.AsString()));
                }
            }
        }
        return elementsWithEbkp;
    }
    /// <summary>
    /// Generates the desired colors based upon the steps (groups) as parameter
    /// </summary>
    /// <param name="steps">Amount of steps</param>
    /// <returns>Returns a list of colors with the desired count</returns>
    private List<Color> GenerateColorSchema(int steps)
    {
        var colorSchema = new List<Color>();
        // This gives one hue per step across the full circle; for steps = 4 the hues are 0, 0.25,
        // 0.5 and 0.75. With steps = 0 the step is infinite, so the loop still runs once and
        // returns a single red colour.
        double hueStep = 1.0 / steps;

        for (double hue = 0; hue < 1.0; hue += hueStep)
        {
            // Saturation and lightness are fixed at 0.5, so the colours differ only by hue.
            Color color = HslToRgb(hue, 0.5, 0.5);
            colorSchema.Add(color);
        }

        return colorSchema;
    }
    /// <summary>
    /// Converts from HSL color to RGB
    /// </summary>
    /// <param name="h">Hue</param>
    /// <param name="sl">Saturation</param>
    /// <param name="l">Luminance</param>
    /// <returns>A color</returns>
    private Color HslToRgb(double h, double sl, double l)
    {
        double v;
        double r = l;
        double g = l;
        double b = l;

        // v is the largest channel value; for l = 0.5 and sl = 0.5 it is 0.75.
        v = (l <= 0.5) ? (l * (1.0 + sl)) : (l + sl - l * sl);
        if (v > 0)
        {
            // m is the smallest channel value, 2l − v, which is 0.25 for the fixed inputs.
            double m = l + l - v;
            double sv = (v - m) / v;
            h *= 6.0;
            // The scaled hue picks one of six sectors, and fract is the position inside it. Hue
            // 0.25 gives h = 1.5, sector 1 and fract 0.5, so vsf = 0.75 × (0.5 / 0.75) × 0.5 =
            // 0.25 and mid2 = 0.5.
            int sextant = (int)h;
            double fract = h - sextant;
            double vsf = v * sv * fract;
            double mid1 = m + vsf;
            double mid2 = v - vsf;

            // Each sector fixes one channel at v and one at m and moves the third between them;
            // sector 1 yields r = 0.5, g = 0.75, b = 0.25. Hues below 1 never reach sector 6.
            switch (sextant)
            {
                case 0: r = v; g = mid1; b = m; break;
                case 1: r = mid2; g = v; b = m; break;
                case 2: r = m; g = v; b = mid1; break;
                case 3: r = m; g = mid2; b = v; break;
                case 4: r = mid1; g = m; b = v; break;
                case 5: r = v; g = m; b = mid2; break;
            }
        }
        // Channels are scaled to 0–255 and rounded to the nearest byte, with ties to even. The
        // sector 1 example gives (128, 191, 64), and hue 0 gives (191, 64, 64).
        return new Color(Convert.ToByte(r * 255), Convert.ToByte(g * 255), Convert.ToByte(b * 255));
    }
}
