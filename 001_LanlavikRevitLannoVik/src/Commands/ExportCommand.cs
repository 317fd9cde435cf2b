using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TortaDex.Revit.Logging;
using Serilog;

namespace Lanlavik.Revit.LannoVik.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class ExportCommand : IExternalCommand
    {
        public UIApplication UIApplication { get; private set; }
        public UIDocument UIDocument { get; private set; }
        public static Document Document { get; protected set; }
        public static ILogger Logger { get; private set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Logger = Logging.CreateContextLogger<ExportCommand>();
            UIApplication = commandData.Application;
            UIDocument = UIApplication.ActiveUIDocument;
            Document = UIApplication.ActiveUIDocument.Document;

            try
            {
                if (Application.LanlavikService.CurrentUser.License.IsNull())
                {
                    Logger.Information("IFC export refused: no license.");
                    Application.ShowError(TranslationManager.MessageLicenseMissing, MessageSender.IfcExport);
                    Application.UpdateToolbarButtons();
                    return Result.Cancelled;
                }

                Application.UtilityDockablePane.JsApiExporter.LoadPageData();
                Application.UtilityDockablePane.Show();
                Application.UtilityDockablePane.Focus();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Unable to open the IFC exporter.");
                Application.ShowError(TranslationManager.MessageIfcExportFailed, MessageSender.IfcExport);
            }

            return Result.Succeeded;
        }
    }
}
