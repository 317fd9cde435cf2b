/*
 * Decides which elements the user may pick during an interactive selection. The element check and
 * the reference check end in the same test: a valid model-category element that allows bound
 * parameters, is not a level or cutting element, and has the full classification parameter set.
 * With NotAnnotatedOnly set, elements that are already fully annotated are refused as well.
 */
namespace Lanlavik.Revit.LannoVik.Filters;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Model;

/// <summary>
/// Represents a selection filter for LannoVik, allowing selection of elements based on specific criteria.
/// </summary>
public class PickSelectionFilter(Document document, bool notAnnotatedOnly) : ISelectionFilter
{
    /// <summary>
    /// Gets the value indicating whether the selection should not include elements that are already annotated.
    /// </summary>
    public bool NotAnnotatedOnly { get; } = notAnnotatedOnly;
    /// <summary>
    /// Document Information
    /// </summary>
    public Document Document { get; } = document;
    /// <summary>
    /// Allow selection of choosen element types
    /// </summary>
    /// <param name="elem"></param>
    /// <returns></returns>
    public bool AllowElement(Element elem)
    {
        return HasLanlavikParameters(elem);
    }
    /// <summary>
    /// Allow selection of the referenced element
    /// </summary>
    /// <param name="reference"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool AllowReference(Reference reference, XYZ position)
    {
        try
        {
            // Any exception while resolving or checking the reference refuses that reference
            // instead of ending the pick.
            Element? elem = Document.GetElement(reference.ElementId);
            return HasLanlavikParameters(elem);
        }
        catch
        {
            return false;
        }
    }
    /// <summary>
    /// Determines whether the specified element has valid LANLAVIK parameters.
    /// </summary>
    /// <param name="element">The element to check.</param>
    /// <returns>True if the element has valid LANLAVIK parameters; otherwise, false.</returns>
    private bool HasLanlavikParameters(Element element)
    {
        bool isCutting = element.IsCategoryOf(BuiltInCategory.OST_Cutting);
        bool isLevel = element.IsCategoryOf(BuiltInCategory.OST_Levels);
        // The checks short-circuit in order, so Category is read only for a valid element. Only
        // model categories that allow bound parameters are accepted.
        if (element.NotNull()
            && element.IsValidObject
            && element.Category.NotNull()
            && element.Category.AllowsBoundParameters
            && element.Category.CategoryType == CategoryType.Model
            && !isCutting
            && !isLevel)
        {
            LanlavikParameterSet elementParameterSet = new(element);
            // With NotAnnotatedOnly true, an element whose set is fully annotated returns false,
            // while the same element is pickable when the flag is false. A missing parameter
            // refuses the element in both cases.
            if (elementParameterSet.HasAllParameters)
            {
                if (NotAnnotatedOnly)
                {
                    if (!elementParameterSet.IsFullyAnnotated)
                        return true;
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }
}
