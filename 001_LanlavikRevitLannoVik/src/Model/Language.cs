/*
 * Holds one language as settable properties: code, names, translation key and active flag.
 */
namespace Lanlavik.Revit.LannoVik.Model;

public class Language
{
    public string Code { get; set; }
    public string Name { get; set; }
    public string TranslationKey { get; set; }
    public string LanguageName { get; set; }
    public bool IsActive { get; set; }
}
