using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class EbkpRevisionStorageTests
{
    [Fact]
    public void StoresReadsAndClearsTheRevisionOnTheProjectInformation()
    {
        var model = new RevitModel();
        var catalog = new JsonAnnotationCatalog { Name = "eBKP-H", VersionYear = "2020", Revision = 2, RevisionDate = "2020-01-01", Format = Constants.Ebkp_FLCS2020 };
        var manager = new AnnotationManager(model.Document, model.UIDocument, catalog, SelectionType.CurrentViewAll);

        Assert.Null(manager.RetrieveEbkpRevisionFromModel());
        manager.StoreEbkpRevisionToModel();

        JsonAnnotationCatalog read = manager.RetrieveEbkpRevisionFromModel();
        Assert.Equal(("eBKP-H", "2020", 2, "2020-01-01", Constants.Ebkp_FLCS2020), (read.Name, read.VersionYear, read.Revision, read.RevisionDate, read.Format));

        manager.ClearEbkpRevisionFromModel();
        Assert.Null(manager.RetrieveEbkpRevisionFromModel());
    }
}
