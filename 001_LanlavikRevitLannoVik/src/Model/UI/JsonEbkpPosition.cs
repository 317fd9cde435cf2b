/*
 * One classification position in the UI, in raw and formatted form, with a description and flags
 * for selected, last and custom.
 */
using System;

namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonEbkpPosition
{
    public String EbkpCode { get; set; }
    public String EbkpCodeFormatted { get; set; }
    public String Description { get; set; }
    public String Type { get; set; }
    public Boolean IsSelected { get; set; }
    public Boolean IsLast { get; set; }
    public Boolean IsCustom { get; set; }

    public JsonEbkpPosition()
    {
    }
}
