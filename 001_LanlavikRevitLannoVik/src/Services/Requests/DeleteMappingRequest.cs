/*
 * Identifies a mapping to delete by revision, type name, Revit category ID, code and language.
 */
namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class DeleteMappingRequest
{
    public string Revision { get; set; }
    public string TypeName { get; set; }
    public int RevitCategoryID { get; set; }
    public string EbkpCode { get; set; }
    public string Language { get; set; }
}
