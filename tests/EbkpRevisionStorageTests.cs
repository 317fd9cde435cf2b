/*
 * Checks that AnnotationManager stores the selected catalog revision on the model, reads it back
 * as a JsonAnnotationCatalog, and clears it again. A fresh model reads as null, both before
 * storing and after clearing.
 */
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
        var manager = new AnnotationManager(model.Document, model.UIDocument, SelectedCatalog.Catalog, SelectionType.CurrentViewAll);

        Assert.Null(manager.RetrieveEbkpRevisionFromModel());
        manager.StoreEbkpRevisionToModel();

        JsonAnnotationCatalog read = manager.RetrieveEbkpRevisionFromModel();
        // The expected values are those of SelectedCatalog.Catalog, which the manager was given.
        Assert.Equal(("eBKP-H", "2020", 2, "2020-01-01", Constants.Ebkp_FLCS2020), (read.Name, read.VersionYear, read.Revision, read.RevisionDate, read.Format));

        manager.ClearEbkpRevisionFromModel();
        Assert.Null(manager.RetrieveEbkpRevisionFromModel());
    }
}
