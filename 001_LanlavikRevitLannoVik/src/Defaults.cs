namespace Lanlavik.Revit.LannoVik
{
    // The plugin language offered when the customer holds no licensed language.
    public static class Defaults
    {
        public const string DefaultLanguage = "de";
        public const string DefaultCountry = "CH";
    }
}
