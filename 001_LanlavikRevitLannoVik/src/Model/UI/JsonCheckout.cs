/*
 * Checkout summary with a discount, totals and line items. Items starts as an empty list, so it is
 * never null unless a caller replaces it.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonCheckout
{
    public Int32 Discount { get; set; }
    public Single Total { get; set; }
    public Single SubTotal { get; set; }
    public List<JsonCheckoutItem> Items { get; set; } = new List<JsonCheckoutItem>();

    public JsonCheckout()
    {
    }
}
