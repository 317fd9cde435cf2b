/*
 * Groups elements under one code for display; only the JSON-marked values are serialized, so the
 * Revit Color and the element list stay out and travel as color and count.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Model;

public class EbkpCodeVisualisationGroup
{
    [JsonProperty("code")]
    public string EbkpCode { get; set; }
    
    [JsonProperty("description")]
    public string EbkpDescription { get; set; }

    [JsonIgnore]
    public Color Color { get; set; }

    /// <summary>
    /// Each channel becomes two uppercase hex digits, e.g. red 255, green 128, blue 0 gives
    /// "#FF8000".
    /// </summary>
    [JsonProperty("color")]
    public string HexColor => "#" + Color.Red.ToString("X2") + Color.Green.ToString("X2") + Color.Blue.ToString("X2");

    [JsonProperty("isSelected")]
    public bool IsSelected { get; set; }
    
    [JsonProperty("count")]
    public int Count => VisualisationElements.Count;
    
    [JsonProperty("isVisible")]
    public bool IsVisible { get; set; } = true;
    
    [JsonIgnore]
    public List<VisualisationElement> VisualisationElements { get; set; } = new List<VisualisationElement>();
}
