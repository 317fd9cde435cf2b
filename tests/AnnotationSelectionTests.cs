/*
 * Checks which elements AnnotationManager.GetSelection picks for each selection type. View
 * selections are compared by element id and in order.
 */
using Autodesk.Revit.DB;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class AnnotationSelectionTests
{
    private static IList<Element> Select(RevitModel model, SelectionType selectionType)
    {
        return new AnnotationManager(model.Document, model.UIDocument, null, selectionType).GetSelection();
    }

    [Fact]
    public void ViewSelectionTakesTheAnnotatableElementsOfTheView()
    {
        var model = new RevitModel();
        Application.CreateLanlavikParameters(model.Document);
        Wall annotated = model.Document.AddElement(new Wall(), model.Walls, model.WallType.Id);
        // Setting every Lanlavik parameter marks this wall as annotated, so only the not-annotated
        // view selection leaves it out.
        foreach (string name in RevitModel.ParameterNames)
        {
            annotated.LookupParameter(name).Set("x");
        }

        Assert.Equal(new[] { model.Wall.Id, annotated.Id }, Select(model, SelectionType.CurrentViewAll).Select(p => p.Id));
        Assert.Equal(new[] { model.Wall.Id }, Select(model, SelectionType.CurrentViewOnlyNotAnnotated).Select(p => p.Id));
    }

    [Fact]
    public void CancelledUserSelectionTakesNothing()
    {
        var model = new RevitModel();
        Application.CreateLanlavikParameters(model.Document);

        // A cancelled pick yields null, not an empty list.
        Assert.Null(Select(model, SelectionType.UserSelection));
    }
}
