/*
 * Describes a new position under a parent code; Level is 4 unless the caller sets another value.
 */
namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class CreatePositionRequest
{
    public string EbkpCode { get; set; }
    public string ParentEbkpCode { get; set; }
    public string Description { get; set; }
    public string Language { get; set; }
    public int Level { get; set; } = 4;
}
