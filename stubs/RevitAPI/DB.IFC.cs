// Stand-in for the Revit API: IFC export enums.
namespace Autodesk.Revit.DB.IFC;

public enum IFCFileFormat
{
    Ifc
}
