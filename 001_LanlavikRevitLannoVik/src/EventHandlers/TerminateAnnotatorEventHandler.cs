/*
 * Shuts down the annotator UI. Execute empties the selection by setting it to InvalidElementId
 * only, restores the original 3D view, closes the position selector dialog if it is open, and
 * finally hides the annotator pane.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;
using JetBrains.Annotations;
using Serilog;
using Document = Autodesk.Revit.DB.Document;

namespace Lanlavik.Revit.LannoVik.EventHandlers;

/// <summary>
/// Terminate annotator
/// </summary>
[Transaction(TransactionMode.Manual)]
public class TerminateAnnotatorEventHandler : IExternalEventHandler  
{
    public UIDocument UIDocument { get; private set; }
    public Document Document { get; private set; }
    public static ILogger? Logger { get; private set; }

    /// <summary>
    /// Each run recreates the logger and reads the active document, so the handler acts on
    /// whichever document is active when Revit calls it.
    /// </summary>
    public void Execute([NotNull] UIApplication app)
    {
        Logger = Logging.CreateContextLogger<TerminateAnnotatorEventHandler>();

        UIDocument = app.ActiveUIDocument;
	    Document = UIDocument.Document;

        // Clear selection
        UIDocument.Selection.SetElementIds(new[] { ElementId.InvalidElementId });
        UIDocument.RestoreOriginal3DView();

        // The dialog is closed with false passed to TerminateDialog before the pane is hidden, so
        // no position dialog stays open on its own.
        if (Application.AnnotatorDockablePane.JsApiAnnotator.PositionSelectorWindowOpen)
        {
	        Application.AnnotatorDockablePane.JsApiAnnotator.GetPositionSelectorWindow().JsApiPositionDialog.TerminateDialog(false);
        }
        Application.AnnotatorDockablePane.Hide();

        Logger.Information("Terminating annotator");
    }
    public string GetName()
    {
        return nameof(TerminateAnnotatorEventHandler);
    }
}
