using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TortaDex.Revit.Logging;
using Serilog;

namespace Lanlavik.Revit.LannoVik.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class AnnotateCommand : IExternalCommand
    {
        public UIApplication UIApplication { get; private set; }
        public UIDocument UIDocument { get; private set; }
        public static Document Document { get; protected set; }
        public static ILogger Logger { get; private set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Logger = Logging.CreateContextLogger<AnnotateCommand>();
            UIApplication = commandData.Application;
            UIDocument = UIApplication.ActiveUIDocument;
            Document = UIApplication.ActiveUIDocument.Document;

            try
            {
                if (Application.LanlavikService.CurrentUser.License.IsNull())
                {
                    Logger.Information("Annotator refused: no license.");
                    Application.ShowError(TranslationManager.MessageLicenseMissing, MessageSender.Annotator);
                    Application.UpdateToolbarButtons();
                    return Result.Cancelled;
                }

                Application.CreateLanlavikParameters(Document);

                var response = Application.LanlavikService.GetServices();
                if (!response.Success)
                {
                    response.ShowError();
                    return Result.Failed;
                }

                Application.Annotator3DView = UIDocument.CreateAndActivateAnnotation3DView();
                if (Application.Annotator3DView.IsNull())
                {
                    Application.ShowError(TranslationManager.MessageUnableToSwitch3DViewForObserve, MessageSender.Annotator);
                    return Result.Failed;
                }

                Application.AnnotatorDockablePane.JsApiAnnotationSettings.LoadPageData(Application.LanlavikService.SelectedServiceName);
                Application.AnnotatorDockablePane.Show();
                Application.AnnotatorDockablePane.Focus();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Unable to launch the annotator.");
                Application.ShowError(TranslationManager.MessageUnableToLaunchEbkpAnnotator, MessageSender.Annotator);
            }

            return Result.Succeeded;
        }
    }
}
