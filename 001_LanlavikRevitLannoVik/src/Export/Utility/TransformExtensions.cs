using System.Globalization;
using Autodesk.Revit.DB;

namespace Lanlavik.Revit.LannoVik.Export.Utility
{
    public static class TransformExtensions
    {
        // The transform as an IFC export option value: origin and the three basis vectors, twelve invariant numbers.
        public static string Serialize(this Transform transform)
        {
            return string.Join(" ", new[] { transform.Origin, transform.BasisX, transform.BasisY, transform.BasisZ }
                .SelectMany(p => new[] { p.X, p.Y, p.Z })
                .Select(p => p.ToString("R", CultureInfo.InvariantCulture)));
        }
    }
}
