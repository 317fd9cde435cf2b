/*
 * List of segment rows plus a selected value. Rows starts empty rather than null, so callers can
 * add to it directly.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonEbkpSegmentList
{
    public List<JsonEbkpSegment> Rows { get; set; } = new List<JsonEbkpSegment>();
    public String SelectedValue { get; set; }

    public JsonEbkpSegmentList()
    {
    }
}
