// Stand-in for the Revit UI API: the selection, with scripted picks in place of the user's.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection;

public enum ObjectType
{
    Nothing, Element
}

public interface ISelectionFilter
{
    bool AllowElement(Element elem);

    bool AllowReference(Reference reference, XYZ position);
}

public class Selection
{
    private List<ElementId> selected = new List<ElementId>();

    // Stand-in: the ids the next PickObjects "picks"; null means the user cancels.
    public IList<ElementId> ScriptedPicks { get; set; }

    public ICollection<ElementId> GetElementIds() => selected.ToList();

    public void SetElementIds(ICollection<ElementId> elementIds) =>
        selected = elementIds.Where(id => id != ElementId.InvalidElementId).Distinct().ToList();

    // Picks go through the filter; without scripted picks the user cancels (System.OperationCanceledException).
    public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter)
    {
        IList<ElementId> picks = ScriptedPicks ?? throw new OperationCanceledException("The user cancelled the operation.");
        ScriptedPicks = null;
        return picks.Select(Document.GetElement).Where(e => e != null && selectionFilter.AllowElement(e)).Select(e => new Reference(e)).ToList();
    }

    internal Document Document { get; set; }
}
