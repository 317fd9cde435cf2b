namespace Lanlavik.Revit.LannoVik.ModelChecker
{
    public static class IfcGuidConverter
    {
        private const string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        // The 22-character IFC GlobalId of a GUID: its 128 bits, read from the canonical hex form, in 6-bit digits.
        public static string ToIfcGuid(Guid guid)
        {
            var bits = "0000" + string.Concat(guid.ToString("N").Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));
            return new string(Enumerable.Range(0, 22).Select(i => Characters[Convert.ToInt32(bits.Substring(i * 6, 6), 2)]).ToArray());
        }
    }
}
