using System;

namespace Lanlavik.Revit.LannoVik.Model.UI;

/// <summary>
/// One row of a classification segment list: its text, description, integer level and format.
/// </summary>
public class JsonEbkpSegment
{
    public String Segment { get; set; }
    public String Description { get; set; }
    public Int32 Level { get; set; }
    public String Format { get; set; }

    public JsonEbkpSegment()
    {
    }
}
