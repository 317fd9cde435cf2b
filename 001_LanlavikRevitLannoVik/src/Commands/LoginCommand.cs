/*
 * A Revit command that records the current application and document, shows the login window, and
 * loads either the pre-login page or the login page, depending on UsePreLogin. It always returns
 * Succeeded.
 */
using System.Windows;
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
    public class LoginCommand : IExternalCommand
    {
        public UIApplication UIApplication { get; private set; }
        public UIDocument UIDocument { get; private set; }
        public Document Document { get; private set; }
        public static ILogger Logger { get; private set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Logger = Logging.CreateContextLogger<LoginCommand>();
            UIApplication = commandData.Application;
            UIDocument = UIApplication.ActiveUIDocument;
            Document = UIApplication.ActiveUIDocument.Document;

            Logger.Information("Login command executed.");

            // The window is shown and activated before its page data is requested.
            LoginWindow.ShowAndActivate();
            // UsePreLogin comes from the statically imported Application and decides which page
            // the login window loads.
            if (UsePreLogin)
            {
                LoginWindow.JsApiPreLogin.LoadPageData();
            }
            else
            {
                LoginWindow.JsApiCommon.LoadPageData(Chromium.ChromiumPageTarget.LoginPage);
            }

            return Result.Succeeded;
        }
    }
}
