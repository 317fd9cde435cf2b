using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Model;

// What the visualizer page asks the visualization event to do in Revit.
public class VisualizationRequest
{
    public bool Load { get; set; }
    public bool Select { get; set; }
    public bool Isolate { get; set; }
    public bool Zoom { get; set; }
    public VisualisationMode VisualisationMode { get; set; }
    public List<EbkpCodeVisualisationGroup> SelectedGroups { get; set; }
    public List<string> SelectedEbkpCodes { get; set; }
}
