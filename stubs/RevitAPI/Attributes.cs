// Stand-in for the Revit API: the add-in class attributes.
using System;

namespace Autodesk.Revit.Attributes;

public enum TransactionMode
{
    Automatic = 0, Manual = 1, ReadOnly = 2
}

public enum RegenerationOption
{
    Automatic = 0, Manual = 1
}

[AttributeUsage(AttributeTargets.Class)]
public class TransactionAttribute : Attribute
{
    public TransactionAttribute(TransactionMode mode)
    {
        Mode = mode;
    }

    public TransactionMode Mode { get; }
}

[AttributeUsage(AttributeTargets.Class)]
public class RegenerationAttribute : Attribute
{
    public RegenerationAttribute(RegenerationOption option)
    {
        Option = option;
    }

    public RegenerationOption Option { get; }
}
