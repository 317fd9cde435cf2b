/*
 * Starts the annotator for the active document using a catalog and selection type stored
 * beforehand by Configure. Execute builds a new AnnotationManager, attaches it to Application,
 * then stores the Ebkp revision in the model and runs the annotator.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using TortaDex.Revit.Logging;
using JetBrains.Annotations;
using Serilog;
using Document = Autodesk.Revit.DB.Document;
using TemporaryViewMode = Autodesk.Revit.DB.TemporaryViewMode;

namespace Lanlavik.Revit.LannoVik.EventHandlers;

[Transaction(TransactionMode.Manual)]
public class LaunchAnnotatorEventHandler : IExternalEventHandler
{
	public UIDocument UIDocument { get; private set; }
	public Document Document { get; private set; }
	public static JsonAnnotationCatalog? AnnotationCatalog { get; private set; }
	public static SelectionType SelectionType { get; private set; }
	public static ILogger? Logger { get; private set; }

	/// <summary>
	/// The catalog may be null, and both values persist in static properties until the next
	/// Configure.
	/// </summary>
	public static void Configure([CanBeNull] JsonAnnotationCatalog? annotationCatalog, SelectionType selectionType)
	{
		AnnotationCatalog = annotationCatalog;
		SelectionType = selectionType;
	}
	public void Execute([NotNull] UIApplication app)
	{
		Logger = Logging.CreateContextLogger<LaunchAnnotatorEventHandler>();

		UIDocument = app.ActiveUIDocument;
		Document = UIDocument.Document;

		Application.AttachAnnotatorManager(new AnnotationManager(Document, UIDocument, AnnotationCatalog, SelectionType));
		// These calls go through Application.AnnotationManager rather than the new instance, so
		// they depend on the attach step just above.
		Application.AnnotationManager.StoreEbkpRevisionToModel();
		Application.AnnotationManager.RunAnnotator();
	}
	public string GetName()
	{
		return nameof(LaunchAnnotatorEventHandler);
	}
}
