/*
 * Verifies that CreateLanlavikParameters binds six classification parameters as instance-bound
 * text parameters in the Data group. It also checks that a repeated call adds nothing while all
 * categories are bound, but acts again once a new model category appears. The static
 * LanlavikParameterDefinitions list records what a call produced, so the test clears it to observe
 * the next call.
 */
using Autodesk.Revit.DB;
using Lanlavik.Revit.LannoVik.Db;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class ProjectParameterTests
{
    [Fact]
    public void CreatesTheSixClassificationParametersOnTheModelCategories()
    {
        var model = new RevitModel();

        Application.CreateLanlavikParameters(model.Document);

        List<ProjectParameter> parameters = model.Document.GetProjectParameters();
        // Both name lists are sorted, so creation order does not matter.
        Assert.Equal(RevitModel.ParameterNames.OrderBy(p => p), parameters.Select(p => p.Name).OrderBy(p => p));
        Assert.All(parameters, p =>
        {
            Assert.True(p.IsInstanceBound);
            Assert.True(p.Definition.GetDataType() == SpecTypeId.String.Text);
            Assert.True(p.Definition.GetGroupTypeId() == GroupTypeId.Data);
        });
    }

    [Fact]
    public void CreatesNothingWhenPresentAndRebindsWhenACategoryIsMissing()
    {
        var model = new RevitModel();
        Application.CreateLanlavikParameters(model.Document);

        Application.LanlavikParameterDefinitions.Clear();
        Application.CreateLanlavikParameters(model.Document);
        // Empty after the second call means nothing was created for categories that already had
        // the parameters.
        Assert.Empty(Application.LanlavikParameterDefinitions);

        Category floors = model.Document.AddCategory(BuiltInCategory.OST_Floors, "Floors");
        Element floor = model.Document.AddElement(new Floor(), floors);
        // Floors did not exist when the parameters were first created, so a floor has no service
        // parameter yet.
        Assert.Null(floor.LookupParameter(Constants.LanlavikServiceParameterName));
        Application.CreateLanlavikParameters(model.Document);
        Assert.Equal(6, Application.LanlavikParameterDefinitions.Count);
        Assert.NotNull(floor.LookupParameter(Constants.LanlavikServiceParameterName));
        // The call yields six definitions again, yet the project still has six parameters, so the
        // new category joins the existing bindings instead of duplicating them.
        Assert.Equal(6, model.Document.GetProjectParameters().Count);
    }
}
