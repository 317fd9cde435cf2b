// Stand-in for the Revit API: views with the elements they show, temporary isolation and per-element graphic
// overrides; colours and fill patterns.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum TemporaryViewMode
{
    RevealHiddenElements, TemporaryHideIsolate
}

public enum ViewFamily
{
    Invalid, ThreeDimensional
}

public enum FillPatternTarget
{
    Drafting = 0, Model = 1
}

public class View : Element
{
    private readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
    private HashSet<ElementId> isolated;

    // Stand-in: the elements this view shows; null shows every model element of the document.
    public ICollection<ElementId> ShownElementIds { get; set; }

    internal static bool IsModelElement(Element e) => e.Category != null && !(e is ElementType || e is View || e is ProjectInfo);

    // What a collector on this view sees: the shown elements, narrowed by a temporary isolation.
    internal IEnumerable<Element> VisibleElements()
    {
        IEnumerable<Element> elements = ShownElementIds == null
            ? Document.Elements.Where(IsModelElement)
            : Document.Elements.Where(e => ShownElementIds.Contains(e.Id));
        return isolated == null ? elements : elements.Where(e => isolated.Contains(e.Id));
    }

    public bool IsTemporaryHideIsolateActive() => isolated != null;

    public void IsolateElementsTemporary(ICollection<ElementId> elementIds) =>
        isolated = new HashSet<ElementId>(elementIds.Where(id => id != ElementId.InvalidElementId));

    public void DisableTemporaryViewMode(TemporaryViewMode mode)
    {
        // Only TemporaryHideIsolate is handled; RevealHiddenElements is ignored here, whereas
        // Revit turns the reveal-hidden-elements mode off.
        if (mode == TemporaryViewMode.TemporaryHideIsolate)
        {
            isolated = null;
        }
    }

    public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
    {
        overrides.TryGetValue(elementId, out OverrideGraphicSettings old);
        overrides[elementId] = overrideGraphicSettings;
        Document?.Changed(() => overrides[elementId] = old ?? new OverrideGraphicSettings());
    }

    public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
        overrides.TryGetValue(elementId, out OverrideGraphicSettings settings) ? settings : new OverrideGraphicSettings();
}

public class View3D : View
{
    public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
    {
        if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.ThreeDimensional)
        {
            throw new ArgumentException("viewFamilyTypeId is not a 3D view family type.");
        }
        View3D view = document.AddElement(new View3D(), null, viewFamilyTypeId);
        view.Name = "3D View " + view.Id;
        return view;
    }
}

public class ViewFamilyType : ElementType
{
    public ViewFamily ViewFamily { get; set; }
}

public class Color
{
    public Color(byte red, byte green, byte blue)
    {
        Red = red;
        Green = green;
        Blue = blue;
    }

    public byte Red { get; set; }

    public byte Green { get; set; }

    public byte Blue { get; set; }
}

public class OverrideGraphicSettings
{
    public Color ProjectionLineColor { get; private set; }

    public int ProjectionLineWeight { get; private set; } = -1;

    public Color SurfaceForegroundPatternColor { get; private set; }

    public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

    public Color SurfaceBackgroundPatternColor { get; private set; }

    public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

    public int Transparency { get; private set; }

    private OverrideGraphicSettings Set(Action set)
    {
        set();
        return this;
    }

    public OverrideGraphicSettings SetProjectionLineColor(Color color) => Set(() => ProjectionLineColor = color);

    public OverrideGraphicSettings SetProjectionLineWeight(int weight) => Set(() => ProjectionLineWeight = weight);

    public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) => Set(() => SurfaceForegroundPatternColor = color);

    public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId) => Set(() => SurfaceForegroundPatternId = fillPatternId);

    public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) => Set(() => SurfaceBackgroundPatternColor = color);

    public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId fillPatternId) => Set(() => SurfaceBackgroundPatternId = fillPatternId);

    /// <summary>
    /// Any value is stored here; Revit rejects a transparency outside 0 to 100.
    /// </summary>
    public OverrideGraphicSettings SetSurfaceTransparency(int transparency) => Set(() => Transparency = transparency);
}

public class FillPatternElement : Element
{
    // Stand-in: the target of the element's fill pattern.
    public FillPatternTarget Target { get; set; }

    public static FillPatternElement GetFillPatternElementByName(Document doc, FillPatternTarget target, string name) =>
        doc.Elements.OfType<FillPatternElement>().FirstOrDefault(p => p.Target == target && p.Name == name);
}
