using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Services.Requests;

/// <summary>
/// Carries a translation key, fallback text and set name, plus LanguageValues, created empty so
/// callers can add entries directly.
/// </summary>
public class CreateTranslationsRequest
{
    public string TranslationKey { get; set; }

    public string FallbackText { get; set; }

    public string SetName { get; set; }

    public Dictionary<string, string> LanguageValues { get; set; } = new Dictionary<string, string>();
}
