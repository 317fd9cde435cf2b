/*
 * Three switches for isolate, select and zoom, mapped by Json.NET to lowercase property names.
 */
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Model;

public class ChromiumControlState
{
    [JsonProperty("isolate")]
    public bool Isolate { get; set; }

    [JsonProperty("select")]
    public bool Select { get; set; }

    [JsonProperty("zoom")]
    public bool Zoom { get; set; }
}
