// Stand-in for the Revit API exceptions the add-in catches.
using System;

namespace Autodesk.Revit.Exceptions;

public class ApplicationException : Exception
{
    public ApplicationException(string message) : base(message) { }
}

// Thrown when the user cancels a pick (Escape).
public class OperationCanceledException : ApplicationException
{
    public OperationCanceledException(string message) : base(message) { }
}
