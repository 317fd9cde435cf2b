/*
 * Isolates and selects annotator element instances in the annotator 3D view. Callers store a
 * request in static properties through a Configure overload or ClearIsolation, then raise the
 * event. Execute switches to Application.Annotator3DView and clears temporary hide/isolate if
 * asked. When an instance is set, Execute then shows the parent's instances, optionally isolates
 * them, and selects the instance. Errors are logged and reported to the user instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;
using JetBrains.Annotations;
using Serilog;
using Document = Autodesk.Revit.DB.Document;
using TemporaryViewMode = Autodesk.Revit.DB.TemporaryViewMode;

namespace Lanlavik.Revit.LannoVik.EventHandlers;

[Transaction(TransactionMode.Manual)]
public class IsolationEventHandler : IExternalEventHandler
{
	public UIDocument UIDocument { get; private set; }
	public Document Document { get; private set; }
	public static ILogger? Logger { get; private set; }
	public static ElementInstanceInfo Instance { get; private set; }
	public static ElementTypeInfo Type { get; private set; }
	public static AnnotationManager Manager { get; private set; }
	public static bool ClearIsolationMode { get; private set; }
	public static bool SetIsolationMode { get; private set; }

	/// <summary>
	/// Clears Type so that only the instance path runs. The isolate flag decides whether
	/// SetIsolatedElements is called.
	/// </summary>
	public static void Configure([NotNull] ElementInstanceInfo instance, [NotNull] AnnotationManager manager, bool isolate)
	{
		Type = null;
		Instance = instance;
		Manager = manager;
		SetIsolationMode = isolate;
	}
	/// <summary>
	/// Clears Instance, so Execute neither isolates nor selects anything for this request.
	/// SetIsolationMode keeps the value from the previous call.
	/// </summary>
	public static void Configure([NotNull] ElementTypeInfo type, [NotNull] AnnotationManager manager)
	{
		Instance = null;
		Type = type;
		Manager = manager;
	}
	/// <summary>
	/// Also clears Type and Instance, so the next Execute only removes the isolation.
	/// </summary>
	public static void ClearIsolation()
	{
		ClearIsolationMode = true;
		Type = null;
		Instance = null;
	}
	public void Execute([NotNull] UIApplication app)
	{
		Logger = Logging.CreateContextLogger<IsolationEventHandler>();
		UIDocument = app.ActiveUIDocument;
		Document = UIDocument.Document;

		// Switch to Annotator view if not already active
		if (UIDocument.ActiveView.Id != Application.Annotator3DView.Id)
		{
			UIDocument.ActiveView = Application.Annotator3DView;
		}
		
		// Clear isolation mode if requested
		if (ClearIsolationMode)
		{
			// The flag is reset before the attempt, so a failed clear is not retried on the next
			// run.
			ClearIsolationMode = false;
			if (Document.ActiveView.IsTemporaryHideIsolateActive())
			{
				try
				{
					using var trans = new Transaction(Document);
					trans.Start("Clear Isolation Mode");
					Document.ActiveView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
					trans.Commit();
				}
				catch (Exception e)
				{
					Logger.Error(e, "Error clearing isolation mode");
					Application.ShowError(TranslationManager.MessageIsolationModeExitFailed ?? "Error clearing isolation mode.", MessageSender.Annotator);
				}
			}
		}

		// Set isolation mode if instance information is available
		if (Instance.NotNull())
		{
			try
			{
				// Earlier isolation is removed first. The parent's instances are then shown only
				// if every one of them is among the manager's view element ids; otherwise only a
				// warning appears. Isolation and selection follow in both cases.
				Document.ClearIsolationMode();

				// All elements can be shown
				if (Instance.Parent.InstanceIds.All(p => Manager.ViewElementIds.Contains(p)))
				{
					UIDocument.ShowElements(Instance.Parent.InstanceIds);
				}
				// Some elements cannot be shown
				else
				{
					Application.ShowWarning(TranslationManager.MessageIsolationNotPossible, MessageSender.Annotator);
				}

				if (SetIsolationMode)
				{
					Document.SetIsolatedElements(Instance.Parent.InstanceIds);
				}
				// Selects only this instance, not all of the parent's instances.
				UIDocument.Selection.SetElementIds(new List<ElementId> { Instance.ElementId });
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error setting isolation mode for instance {Instance}", Instance.InstanceName);
				Application.ShowError(TranslationManager.MessageIsolationFailed + $"\n{Instance.InstanceName}\n{e.Message}", MessageSender.Annotator);
			}
		}
	}
	public string GetName()
	{
		return nameof(IsolationEventHandler);
	}
}
