// Stand-in for AdWindows: the Revit main window handle (none here).
using System;

namespace Autodesk.Windows;

public static class ComponentManager
{
    public static IntPtr ApplicationWindow => IntPtr.Zero;
}
