/*
 * Three visualisation modes; None is zero and so the default value.
 */
namespace Lanlavik.Revit.LannoVik.Model
{
    public enum VisualisationMode
    {
        None,
        Manual,
        SlideShow
    }
}
