/*
 * Carries the search phrase and the language to search in.
 */
namespace Lanlavik.Revit.LannoVik.Services.Requests;

public class SearchPositionRequest
{
    public string SearchPhrase { get; set; }

    public string Language { get; set; }
}
