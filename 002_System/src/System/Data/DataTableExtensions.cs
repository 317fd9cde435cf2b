/*
 * Reads one cell of a DataTable row, found by index and column name, as text, then parses it into
 * a double or int. Every read goes through GetString, and each method returns a fallback value (an
 * empty string, NaN or 0) instead of throwing.
 */
using System;
namespace System.Data
{
    public static class DataTableExtensions
    {
        public static double GetDouble(this DataTable table, int rowIndex, string dataColumn)
        {
            double res = double.NaN;
            try
            {
                string doubleString = table.GetString(rowIndex, dataColumn);
                // When TryParse fails it writes 0 into res, so NaN has to be restored below;
                // otherwise "abc" would read as 0.
                if (!double.TryParse(doubleString, out res))
                {
                    res = double.NaN;
                }
            }
            catch { }
            return res;
        }


        public static int GetInt(this DataTable table, int rowIndex, string dataColumn)
        {
            int res = 0;
            try
            {
                // An empty or non-numeric cell makes Convert throw, so the catch leaves the result
                // at 0.
                res = Convert.ToInt32(table.GetString(rowIndex, dataColumn));
            }
            catch { }
            return res;
        }

        public static string GetString(this DataTable table, int rowIndex, string dataColumn)
        {
            try
            {
                if (table.Rows.Count < rowIndex) { return ""; }
                if (table.Rows[rowIndex][dataColumn] == DBNull.Value) { return ""; }
                return table.Rows[rowIndex][dataColumn].ToString();
            }
            catch { return string.Empty; }
        }
    }
}
