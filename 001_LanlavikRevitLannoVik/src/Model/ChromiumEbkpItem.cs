/*
 * Json.NET-mapped code entry with color, visibility, selection and count; IsSelected travels under
 * the JSON name isChecked, not isSelected.
 */
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Model;

public class ChromiumEbkpItem
{
    [JsonProperty("code")]
    public string EbkpCode { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("isVisible")]
    public bool IsVisible { get; set; }

    [JsonProperty("isChecked")]
    public bool IsSelected { get; set; }

    [JsonProperty("count")]
    public int Count { get; set; }
}
