using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class TranslationTests
{
    [Fact]
    public void TranslationIsFoundUnderItsLabelKeyOrFallsBack()
    {
        SelectedCatalog.Select();
        TranslationManager.Translations = new Dictionary<string, string> { ["labels.general.appName."] = "LannoVik" };
        try
        {
            Assert.Equal("LannoVik", TranslationManager.GetTranslation("general.appName", "fallback"));
            Assert.Equal("LannoVik", TranslationManager.GetTranslation("labels.general.appName."));
            // Nobody is signed in, so a missing key is not sent to the backend: the fallback text is used.
            Assert.Equal("Cancel", TranslationManager.GetTranslation("general.bttnCancel", "Cancel"));
            Assert.Equal("labels.general.bttnCancel. (not found)", TranslationManager.GetTranslation("general.bttnCancel"));
        }
        finally
        {
            TranslationManager.Translations = new Dictionary<string, string>();
        }
    }
}
