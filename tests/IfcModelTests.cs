/*
 * Exercises the IFC side: IfcModelReader must be opened, loaded and closed before its results are
 * read, IfcExportManager.PostExportUpdate rewrites an exported file in place, and
 * IfcModelValidator runs the eBKP rule against a chosen revision. The reader and export tests work
 * on a fresh temp copy of the sample, so the file under data stays as it is.
 */
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.ModelChecker;
using Lanlavik.Revit.LannoVik.ModelChecker.Model;
using Lanlavik.Revit.LannoVik.ModelChecker.Rules;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class IfcModelTests
{
    private static string CopyOfSample()
    {
        // A GUID in N format (32 hex digits, no dashes) gives every copy its own name.
        string path = Path.Combine(Path.GetTempPath(), $"ebkp-{Guid.NewGuid():N}.ifc");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "ebkp-sample.ifc"), path);
        return path;
    }

    [Fact]
    public void ReaderCollectsObjectsWithInstanceAndTypePropertySetsAndTheirClassification()
    {
        var reader = new IfcModelReader(CopyOfSample());
        reader.Open();
        reader.LoadProjectInfo();
        reader.LoadPropertySets();
        reader.Close();

        Assert.Equal("Sample project", reader.Project.Name.Value.ToString());
        // Property sets are keyed by GlobalId, and the keys are sorted so the result does not
        // depend on load order.
        Assert.Equal(new[] { "2O2Fr$t4X7Zf8NOew3FLOH", "2O2Fr$t4X7Zf8NOew3FLOJ" }, reader.PropertySets.Keys.OrderBy(p => p));
        GenericIfcInstance wall = reader.PropertySets.GetIfcInstances().Single(p => p.GlobalId == "2O2Fr$t4X7Zf8NOew3FLOH");
        // Type and instance property sets are read through the same lookup on the instance.
        Assert.Equal("C02.01.01", wall.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Name"));
        Assert.Equal("Außenwände tragend", wall.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Reference_Name"));
        Assert.Equal("true", wall.GetPropertySetValue("Pset_WallCommon", "IsExternal"));
        Assert.Equal("C02.01.01", wall.GetPropertySetValue("Base Attributes", "EBKP-Node"));
        Assert.Equal("https://www.ebkp.example/ebkp", wall.GetPropertySetValue("Base Attributes", "EBKP-Source"));
        Assert.Equal("101", wall.GetPropertySetValue("Base Attributes", "Tag"));

        GenericIfcInstance typedOnly = reader.PropertySets.GetIfcInstances().Single(p => p.GlobalId == "2O2Fr$t4X7Zf8NOew3FLOJ");
        Assert.Equal("true", typedOnly.GetPropertySetValue("Pset_WallCommon", "IsExternal"));
        Assert.Equal("UTILITY", typedOnly.GetPropertySetValue("Base Attributes", "EBKP-Node"));
    }

    [Fact]
    public void PostExportUpdateDatesUndatedEbkpClassificationsAndNamesTheirReferences()
    {
        var model = new RevitModel();
        var manager = new IfcExportManager(model.Document, model.UIDocument) { ExportTemporaryFileName = CopyOfSample() };
        // The map is keyed by formatted code, and the first item of its tuple is the name expected
        // on the reference below.
        manager.EbkpMap["C02.01.01"] = new Tuple<string, string>("Außenwände tragend", "C Konstruktion Gebäude");

        Assert.True(manager.PostExportUpdate());

        var reader = new IfcModelReader(manager.ExportTemporaryFileName);
        reader.Open();
        var classifications = reader.LoadClassifications();
        var references = reader.LoadClassificationReferences();
        reader.Close();
        // Only eBKP-H is redated to the manager's RevisionDate; eBKP-T already had an edition date
        // of 1.1.2020 and keeps it.
        var updated = classifications.Single(p => p.Name == "EBKP eBKP-H").EditionDate;
        var kept = classifications.Single(p => p.Name == "EBKP eBKP-T").EditionDate;
        Assert.Equal((manager.RevisionDate.Day, manager.RevisionDate.Month, manager.RevisionDate.Year),
            ((int)updated.DayComponent, (int)updated.MonthComponent, (int)updated.YearComponent));
        Assert.Equal((1, 1, 2020), ((int)kept.DayComponent, (int)kept.MonthComponent, (int)kept.YearComponent));
        Assert.Equal("Außenwände tragend", references.Single(p => p.ItemReference == "C02.01.01").Name.ToString());
        // I01.02.01 is absent from EbkpMap, and its reference is expected to read Sanitary.
        Assert.Equal("Sanitary", references.Single(p => p.ItemReference == "I01.02.01").Name.ToString());
    }

    [Fact]
    public void EbkpRuleFailsTheObjectWhoseCodeIsNotInTheSelectedRevision()
    {
        // The rule checks codes against the selected catalog, which Select sets up.
        SelectedCatalog.Select();
        var validator = new IfcModelValidator(new IfcModelCheckerOptions
        {
            InputFile = Path.Combine(AppContext.BaseDirectory, "data", "ebkp-check.ifc"),
            ServiceName = "eBKP-H", VersionYear = "2020", Revision = 2, RevisionDate = new DateTime(2020, 1, 1), RevisionFormat = Constants.Ebkp_FLCS2020
        });
        validator.LoadIfcModel();
        validator.RegisterRule(new EbkpRule(validator));

        validator.Validate();

        // Results are keyed by the rule's name.
        IfcValidationResult result = validator.Results["LanlavikRulesEbkp"];
        GenericIfcInstance unknown = Assert.Single(result.ProblematicInstances);
        Assert.Equal("2O2Fr$t4X7Zf8NOew3FLOJ", unknown.GlobalId);
        Assert.Equal(new[] { Constants.EbkpClassificationName }, unknown.Errors.Select(p => p.Item1));
        Assert.Empty(validator.IfcInstances.Single(p => p.GlobalId == "2O2Fr$t4X7Zf8NOew3FLOH").Errors);
        // One failing object out of two gives 50.
        Assert.Equal(50, result.PercentValue);

        // A second run still reports one failure, so results are rebuilt rather than appended.
        validator.Validate();
        Assert.Single(validator.Results["LanlavikRulesEbkp"].ProblematicInstances);
    }
}
