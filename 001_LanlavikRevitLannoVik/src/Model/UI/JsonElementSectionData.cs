/*
 * Flat data for one element in the UI: its name and id, its place among the elements
 * (ElementPosition of ElementCount), and its service, version, revision and code details.
 */
namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonElementSectionData
{
    public string ElementName { get; set; }
    public string ServiceName { get; set; }
    public string VersionYear { get; set; }
    public string RevisionDate { get; set; }
    public string EbkpCategory { get; set; }
    public string EbkpCode { get; set; }
    public string EbkpDescription { get; set; }
    public int ElementCount { get; set; }
    public int ElementID { get; set; }
    public int ElementPosition { get; set; }
    public int RevisionNumber { get; set; }
}
