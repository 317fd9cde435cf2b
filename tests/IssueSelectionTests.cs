/*
 * Checks that IfcElementSelectEventHandler selects Revit elements for validation issues:
 * PreValidation items name an element id, and PostValidation items name an IFC GlobalId. The test
 * exports the model and pulls the wall's GlobalId out of the IFC text.
 */
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class IssueSelectionTests
{
    private static ICollection<ElementId> SelectIssues(RevitModel model, string itemType, string itemId)
    {
        IfcElementSelectEventHandler.Configure(itemType, new List<string> { itemId });
        new IfcElementSelectEventHandler().Execute(model.UIApplication);
        return model.UIDocument.Selection.GetElementIds();
    }

    [Fact]
    public void ResolverSelectsPreExportIssuesByElementIdAndPostExportIssuesByIfcGlobalId()
    {
        var model = new RevitModel();
        string fileName = $"model-{Guid.NewGuid():N}.ifc";
        model.Document.Export(Path.GetTempPath(), fileName, new IFCExportOptions());
        string exported = File.ReadAllText(Path.Combine(Path.GetTempPath(), fileName));
        // The pattern finds the IFCBUILDINGELEMENTPROXY record whose attributes end with the
        // wall's element id, and captures its first attribute, the GlobalId.
        string globalId = Regex.Match(exported, $@"IFCBUILDINGELEMENTPROXY\('([^']+)',.*'{model.Wall.Id.IntegerValue}',\$\);").Groups[1].Value;

        Assert.Equal(new[] { model.Wall.Id }, SelectIssues(model, "PreValidation", model.Wall.Id.IntegerValue.ToString()));
        // Clearing the selection keeps the second check from passing on the first one's result.
        model.UIDocument.Selection.SetElementIds(new List<ElementId>());
        Assert.Equal(new[] { model.Wall.Id }, SelectIssues(model, "PostValidation", globalId));
    }
}
