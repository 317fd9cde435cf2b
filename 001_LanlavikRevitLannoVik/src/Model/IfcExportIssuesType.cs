/*
 * Export issue kinds; None is zero and so the default value.
 */
namespace Lanlavik.Revit.LannoVik.Model
{
    public enum IfcExportIssuesType
    {
        None,
        Ifc,
        Model
    }
}
