/*
 * Four message box kinds, numbered zero to three in declaration order.
 */
namespace Lanlavik.Revit.LannoVik.Model
{
    public enum MessageBoxType
    {
        Information,
        Warning,
        Error,
        Confirmation
    }
}
