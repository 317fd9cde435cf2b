/*
 * Extension helpers on object and string. They cover null and emptiness tests, conversions that
 * parse a value's ToString text into a nullable number or date, a byte-count formatter,
 * upper-casing a first letter and a reversed-string SHA-256 token. The conversions check NotNull
 * first, so a null input gives null instead of throwing.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;

namespace System
{
    public static class ObjectExtensions
    {
        #region Object Extensions 

        public static bool NotNull(this Object obj)
        {
            return !(obj is null);
        }
        public static bool IsNull(this Object obj)
        {
            return (obj is null);
        }
        public static bool IsEmpty(this string obj)
        {
            return obj is null || obj.Length == 0;
        }
        public static bool NotEmpty(this string obj)
        {
            return !(obj is null) && obj.Length > 0;
        }
        #endregion

        #region Convert From Extensions

        public static int? ConvertToInt32(this object obj)
        {
            int? result = null;
            // Parsing goes through ToString, so a boxed 5 and the string "5" both give 5, while
            // "5.0" or null give null.
            if (obj.NotNull())
            {
                if (int.TryParse(obj.ToString(), out int x))
                {
                    result = x;
                }
            }
            return result;
        }
        public static double? ConvertToDouble(this object obj)
        {
            double? result = null;
            if (obj.NotNull())
            {
                if (double.TryParse(obj.ToString(), out double x))
                {
                    result = x;
                }
            }
            return result;
        }
        /// <summary>
        /// A null input yields null unless empty is true, in which case it yields an empty string;
        /// a non-null input always yields its ToString text.
        /// </summary>
        public static string ConvertToString(this object obj, bool empty = false)
        {
            string result = null;
            if (empty && obj.IsNull())
            {
                result = string.Empty;
            }
            if (obj.NotNull())
            {
                result = obj.ToString();
            }
            return result;
        }
        public static float? ConvertToFloat(this object obj)
        {
            float? result = null;
            if (obj.NotNull())
            {
                if (float.TryParse(obj.ToString(), out float x))
                {
                    result = x;
                }
            }
            return result;
        }
        public static decimal? ConvertToDecimal(this object obj)
        {
            decimal? result = null;
            if (obj.NotNull())
            {
                if (decimal.TryParse(obj.ToString(), out decimal x))
                {
                    result = x;
                }
            }
            return result;
        }
        public static DateTime? ConvertToDateTime(this object obj)
        {
            DateTime? result = null;
            if (obj.NotNull())
            {
                // Parsing uses the current culture, so the same text may give a different date, or
                // none, on another machine.
                if (DateTime.TryParse(obj.ToString(), out DateTime x))
                {
                    result = x;
                }
            }
            return result;
        }
        /// <summary>
        /// Reverses the characters, hashes their UTF-8 bytes with SHA-256 and wraps the 64
        /// lowercase hex digits in a fixed prefix and suffix; a null input throws
        /// ArgumentNullException.
        /// </summary>
        public static string ReversedSha256(string rawString)
        {
            if (rawString == null) throw new ArgumentNullException("rawString");
            char[] characters = rawString.ToCharArray();
            Array.Reverse(characters);
            rawString = new string(characters);
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] bytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(rawString));
                var builder = new System.Text.StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return $"SCRTKN{builder}E";
            }
        }
        /// <summary>
        /// Picks the largest binary unit the value reaches and rounds to two decimals: 1536 gives
        /// "1.5 KB", 1048576 gives "1 MB", and 500 or any negative value falls through to "500
        /// Bytes".
        /// </summary>
        public static string ToFileSize(this long source)
        {
            double size = Convert.ToDouble(source);
            if (size >= Math.Pow(1024.0, 3.0))
            {
                return Math.Round(size / Math.Pow(1024.0, 3.0), 2) + " GB";
            }
            else if (size >= Math.Pow(1024.0, 2.0))
            {
                return Math.Round(size / Math.Pow(1024.0, 2.0), 2) + " MB";
            }
            else if (size >= 1024.0)
                return Math.Round(size / 1024.0, 2) + " KB";
            return $"{size} Bytes";
        }
        #endregion

        public static string FirstToUpper(this string input)
        {
            // Only the first character is upper-cased, using the current culture, so "abc" gives
            // "Abc"; null and "" are returned unchanged.
            if (input.NotEmpty())
                return input.First().ToString().ToUpper() + input.Substring(1);
            return input;
        }
    }
}
