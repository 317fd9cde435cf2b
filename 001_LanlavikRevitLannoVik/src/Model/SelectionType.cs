/*
 * Four element selection modes; CurrentViewAll is zero and so the default.
 */
namespace Lanlavik.Revit.LannoVik.Model
{
    public enum SelectionType
    {
        CurrentViewAll,
        CurrentViewOnlyNotAnnotated,
        UserSelection,
        UserSelectionOnlyNotAnnotated
    }
}
