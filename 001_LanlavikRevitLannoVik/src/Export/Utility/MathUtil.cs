/*
 * Treats two doubles as equal when they differ by at most 1e-9.
 */
namespace Lanlavik.Revit.LannoVik.Export.Utility
{
    public static class MathUtil
    {
        public const double Eps = 1.0e-9;

        public static bool IsAlmostEqual(double value1, double value2)
        {
            return Math.Abs(value1 - value2) <= Eps;
        }
    }
}
