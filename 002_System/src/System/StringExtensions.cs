using System.Collections.Generic;

namespace System
{
    public static class StringExtensions
    {
        public static string AsSemicolonSeparatedString(this IList<string> values)
        {
            string newValue = "";
            foreach (string value in values)
            {
                if (newValue != "")
                {
                    newValue += "; ";
                }
                newValue += value;
            }

            return newValue;
        }
    }
}
