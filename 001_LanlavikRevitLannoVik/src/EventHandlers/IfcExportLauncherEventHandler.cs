/*
 * Drives an IFC export through a shared IfcExportManager that can pause for user input and is
 * resumed by raising this handler again. Configure fixes the final and temporary output paths.
 * Execute captures the active document and calls RunIfcExport, which either starts a new run or
 * continues the manager still attached to Application. Once the manager is no longer paused, the
 * original 3D view is restored, the manager is detached and the utility pane is hidden. An
 * exception does the same cleanup and shows a warning dialog containing the exception text.
 */
using System;
using System.IO;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Managers;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;
using JetBrains.Annotations;
using Serilog;
using Document = Autodesk.Revit.DB.Document;

namespace Lanlavik.Revit.LannoVik.EventHandlers;

[Transaction(TransactionMode.Manual)]
public class IfcExportLauncherEventHandler : IExternalEventHandler
{
	public UIDocument UIDocument { get; private set; }
	public Document Document { get; private set; }
	public static ILogger? Logger { get; private set; }
	public static string? TemporaryOutputFilePath { get; private set; }
	public static string? FinalOutputFilePath { get; private set; }
	public IfcExportManager? ExportManager { get; private set; }

	public static void Configure([NotNull] string outputFilePath)
	{
		if (outputFilePath == null)
		{
			throw new ArgumentNullException(nameof(outputFilePath));
		}
		FinalOutputFilePath = outputFilePath;
		// Builds the temporary name from the final file name, "_tmp_" and the first four
		// characters of a new GUID. For example, a final path ending in Model.ifc gives a
		// temp-folder file such as Model_tmp_3f2a.ifc.
		TemporaryOutputFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(FinalOutputFilePath) + "_tmp_" + Guid.NewGuid().ToString().Substring(0, 4) + ".ifc");
	}

	public void Execute([NotNull] UIApplication app)
	{
		Logger = Logging.CreateContextLogger<IfcExportLauncherEventHandler>();
		UIDocument = app.ActiveUIDocument;
		Document = UIDocument.Document;
		
		RunIfcExport();
	}

	public void RunIfcExport()
	{
		try
		{
			// A manager already attached to Application is reused rather than replaced, and the
			// paths from Configure are only applied when a new one is created.
			if (Application.IfcExportManager.IsNull())
			{
				ExportManager = new IfcExportManager(Document, UIDocument)
				{
					ExportFinalFileName = FinalOutputFilePath,
					ExportTemporaryFileName = TemporaryOutputFilePath
				};
				Logger.Information("IfcExportLauncherEventHandler creating new instance");
				Logger.Information("IfcExport temporary file path: {TemporaryOutputFilePath}", TemporaryOutputFilePath);
				Logger.Information("IfcExport final file path: {TemporaryOutputFilePath}", FinalOutputFilePath);
				Application.AttachIfcExportManager(ExportManager);
			}
			else
			{
				ExportManager = Application.IfcExportManager;
			}

			// When resuming a paused run, each check picks up the first step not yet done, so one
			// pass may export, post-check and publish in turn.
			if (ExportManager.IsPaused)
			{
				if (ExportManager.SkipPreCheckPause && !ExportManager.IsExported)
				{
					ExportManager.Export();
				}
				if (ExportManager.IsExported && !ExportManager.IsPostValidated)
				{
					ExportManager.PostExportCheck();
				}
				// Publishing happens here only when the post check did not pass and the post-check
				// pause is skipped.
				if (ExportManager.IsExported && ExportManager.IsPostValidated && !ExportManager.PostExportCheckPassed && ExportManager.SkipPostCheckPause)
				{
					ExportManager.PublishExportedFile();
				}
			}
			else
			{
				// The && operator short-circuits, so a false from Initialize, PreExportCheck or
				// Export stops the chain, and PostExportCheck runs only after all three succeed.
				if (ExportManager.Initialize() && ExportManager.PreExportCheck() && ExportManager.Export())
				{
					ExportManager.PostExportCheck();
				}
			}

			// A manager that is still paused stays attached so the next raise can resume it.
			if (!ExportManager.IsPaused)
			{
				UIDocument.RestoreOriginal3DView();
				Application.DetachIfcExportManager();
				Application.UtilityDockablePane.Hide();
				Logger.Information("IfcExportLauncherEventHandler finished export run.");
			}
			else
			{
				Logger.Information("IfcExportLauncherEventHandler paused, waiting for user input.");
			}
		}
		catch (Exception e)
		{
			Logger.Error(e, "An error occurred while setting up ifc export {Path}", Document.PathName);
			Application.UnblockUI();
			UIDocument.RestoreOriginal3DView();
			Application.DetachIfcExportManager();
			using (var taskDialog = new TaskDialog(TranslationManager.IfcExportDialogTitle))
			{
				taskDialog.MainInstruction = TranslationManager.MessageIfcExportFailed;
				taskDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
				taskDialog.ExpandedContent = e.ToString();
				taskDialog.Show();
			}
		}
	}

	public string GetName()
	{
		return nameof(IfcExportLauncherEventHandler);
	}

}
