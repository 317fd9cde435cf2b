using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

// The add-in keeps its state in static members (as Revit runs one add-in instance), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lanlavik.Revit.LannoVik.Tests;

// A small project on the Revit stand-in: walls with a wall type, a level, and an active 3D view.
public class RevitModel
{
    public static readonly string[] ParameterNames =
    {
        Constants.LanlavikServiceParameterName, Constants.LanlavikCategoryParameterName, Constants.LanlavikEbkpCodeParameterName,
        Constants.LanlavikEbkpDescriptionParameterName, Constants.LanlavikVersionYearParameterName, Constants.LanlavikRevisionDateParameterName
    };

    public Document Document { get; }
    public UIApplication UIApplication { get; }
    public UIDocument UIDocument { get; }
    public Category Walls { get; }
    public WallType WallType { get; }
    public Wall Wall { get; }
    public Element Level { get; }

    static RevitModel()
    {
        // The add-in logs through Application.Logger, which OnStartup sets up first.
        new Application().SetupLogging("Autodesk Revit 2024");
    }

    public RevitModel()
    {
        Document = new Document("Model", new RevitApplication(LanguageType.German, "Autodesk Revit 2024", "24.0.4.427", "2024"));
        Walls = Document.AddCategory(BuiltInCategory.OST_Walls, "Walls");
        Category levels = Document.AddCategory(BuiltInCategory.OST_Levels, "Levels", CategoryType.Annotation);
        WallType = Document.AddElement(new WallType { Name = "Exterior 300" }, Walls);
        Wall = Document.AddElement(new Wall(), Walls, WallType.Id);
        Level = Document.AddElement(new Level { Name = "Level 1" }, levels);
        var viewType = Document.AddElement(new ViewFamilyType { ViewFamily = ViewFamily.ThreeDimensional });
        View3D view = View3D.CreateIsometric(Document, viewType.Id);
        UIApplication = new UIApplication(Document);
        UIDocument = UIApplication.ActiveUIDocument;
        UIDocument.ActiveView = view;
    }
}
