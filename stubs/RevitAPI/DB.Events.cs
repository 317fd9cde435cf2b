// Stand-in for the Revit API: document event arguments.
using System;

namespace Autodesk.Revit.DB.Events;

public class DocumentCreatedEventArgs : EventArgs
{
    public Document Document { get; internal set; }
}

public class DocumentOpenedEventArgs : EventArgs
{
    public Document Document { get; internal set; }
}

public class DocumentClosedEventArgs : EventArgs
{
}

public class FailuresProcessingEventArgs : EventArgs
{
}
