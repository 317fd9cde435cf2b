/*
 * Checks that GetDouble parses a cell by row index and column name, and returns NaN both for an
 * empty cell and for text that is not a number.
 */
using System.Data;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class DataTableExtensionsTests
{
    [Fact]
    public void DoubleCellIsNaNWhenEmptyOrNotANumber()
    {
        var table = new DataTable();
        table.Columns.Add("Value");
        table.Rows.Add("3");
        table.Rows.Add("");
        table.Rows.Add("n/a");

        Assert.Equal(3, table.GetDouble(0, "Value"));
        Assert.True(double.IsNaN(table.GetDouble(1, "Value")));
        Assert.True(double.IsNaN(table.GetDouble(2, "Value")));
    }
}
