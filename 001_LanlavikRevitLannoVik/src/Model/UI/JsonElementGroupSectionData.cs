/*
 * Flat data for one element group in the UI: its place among the groups (GroupPosition of
 * GroupCount), name, object kind, and the service, version, code, category and revision it
 * carries.
 */
namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonElementGroupSectionData
{
    public int GroupCount { get; set; }
    public int GroupPosition { get; set; }
    public string GroupName { get; set; }
    public string ObjectKind { get; set; }
    public string ServiceName { get; set; }
    public string VersionYear { get; set; }
    public string EbkpCode { get; set; }
    public string EbkpCategory { get; set; }
    public string EbkpDescription { get; set; }
    public string RevisionDate { get; set; }
    public int RevisionNumber { get; set; }
}
