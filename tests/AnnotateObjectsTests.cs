/*
 * Checks that annotating an element type writes the chosen eBKP entry into the Lanlavik parameters
 * of every registered instance of that type, while annotating a single instance rewrites only that
 * instance. The test builds two walls of one type, creates the parameters, selects a catalog
 * service, and sets up the annotation event and 3D view before any button is pressed. Each press
 * goes through PressAndRun, so the parameters are read only after the pending event has run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Services;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class AnnotateObjectsTests
{
    // OnStartup creates the external events but needs WPF, so the tests create the annotation event as it does.
    private class AnnotatorStartup : Application
    {
        public static void SetupAnnotateObjectsEvent()
        {
            AnnotateObjectsHandler = new AnnotateObjectsEventHandler();
            AnnotateObjectsEvent = ExternalEvent.Create(AnnotateObjectsHandler);
        }
    }

    // An annotate button raises the event and then reaches Revit's window and the annotator pane, which do not exist
    // here; Revit then runs the raised event, whose handler writes the parameters before it updates the pane.
    private static void PressAndRun(RevitModel model, Action annotateButton)
    {
        // Record.Exception swallows the expected failure, so the test goes on to run the event,
        // and the parameter asserts decide the outcome.
        Record.Exception(annotateButton);
        Record.Exception(() => ExternalEvent.RunPending(model.UIApplication));
    }

    private static string[] ReadParameters(Element element)
    {
        // Values come back in ParameterNames order, which the expected arrays below follow.
        return RevitModel.ParameterNames.Select(p => element.LookupParameter(p).AsString()).ToArray();
    }

    [Fact]
    public void TypeAnnotationWritesEveryInstanceAndInstanceAnnotationWritesOne()
    {
        var model = new RevitModel();
        Application.CreateLanlavikParameters(model.Document);
        Wall other = model.Document.AddElement(new Wall(), model.Walls, model.WallType.Id);
        LanlavikService service = SelectedCatalog.Select();
        AnnotatorStartup.SetupAnnotateObjectsEvent();
        Application.Annotator3DView = model.UIDocument.CreateAndActivateAnnotation3DView();

        var manager = new AnnotationManager(model.Document, model.UIDocument, SelectedCatalog.Catalog, SelectionType.CurrentViewAll);
        var type = new ElementTypeInfo(model.WallType, service);
        ElementInstanceInfo wall = type.RegisterInstance(model.Wall);
        type.RegisterInstance(other);
        // Entry copies the code, formatted code and description from a position, and asks the
        // service for the category by the unformatted code.
        LanlavikCatalogEntryInfo Entry(LanlavikPositionInfo position) => new()
        {
            EbkpCode = position.EbkpCode, EbkpCodeFormatted = position.EbkpCodeFormatted, Description = position.Description,
            Category = service.GetLanlavikCategoryParameterValue(position.EbkpCode)
        };

        PressAndRun(model, () => type.Annotate(manager, Entry(SelectedCatalog.Level4)));

        string[] annotated = { "eBKP-H", "C Konstruktion Gebäude", "C02.01.01", "Außenwände tragend", "2020", service.SelectedRevisionDate };
        Assert.Equal(annotated, ReadParameters(model.Wall));
        Assert.Equal(annotated, ReadParameters(other));
        Assert.True(wall.IsAnnotated);

        var outerWall = new LanlavikPositionInfo { EbkpCode = "C.2.1.2", EbkpCodeFormatted = "C02.01.02", Description = "Außenwände nicht tragend" };
        PressAndRun(model, () => wall.Annotate(manager, Entry(outerWall)));

        // The slice 2..4 takes indices 2 and 3, the formatted code and description, the only
        // values that differ between the two entries; the other wall keeps the type annotation.
        Assert.Equal(new[] { "C02.01.02", "Außenwände nicht tragend" }, ReadParameters(model.Wall)[2..4]);
        Assert.Equal(annotated, ReadParameters(other));
    }
}
