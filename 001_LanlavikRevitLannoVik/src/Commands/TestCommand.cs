/*
 * A Revit command that only stores the application, the active UI document and its document in
 * properties, and returns Succeeded without doing anything else.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Lanlavik.Revit.LannoVik.Commands
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class TestCommand : IExternalCommand
    {
        public UIApplication UIApplication { get; private set; }
        public UIDocument UIDocument { get; private set; }
        public Document Document { get; private set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication = commandData.Application;
            UIDocument = UIApplication.ActiveUIDocument;
            Document = UIApplication.ActiveUIDocument.Document;

            return Result.Succeeded;
        }
    }
}
