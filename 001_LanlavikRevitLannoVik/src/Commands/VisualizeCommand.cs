/*
 * Opens the visualizer. The command checks for a license and creates the project parameters in the
 * active document. It then ensures a visualization manager exists, resets its loaded flag, loads
 * the page, shows the pane and starts the visualisation. A missing license returns Cancelled. Any
 * exception is logged and shown, yet the command still returns Succeeded.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TortaDex.Revit.Logging;
using Serilog;

using Resources.Strings;

namespace Lanlavik.Revit.LannoVik.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class VisualizeCommand : IExternalCommand
    {
        public UIApplication UIApplication { get; private set; }
        public UIDocument UIDocument { get; private set; }
        /// <summary>
        /// Static, so each run overwrites it and every user of VisualizeCommand.Document sees the
        /// document of the most recent run.
        /// </summary>
        public static Document Document { get; protected set; }
        public static ILogger Logger { get; private set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Logger = Logging.CreateContextLogger<VisualizeCommand>();
            UIApplication = commandData.Application;
            UIDocument = UIApplication.ActiveUIDocument;
            Document = UIApplication.ActiveUIDocument.Document;

            try
            {
                Logger.Information(TextResources.StringTable.귱긅());

                // Without a license, the command shows an error, refreshes the toolbar buttons and
                // returns Cancelled before touching the document.
                if (Application.LanlavikService.CurrentUser.License.IsNull())
                {
                    Logger.Information(TextResources.StringTable.귱깍());
                    Application.ShowError(TranslationManager.MessageLicenseMissing, MessageSender.Visualizer);
                    Application.UpdateToolbarButtons();
                    return Result.Cancelled;
                }
                
                Application.CreateLanlavikParameters(Document);

                // The manager is built only by the first run that finds it null, using that run's
                // document, UI document and active view. Later runs reuse it.
                if (Application.VisualisationManager == null)
                {
                    Application.SetupVisualizationManager(Document, UIDocument, UIDocument.ActiveView);
                }

                // The loaded flag is reset before the page is reloaded and Visualize is called.
                Application.VisualisationManager.IsLoaded = false;
                Application.VisualizerDockablePane.JsApiVisualizer.LoadPageData();

                Application.VisualizerDockablePane.Show();
                Application.VisualizerDockablePane.Focus();

                // Visualisation starts only after the page load has been requested and the pane is
                // shown and focused.
                Application.VisualizerDockablePane.JsApiVisualizer.Visualize(true);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, $"{TextResources.StringTable.긐극()}");
                Application.ShowError(TranslationManager.MessageUnableToLaunchEbkpVisualizer, MessageSender.Visualizer);
            }

            // Also reached after the catch block, so a failed launch still reports Succeeded to
            // Revit.
            return Result.Succeeded;
        }
    }
}
