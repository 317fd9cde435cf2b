// Stand-in for the Revit UI API: ribbon, dockable panes and events; UI documents; external events queued until the host
// runs them; task dialogs recorded, not shown. Members marked "stand-in" are not in Revit: the host and tests use them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI;

public enum Result
{
    Failed = -1, Succeeded = 0, Cancelled = 1
}

public enum ExternalEventRequest
{
    Accepted, Pending, Denied, TimedOut
}

public enum TaskDialogIcon
{
    /// <summary>
    /// Only two icons exist in this stub; Revit's enum also has error, information and shield
    /// icons.
    /// </summary>
    TaskDialogIconNone, TaskDialogIconWarning
}

public enum TaskDialogResult
{
    /// <summary>
    /// Revit's enum also has the command-link results, which this stub lacks.
    /// </summary>
    None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8
}

public enum DockPosition
{
    Top, Left, Right, Bottom, Tabbed, Floating
}

public interface IExternalApplication
{
    Result OnStartup(UIControlledApplication application);

    Result OnShutdown(UIControlledApplication application);
}

public interface IExternalCommand
{
    Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
}

public interface IExternalEventHandler
{
    void Execute(UIApplication app);

    string GetName();
}

// Raise queues the event; the host runs the queue when Revit would be idle (RunPending).
public class ExternalEvent
{
    private static readonly List<ExternalEvent> pending = new List<ExternalEvent>();
    private readonly IExternalEventHandler handler;

    private ExternalEvent(IExternalEventHandler handler)
    {
        this.handler = handler;
    }

    /// <summary>
    /// Revit's ExternalEvent is disposable; this one has no Dispose.
    /// </summary>
    public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

    /// <summary>
    /// Only Accepted or Pending is returned here, whereas Revit can also answer Denied or TimedOut.
    /// </summary>
    public ExternalEventRequest Raise()
    {
        lock (pending)
        {
            if (pending.Contains(this))
            {
                return ExternalEventRequest.Pending;
            }
            pending.Add(this);
            return ExternalEventRequest.Accepted;
        }
    }

    // Stand-in: runs the raised handlers in order, also those raised meanwhile; returns the handlers that ran.
    public static List<IExternalEventHandler> RunPending(UIApplication app)
    {
        var ran = new List<IExternalEventHandler>();
        while (true)
        {
            ExternalEvent next;
            lock (pending)
            {
                if (pending.Count == 0)
                {
                    return ran;
                }
                next = pending[0];
                pending.RemoveAt(0);
            }
            ran.Add(next.handler);
            next.handler.Execute(app);
        }
    }
}

public class ExternalCommandData
{
    public UIApplication Application { get; set; }
}

public class UIApplication
{
    // Stand-in constructor: the session with the given document active (null: no document open).
    public UIApplication(Document activeDocument, Autodesk.Revit.ApplicationServices.Application application = null)
    {
        Application = application ?? activeDocument?.Application ?? new Autodesk.Revit.ApplicationServices.Application();
        ActiveUIDocument = activeDocument == null ? null : new UIDocument(activeDocument);
    }

    public Autodesk.Revit.ApplicationServices.Application Application { get; }

    public UIDocument ActiveUIDocument { get; }
}

public class UIDocument
{
    public UIDocument(Document document)
    {
        Document = document;
        Selection = new Autodesk.Revit.UI.Selection.Selection();
    }

    public Document Document { get; }

    public View ActiveView
    {
        get => Document.ActiveView;
        set => Document.ActiveView = value;
    }

    public Autodesk.Revit.UI.Selection.Selection Selection { get; }

    // Stand-in: the ids last passed to ShowElements.
    public ICollection<ElementId> LastShownElementIds { get; private set; }

    /// <summary>
    /// Nothing in a view changes here, unlike Revit, which brings the elements into view.
    /// </summary>
    public void ShowElements(ICollection<ElementId> elementIds) => LastShownElementIds = elementIds.ToList();

    /// <summary>
    /// Empty in this stub, while Revit redraws the active view.
    /// </summary>
    public void RefreshActiveView()
    {
    }
}

public class UIControlledApplication
{
    private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();
    private readonly Dictionary<DockablePaneId, DockablePane> panes = new Dictionary<DockablePaneId, DockablePane>();

    // Stand-in constructor.
    public UIControlledApplication(Autodesk.Revit.ApplicationServices.Application application)
    {
        ControlledApplication = new Autodesk.Revit.ApplicationServices.ControlledApplication(application);
    }

    public Autodesk.Revit.ApplicationServices.ControlledApplication ControlledApplication { get; }

    // Stand-in: the ribbon tabs created so far.
    public IList<string> RibbonTabNames => tabs.Keys.ToList();

    public void CreateRibbonTab(string tabName)
    {
        if (tabs.ContainsKey(tabName))
        {
            throw new ArgumentException("A tab with this name already exists: " + tabName);
        }
        tabs.Add(tabName, new List<RibbonPanel>());
    }

    public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
    {
        if (!tabs.TryGetValue(tabName, out List<RibbonPanel> panels))
        {
            throw new ArgumentException("No tab with this name: " + tabName);
        }
        var panel = new RibbonPanel { Name = panelName };
        panels.Add(panel);
        return panel;
    }

    public List<RibbonPanel> GetRibbonPanels(string tabName) => tabs.TryGetValue(tabName, out List<RibbonPanel> panels) ? panels.ToList() : new List<RibbonPanel>();

    public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
    {
        if (panes.ContainsKey(id))
        {
            throw new ArgumentException("A dockable pane with this id is already registered.");
        }
        var data = new DockablePaneProviderData();
        provider.SetupDockablePane(data);
        panes.Add(id, new DockablePane(this, id, data));
    }

    // Stand-in: the registered panes.
    public IEnumerable<DockablePane> DockablePanes => panes.Values;

    public DockablePane GetDockablePane(DockablePaneId id) =>
        panes.TryGetValue(id, out DockablePane pane) ? pane : throw new InvalidOperationException("The dockable pane is not registered.");

    public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

    public event EventHandler<ViewActivatedEventArgs> ViewActivated;

    public event EventHandler<ViewActivatingEventArgs> ViewActivating;

    public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

    // Stand-in: the host raises the events.
    public TaskDialogShowingEventArgs RaiseTaskDialogShowing(string dialogId, string message)
    {
        var e = new TaskDialogShowingEventArgs { DialogId = dialogId, Message = message };
        DialogBoxShowing?.Invoke(this, e);
        return e;
    }

    public void RaiseViewActivating() => ViewActivating?.Invoke(this, new ViewActivatingEventArgs());

    public void RaiseViewActivated() => ViewActivated?.Invoke(this, new ViewActivatedEventArgs());

    public void RaiseDockableFrameVisibilityChanged(DockablePaneId paneId, bool shown) =>
        DockableFrameVisibilityChanged?.Invoke(this, new DockableFrameVisibilityChangedEventArgs { PaneId = paneId, DockableFrameShown = shown });
}

public class DockablePaneId
{
    public DockablePaneId(Guid value)
    {
        Guid = value;
    }

    public Guid Guid { get; }

    public static bool operator ==(DockablePaneId a, DockablePaneId b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(DockablePaneId a, DockablePaneId b) => !(a == b);

    public override bool Equals(object obj) => obj is DockablePaneId other && other.Guid == Guid;

    public override int GetHashCode() => Guid.GetHashCode();
}

public class DockablePaneState
{
    public DockPosition DockPosition { get; set; }

    public int MinimumWidth { get; set; }

    public DockablePaneId TabBehind { get; set; }
}

public class DockablePaneProviderData
{
    // Revit's type is a WPF FrameworkElement; the stand-in has no WPF.
    public object FrameworkElement { get; set; }

    public DockablePaneState InitialState { get; set; }

    public bool VisibleByDefault { get; set; } = true;
}

public interface IDockablePaneProvider
{
    void SetupDockablePane(DockablePaneProviderData data);
}

// Show and Hide change the pane's state and raise DockableFrameVisibilityChanged, as Revit does.
public class DockablePane
{
    private readonly UIControlledApplication application;
    private bool shown;

    internal DockablePane(UIControlledApplication application, DockablePaneId id, DockablePaneProviderData data)
    {
        this.application = application;
        Id = id;
        Data = data;
        shown = data.VisibleByDefault;
    }

    public DockablePaneId Id { get; }

    // Stand-in: what the provider set up.
    public DockablePaneProviderData Data { get; }

    public bool IsShown() => shown;

    public void Show() => SetShown(true);

    public void Hide() => SetShown(false);

    private void SetShown(bool value)
    {
        if (shown != value)
        {
            shown = value;
            application.RaiseDockableFrameVisibilityChanged(Id, value);
        }
    }
}

public class RibbonItemData
{
    public string Name { get; protected set; }
}

public class PushButtonData : RibbonItemData
{
    public PushButtonData(string name, string text, string assemblyName, string className)
    {
        Name = name;
        Text = text;
        AssemblyName = assemblyName;
        ClassName = className;
    }

    public string Text { get; set; }

    public string AssemblyName { get; set; }

    public string ClassName { get; set; }
}

public class RibbonItem
{
    public string Name { get; internal set; }

    public string ItemText { get; set; }

    public bool Enabled { get; set; } = true;

    public bool Visible { get; set; } = true;

    public string ToolTip { get; set; }
}

public class PushButton : RibbonItem
{
    public string AssemblyName { get; internal set; }

    public string ClassName { get; internal set; }

    // Revit's type is a WPF ImageSource; the stand-in has no WPF.
    public object LargeImage { get; set; }
}

public class RibbonPanel
{
    private readonly List<RibbonItem> items = new List<RibbonItem>();

    public string Name { get; internal set; }

    public RibbonItem AddItem(RibbonItemData itemData)
    {
        if (items.Any(i => i.Name == itemData.Name))
        {
            throw new ArgumentException("An item with this name already exists: " + itemData.Name);
        }
        // Only push buttons can be added here: any other item data fails this cast, while Revit
        // also adds other item kinds such as pulldown and split buttons.
        var data = (PushButtonData)itemData;
        var item = new PushButton { Name = data.Name, ItemText = data.Text, AssemblyName = data.AssemblyName, ClassName = data.ClassName };
        items.Add(item);
        return item;
    }

    public IList<RibbonItem> GetItems() => items.ToList();
}

// Show records the dialog and returns NextResult without blocking.
public class TaskDialog : IDisposable
{
    public TaskDialog(string title)
    {
        Title = title;
    }

    // Stand-in: the dialogs shown so far and the result the next Show returns.
    public static List<TaskDialog> ShownDialogs { get; } = new List<TaskDialog>();

    public static TaskDialogResult NextResult { get; set; } = TaskDialogResult.Close;

    public string Title { get; set; }

    public string MainInstruction { get; set; }

    public string ExpandedContent { get; set; }

    public TaskDialogIcon MainIcon { get; set; }

    public bool TitleAutoPrefix { get; set; } = true;

    public TaskDialogResult Show()
    {
        lock (ShownDialogs)
        {
            ShownDialogs.Add(this);
        }
        return NextResult;
    }

    /// <summary>
    /// Releases nothing in this stub.
    /// </summary>
    public void Dispose()
    {
    }
}
