/*
 * Changes a position from OldEbkpCode to NewEbkpCode with description and language; the setters
 * are internal to this assembly.
 */
namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class UpdatePositionRequest
{
    public string OldEbkpCode { get; internal set; }
    public string NewEbkpCode { get; internal set; }
    public string Description { get; internal set; }
    public string Language { get; internal set; }
}
