using System.Text.RegularExpressions;

namespace Lanlavik.Revit.LannoVik
{
    // eBKP codes: the raw code is the main-group letter and up to three numbers ("C.2.1.1"); the formatted code
    // puts the first number right after the letter, padded to two digits in the FLCS2020 format ("C02.01.01") and
    // unpadded in the FLCS2013E1 format ("C2.1.1").
    public static class EbkpCodeHelper
    {
        private static readonly char[] Separators = { ' ', '.', '-' };

        public static string ConvertToFormat(string code, string format)
        {
            var segments = code?.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            if (segments.IsNull() || segments.Length == 0 || segments.Skip(1).Any(p => !int.TryParse(p, out _)))
            {
                return code;
            }

            var width = format == Constants.Ebkp_FLCS2020 ? 2 : 1;
            var numbers = segments.Skip(1).Select(p => int.Parse(p).ToString().PadLeft(width, '0'));
            return segments[0] + string.Join(".", numbers);
        }

        // A complete level-4 code: formatted when a known format is given, raw otherwise.
        public static bool IsValidEbkpCodeLevel4(this string code, string format = null)
        {
            if (code.IsNullOrEmpty())
            {
                return false;
            }

            var pattern = format switch
            {
                Constants.Ebkp_FLCS2020 => @"^[A-Z]\d{2}\.\d{2}\.\d{2}$",
                Constants.Ebkp_FLCS2013E1 => @"^[A-Z]\d+\.\d+\.\d+$",
                _ => @"^[A-Z][ .]\d+\.\d+\.\d+$"
            };
            return Regex.IsMatch(code, pattern);
        }
    }
}
