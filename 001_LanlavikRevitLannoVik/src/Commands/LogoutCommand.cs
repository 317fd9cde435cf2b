/*
 * A Revit command that logs out through the login window's JsApiCommon, but only while
 * IsAuthenticated is true. It returns Succeeded in both cases.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TortaDex.Revit.Logging;
using Serilog;
using static Lanlavik.Revit.LannoVik.Application;

namespace Lanlavik.Revit.LannoVik.Commands
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class LogoutCommand : IExternalCommand
    {
        public UIApplication UIApplication { get; private set; }
        public UIDocument UIDocument { get; private set; }
        public Document Document { get; private set; }
        public static ILogger Logger { get; private set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Logger = Logging.CreateContextLogger<LogoutCommand>();
            UIApplication = commandData.Application;
            UIDocument = UIApplication.ActiveUIDocument;
            Document = UIApplication.ActiveUIDocument.Document;

            // When not authenticated, nothing is logged or done, and the command still reports
            // success.
            if (IsAuthenticated)
            {
                Logger.Information("Logout command executed authenticated.");
                LoginWindow.JsApiCommon.Logout();
            }

            return Result.Succeeded;
        }
    }
}
