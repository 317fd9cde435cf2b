/*
 * Identifies the position to delete solely by its code.
 */
namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class DeletePositionRequest
{
    public string EbkpCode { get; set; }
}
