/*
 * A Revit command that fetches the available languages first and opens the utility pane's settings
 * page only if that request succeeds. On failure it shows the response's error and returns Failed
 * without opening the pane.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;
using static Lanlavik.Revit.LannoVik.Application;

namespace Lanlavik.Revit.LannoVik.Commands
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class SettingsCommand : IExternalCommand
    {
        public UIApplication UIApplication { get; private set; }
        public UIDocument UIDocument { get; private set; }
        public Document Document { get; private set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication = commandData.Application;
            UIDocument = UIApplication.ActiveUIDocument;
            Document = UIApplication.ActiveUIDocument.Document;

            var response = LanlavikService.GetLanguages();

            if (response.Success)
            {
                // Page data is loaded before the pane is shown and focused.
                UtilityDockablePane.JsApiSettings.LoadPageData();
                UtilityDockablePane.Show();
                UtilityDockablePane.Focus();

                return Result.Succeeded;
            }
            else
            {
                response.ShowError();
                return Result.Failed;
            }
        }

    }
}
