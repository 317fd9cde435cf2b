/*
 * Hides a dockable pane as a Revit external event. A caller first stores the pane in static state
 * through Configure, and the next Execute hides it, logs its title and drops the reference.
 * Because the reference is static, every handler instance shares it, and later runs do nothing
 * until Configure is called again.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Components;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;
using JetBrains.Annotations;
using Serilog;
using Document = Autodesk.Revit.DB.Document;

namespace Lanlavik.Revit.LannoVik.EventHandlers;

/// <summary>
/// Hide the configured dockable pane
/// </summary>
[Transaction(TransactionMode.Manual)]
public class TerminateDockablePaneEventHandler : IExternalEventHandler
{
    public UIDocument UIDocument { get; private set; }
    public Document Document { get; private set; }
    public static ILogger? Logger { get; private set; }
    public static ChromiumDockablePane? Pane { get; private set; }
	public static void Configure(ChromiumDockablePane pane)
	{
		// A null pane is rejected here rather than later inside Execute.
		if (pane == null)
		{
			throw new ArgumentNullException(nameof(pane));
		}
		Pane = pane;
	}

	public void Execute([NotNull] UIApplication app)
    {
        Logger = Logging.CreateContextLogger<TerminateDockablePaneEventHandler>();

        UIDocument = app.ActiveUIDocument;
        Document = UIDocument?.Document;
        
        if (Pane.NotNull())
        {
            Pane.Hide();
            Logger.Information("Hiding utility dockable pane: {Title}", Pane.Title);
            // Clearing the reference makes each Configure call good for only one hide.
            Pane = null;
        }
    }

    public string GetName()
    {
	    return nameof(TerminateDockablePaneEventHandler);
    }
}
