/*
 * Builds a highlight override for one element: a colored diagonal hatch with heavier projection
 * lines, chosen by UI language.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Color = Autodesk.Revit.DB.Color;


namespace Lanlavik.Revit.LannoVik.Model
{
    public class VisualisationElement
    {
        public Element Element { get; set; }
        /// <summary>
        /// Left untouched by CreateVisualisationGraphicSettings and only carried alongside the
        /// highlight settings.
        /// </summary>
        public OverrideGraphicSettings OriginalGraphicSettings { get; set; }
        public OverrideGraphicSettings VisualisationGraphicSettings { get; set; }

        public void CreateVisualisationGraphicSettings(Color color)
        {
            // The pattern is looked up by its localized name; German and Dutch share the German
            // name, and any other language uses the English one.
            var patternName = "Diagonal cross-hatch";

            switch (Application.LanguageType)
            {
                case LanguageType.German:
                case LanguageType.Dutch:
                    patternName = "Diagonale Schraffur";
                    break;
                case LanguageType.Italian:
                    patternName = "Tratteggio diagonale";
                    break;
                case LanguageType.French:
                    patternName = "Hachurage oblique";
                    break;
            }

            // A drafting fill pattern with exactly this name must exist in the element's document,
            // because its Id is used below without a check.
            var fillPattern = FillPatternElement.GetFillPatternElementByName(Element.Document, FillPatternTarget.Drafting, patternName);

            // Each call creates new settings, replacing earlier ones; the same color and pattern
            // go on both foreground and background surfaces.
            VisualisationGraphicSettings = new OverrideGraphicSettings();
            VisualisationGraphicSettings.SetProjectionLineColor(color);
            VisualisationGraphicSettings.SetProjectionLineWeight(2);
            VisualisationGraphicSettings.SetSurfaceForegroundPatternColor(color);
            VisualisationGraphicSettings.SetSurfaceForegroundPatternId(fillPattern.Id);
            VisualisationGraphicSettings.SetSurfaceBackgroundPatternColor(color);
            VisualisationGraphicSettings.SetSurfaceBackgroundPatternId(fillPattern.Id);
            // Revit takes surface transparency as a percentage from 0 to 100.
            VisualisationGraphicSettings.SetSurfaceTransparency(8);
		}
    }
}
