/*
 * One checkout line, holding an item id, title, unit price and unit count.
 */
using System;

namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonCheckoutItem
{
    public String ItemId { get; set; }
    public String Title { get; set; }
    public Single Price { get; set; }
    public Int32 UnitCount { get; set; }

    public JsonCheckoutItem()
    {
    }
}
