/*
 * Names the key under which a chosen custom position is returned.
 */
namespace Lanlavik.Revit.LannoVik.Model.UI;

// Keys of ChromiumWindow.ReturnData.
public static class JsonReturnDataKey
{
    public const string SelectedCustomPosition = "SelectedCustomPosition";
}
