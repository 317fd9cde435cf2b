/*
 * Checks the selection filter used when picking elements. After the classification parameters are
 * created, a wall passes both the element and the reference check, while a level and a furniture
 * instance are refused. With the not-annotated-only flag, the wall stays pickable until every
 * classification parameter holds a value.
 */
using Autodesk.Revit.DB;
using Lanlavik.Revit.LannoVik.Filters;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class PickSelectionFilterTests
{
    [Fact]
    public void AllowsAnnotatableElementsAndRefusesLevelsAndElementsWithoutParameters()
    {
        var model = new RevitModel();
        Application.CreateLanlavikParameters(model.Document);
        // The furniture category is added only after CreateLanlavikParameters ran, so this
        // instance carries none of the classification parameters.
        Element furniture = model.Document.AddElement(new FamilyInstance(), model.Document.AddCategory(BuiltInCategory.OST_Furniture, "Furniture"));
        var filter = new PickSelectionFilter(model.Document, false);

        Assert.True(filter.AllowElement(model.Wall));
        Assert.True(filter.AllowReference(new Reference(model.Wall), null));
        Assert.False(filter.AllowElement(model.Level));
        Assert.False(filter.AllowElement(furniture));
    }

    [Fact]
    public void NotAnnotatedOnlyRefusesFullyAnnotatedElements()
    {
        var model = new RevitModel();
        Application.CreateLanlavikParameters(model.Document);
        // Every parameter except the revision date gets a value, so the wall is not yet fully
        // annotated.
        foreach (string name in RevitModel.ParameterNames.Where(p => p != Constants.LanlavikRevisionDateParameterName))
        {
            model.Wall.LookupParameter(name).Set("x");
        }

        var notAnnotatedOnly = new PickSelectionFilter(model.Document, true);
        Assert.True(notAnnotatedOnly.AllowElement(model.Wall));
        // Filling the last parameter is what makes the not-annotated-only filter refuse the wall.
        model.Wall.LookupParameter(Constants.LanlavikRevisionDateParameterName).Set("2020-01-01");
        Assert.False(notAnnotatedOnly.AllowElement(model.Wall));
        // With the flag false, the same fully annotated wall is still allowed.
        Assert.True(new PickSelectionFilter(model.Document, false).AllowElement(model.Wall));
    }
}
