// Stand-in for the Revit UI API: the selection; no user picks here, so picking is cancelled.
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

    public ICollection<ElementId> GetElementIds() => selected.ToList();

    public void SetElementIds(ICollection<ElementId> elementIds) =>
        selected = elementIds.Where(id => id != ElementId.InvalidElementId).Distinct().ToList();

    // Stand-in: no user picks here, so the pick is cancelled as Revit cancels it on Escape.
    public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) =>
        throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user cancelled the operation.");
}
