// Stand-in for the Revit API: architecture element classes.
namespace Autodesk.Revit.DB.Architecture;

public class TopographySurface : Element
{
}
