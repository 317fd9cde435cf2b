/*
 * Selects and zooms to elements named in an IFC export list. A caller first stores a list type and
 * string ids through Configure, and Revit later runs Execute. Execute resolves those ids to
 * ElementIds in the active document, then selects and shows them. "PreValidation" ids are read as
 * numeric element ids, while "PostValidation" ids are matched against each element's IFC GUID.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.ModelChecker;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;
using JetBrains.Annotations;
using Serilog;
using Document = Autodesk.Revit.DB.Document;

namespace Lanlavik.Revit.LannoVik.EventHandlers;

[Transaction(TransactionMode.Manual)]
public class IfcElementSelectEventHandler : IExternalEventHandler
{
	public static ILogger? Logger { get; private set; }
	public static string? ItemType { get; private set; }
	public static List<string> ItemIds { get; private set; }
	public UIDocument UIDocument { get; private set; }

	public Document Document { get; private set; }

	/// <summary>
	/// Stores the request in static properties that the next Execute reads. A null type throws
	/// before anything is stored, but a null list throws after ItemType has already been replaced.
	/// </summary>
	public static void Configure(string type, List<string> itemIds)
	{
		ItemType = type ?? throw new ArgumentNullException(nameof(type));
		ItemIds = itemIds ?? throw new ArgumentNullException(nameof(itemIds));
	}

	public void Execute(UIApplication app)
	{
		Logger = Logging.CreateContextLogger<IfcElementSelectEventHandler>();
		UIDocument = app.ActiveUIDocument;
		Document = UIDocument.Document;

		// An empty list returns before the isolation mode is cleared, so the view stays as it was.
		if (ItemIds.Count == 0)
		{
			return;
		}
		try
		{
			Document.ClearIsolationMode();

			var selectElementIds = new List<ElementId>();
			// Any other type leaves the list empty, and nothing is selected or shown.
			switch (ItemType)
			{
				case "PreValidation":
					selectElementIds = GetElementIdsFromStringIds(ItemIds);
					break;
				case "PostValidation":
					selectElementIds = GetElementIdsFromIfcGuids(ItemIds);
					break;
			}

			if (selectElementIds.Count > 0)
			{
				UIDocument.Selection.SetElementIds(selectElementIds);
				UIDocument.ShowElements(selectElementIds);
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex, "Error selecting elements: {Message}");
			Application.ShowError("Error selecting elements in ifc export list.", MessageSender.IfcExport);
		}
	}

	private List<ElementId> GetElementIdsFromStringIds(List<string> itemIds)
	{
		return itemIds.Select(p => new ElementId(p.ConvertToInt32().Value)).ToList();
	}

	/// <summary>
	/// Scans every non-type element of the document, turns its export id into an IFC GUID and keeps
	/// the element when that GUID is in the list. Because List.Contains is a linear search, the
	/// work grows with the number of elements times the number of ids.
	/// </summary>
	private List<ElementId> GetElementIdsFromIfcGuids(List<string> itemIds)
	{
		var elements = new FilteredElementCollector(Document).WhereElementIsNotElementType();
		var foundIds = new List<ElementId>();
		
		foreach (var element in elements)
		{
			string ifcGuid = IfcGuidConverter.ToIfcGuid(ExportUtils.GetExportId(element.Document, element.Id));
			if (itemIds.Contains(ifcGuid))
			{
				foundIds.Add(element.Id);
			}
		}

		return foundIds;
	}

	public string GetName()
	{
		return nameof(IfcElementSelectEventHandler);
	}
}
