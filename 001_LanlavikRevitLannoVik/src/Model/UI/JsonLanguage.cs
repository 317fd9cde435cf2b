/*
 * A language entry for the UI: code, title and selection flag.
 */
namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonLanguage
{
    public string Code { get; set; }
    public string Title { get; set; }
    public bool IsSelected { get; set; }
}
