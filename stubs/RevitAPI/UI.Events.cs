// Stand-in for the Revit UI API: UI event arguments.
using System;

namespace Autodesk.Revit.UI.Events;

public class DialogBoxShowingEventArgs : EventArgs
{
    public string DialogId { get; internal set; }

    // Stand-in: the result code the handler chose (null: none).
    public int? OverriddenResult { get; private set; }

    public bool OverrideResult(int resultCode)
    {
        OverriddenResult = resultCode;
        return true;
    }
}

public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
{
    public string Message { get; internal set; }
}

public class ViewActivatingEventArgs : EventArgs
{
}

public class ViewActivatedEventArgs : EventArgs
{
}

public class DockableFrameVisibilityChangedEventArgs : EventArgs
{
    public DockablePaneId PaneId { get; internal set; }

    public bool DockableFrameShown { get; internal set; }
}
