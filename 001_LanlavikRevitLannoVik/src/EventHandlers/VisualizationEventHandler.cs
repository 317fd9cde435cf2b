using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Model;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;
using JetBrains.Annotations;
using Serilog;
using Document = Autodesk.Revit.DB.Document;

namespace Lanlavik.Revit.LannoVik.EventHandlers
{
	[Transaction(TransactionMode.Manual)]
	public class VisualizationEventHandler : IExternalEventHandler
	{
		public static ILogger? Logger { get; private set; }
		public UIDocument UIDocument { get; private set; }
		public Document Document { get; private set; }

		/// <summary>
		/// The visualisation mode of the visualisation.
		/// </summary>
		public static VisualisationMode VisualisationMode { get; set; }

		/// <summary>
		/// The selected ebkp codes.
		/// </summary>
		public static List<string> SelectedEbkpCodes { get; private set; } = new List<string>();

		/// <summary>
		/// The visualisation mode applied in the last run.
		/// </summary>
		public static VisualisationMode? LastVisualisationMode { get; set; }

		/// <summary>
		/// The visualisation element groups to be visualized.
		/// </summary>
		public static List<EbkpCodeVisualisationGroup> ElementGroups { get; private set; }

		/// <summary>
		/// Enable/disable selection of elements in visualisation.
		/// </summary>
		public static bool Select { get; private set; }

		/// <summary>
		/// Enable/disable isolation of elements in visualisation.
		/// </summary>
		public static bool Isolate { get; private set; }

		/// <summary>
		/// Enable/disable zooming to the visualised elements.
		/// </summary>
		public static bool Zoom { get; private set; }

		/// <summary>
		/// Enable/disable loading the ebkp-h element data.
		/// </summary>
		public static bool Load { get; private set; }
		
		/// <summary>
		/// Configures the visualisation according to the provided request.
		/// Sets the visualisation mode, selected ebkp codes and the isolation, selection and zoom settings.
		/// </summary>
		/// <param name="request">The visualization request containing the visualization mode and options.</param>
		public static void Configure([NotNull] VisualizationRequest request)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			ElementGroups = request.SelectedGroups;
			Zoom = request.Zoom;
			Isolate = request.Isolate;
			Load = request.Load;
			Select = request.Select;
			VisualisationMode = request.VisualisationMode;
			if (request.SelectedEbkpCodes.NotNull())
			{
				SelectedEbkpCodes = request.SelectedEbkpCodes;
			}
		}
		
		/// <summary>
		/// Executes the visualisation.
		/// Sets the document context of the visualisation manager.
		/// If Load is true, loads the ebkp codes and, if there are selected ebkp codes, sets them as the selection of the visualisation manager.
		/// If Isolate is false, clears the isolation mode of the document.
		/// If the visualisation mode differs from the last applied one, the elements are colorized.
		/// Extracts the ElementIds from the ElementGroups and selects them, or clears the selection.
		/// If Zoom is true, zooms into the elements.
		/// If Isolate is true, hides all other elements and shows only the extracted ones.
		/// </summary>
		/// <param name="app">The UIApplication instance on which UI operations will be performed.</param>
		public void Execute([NotNull] UIApplication app)
		{
			Logger = Logging.CreateContextLogger<VisualizationEventHandler>();
			UIDocument = app.ActiveUIDocument;
			Document = UIDocument.Document;

			// Set document context
			Application.VisualisationManager.SetDocument(UIDocument.Document, UIDocument);

			// Load ebkp codes
			if (Load)
			{
				bool hasLoaded = Application.VisualisationManager.Load();
				if (!hasLoaded)
				{
					return;
				}
				// Update color groups as the could be new codes present
				if (SelectedEbkpCodes.Any())
				{
					Application.VisualisationManager.SetSelection(SelectedEbkpCodes);
				}
				Application.VisualizerDockablePane.JsApiVisualizer.SetColorGroupsTableData();
				Load = false;
			}
			
			Application.VisualisationManager.VisualisationMode = VisualisationMode;

			// Clear isolation
			if (Isolate == false)
			{
				Document.ClearIsolationMode();
			}

			if (LastVisualisationMode != VisualisationMode)
			{
				Application.VisualisationManager.Colorize();
			}
			
			LastVisualisationMode = VisualisationMode;

			try
			{
				var elementIds = ElementGroups.SelectMany(p => p.VisualisationElements).Select(p => p.Element.Id).ToList();

				// Select elements
				if (Select)
				{
					UIDocument.Selection.SetElementIds(elementIds);
				}
				else
				{
					UIDocument.Selection.SetElementIds(new List<ElementId>());
				}

				// Zoom into elements
				if (Zoom && elementIds.Count > 0)
				{
					UIDocument.ShowElements(elementIds);
				}
				// Isolate elements (hide everything else)
				if (Isolate)
				{
					Document.ClearIsolationMode();
					Document.SetIsolatedElements(elementIds);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e, "Visualisation of selected groups failed.");
				Application.ShowError("Visualisation of selected groups failed.", MessageSender.Visualizer);
			}
		}
		public string GetName()
		{
			return nameof(VisualizationEventHandler);
		}
	}
}
