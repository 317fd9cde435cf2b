/*
 * Wraps one placed model element and caches six classification parameters read from it, so the UI
 * can tell whether the element is tagged and whether its tags match the catalog revision chosen in
 * the global Application.LanlavikService. The values are read in the constructor and read again by
 * Refresh after a write, and every check compares those cached strings against the service's
 * Level1 and Level4 position lists. Annotate does not write anything itself: it hands this object
 * to the annotation event handler and raises the external event. It also reports whether another
 * user owns the element in a workshared model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Services.Responses;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;
using Resources.Strings;
using Category = Autodesk.Revit.DB.Category;
using ElementId = Autodesk.Revit.DB.ElementId;

namespace Lanlavik.Revit.LannoVik.Model;

public class ElementInstanceInfo : IAnnotateableItem
{
    public String InstanceName { get; }
    public String TypeName { get; }
    public ElementId ElementId { get; }
    public ElementTypeInfo Parent { get; }
    public Category Category { get; }

    #region IAnnotateableItem members
    public Boolean IsInstance => true;
    public String LanlavikElementServiceName { get; set; }
    public String LanlavikElementEbkpCode { get; set; }
    public String LanlavikElementEbkpCodeUnformatted { get; set; }
    public String LanlavikElementEbkpDescription { get; set; }
    public String LanlavikElementCategory { get; set; }
    public String LanlavikElementVersionYear { get; set; }
    public String LanlavikElementRevisionDate { get; set; }
    public List<LanlavikCatalogEntryInfo> AvailableCatalogEntries { get; private set; }
    #endregion

    /// <summary>
    /// True only when all six cached parameter values are non-empty; this says nothing about
    /// whether they match the selected revision.
    /// </summary>
    public Boolean IsAnnotated => IsParameterServiceNameAnnotated
                                  && IsParameterVersionYearAnnotated
                                  && IsParameterRevisionDateAnnotated
                                  && IsParameterEbkpCodeAnnotated
                                  && IsParameterEbkpDescriptionAnnotated
                                  && IsParameterCategoryAnnotated;

    public Boolean IsParameterServiceNameAnnotated => LanlavikElementServiceName.NotEmpty();

    public Boolean IsParameterServiceNameMatchingRevision => LanlavikElementServiceName == Application.LanlavikService.SelectedServiceName;

    public Boolean IsParameterVersionYearAnnotated => LanlavikElementVersionYear.NotEmpty();

    public Boolean IsParameterVersionYearMatchingRevision => LanlavikElementVersionYear == Application.LanlavikService.SelectedVersionYear;

    public Boolean IsParameterRevisionDateAnnotated => LanlavikElementRevisionDate.NotEmpty();

    /// <summary>
    /// The stored revision date must be the selected date, then the separator, then the selected
    /// revision number, all joined into one string.
    /// </summary>
    public Boolean IsParameterRevisionDateMatchingRevision =>
        LanlavikElementRevisionDate == Application.LanlavikService.SelectedRevisionDate + StringTable.RevisionDateSeparator() + Application.LanlavikService.SelectedRevisionNumber;

    public Boolean IsParameterEbkpCodeAnnotated => LanlavikElementEbkpCode.NotEmpty();

    /// <summary>
    /// Short-circuit order matters: an empty or null Level4 list gives false before any lookup, and
    /// so does an untagged element.
    /// </summary>
    public Boolean IsParameterEbkpCodeExistingInRevision =>
        Application.LanlavikService.Level4Positions != null
        && Application.LanlavikService.Level4Positions.Count > 0
        && IsParameterEbkpCodeAnnotated
        && Application.LanlavikService.Level4Positions.Any(p => p.EbkpCodeFormatted == LanlavikElementEbkpCode);

    public Boolean IsParameterEbkpDescriptionAnnotated => LanlavikElementEbkpDescription.NotEmpty();

    public Boolean IsParameterEbkpDescriptionMatchingRevision
    {
        get
        {
            if (Application.LanlavikService.Level4Positions != null && Application.LanlavikService.Level4Positions.Count > 0 && IsParameterEbkpDescriptionAnnotated)
            {
                // Looks up the level-4 position by formatted code. If none matches, description is
                // null and the comparison with the non-empty stored text gives false.
                var description = Application.LanlavikService.Level4Positions.FirstOrDefault(p => p.EbkpCodeFormatted == LanlavikElementEbkpCode)?.Description;
                return LanlavikElementEbkpDescription == description;
            }
            return false;
        }
    }

    public Boolean IsParameterCategoryAnnotated => LanlavikElementCategory.NotEmpty();

    public Boolean IsParameterCategoryMatchingRevision
    {
        get
        {
            if (Application.LanlavikService.Level1Positions != null && Application.LanlavikService.Level1Positions.Count > 0 && IsParameterCategoryAnnotated && IsParameterEbkpCodeAnnotated)
            {
                // The level-1 position is found from the first character of the stored code, so a
                // code starting with C is checked against the level-1 entry C;
                // IsParameterEbkpCodeAnnotated guards the [0] index.
                var description = Application.LanlavikService.Level1Positions.FirstOrDefault(p => p.EbkpCodeFormatted == LanlavikElementEbkpCode[0].ToString())?.Description;
                // The expected value is rebuilt as first character, separator, then description,
                // which must equal the stored category exactly.
                var category = $"{LanlavikElementEbkpCode[0]}{StringTable.CategorySeparator()}{description}";
                return LanlavikElementCategory == category;
            }
            return false;
        }
    }


    public ElementInstanceInfo(ElementTypeInfo parent, Element element)
    {
        Parent = parent;
        InstanceName = element.Name + "-" + element.Id.IntegerValue + ")";
        TypeName = parent.TypeName;
        ElementId = element.Id;
        Category = element.Category;
        // Takes the parent's list reference, so this instance sees later changes to the type's
        // catalog entries.
        AvailableCatalogEntries = parent.AvailableCatalogEntries;

        try
        {
            // Each read can throw; the catch logs the element id and rethrows, so a failed read
            // leaves no half-built object behind.
            LanlavikElementServiceName = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikServiceParameterName);
            LanlavikElementEbkpCode = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikEbkpCodeParameterName);
            LanlavikElementEbkpDescription = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikEbkpDescriptionParameterName);
            LanlavikElementCategory = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikCategoryParameterName);
            LanlavikElementVersionYear = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikVersionYearParameterName);
            LanlavikElementRevisionDate = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikRevisionDateParameterName);
        }
        catch (Exception ex)
        {
            Logging.CreateContextLogger<ElementInstanceInfo>().Error(ex, "ElementInstanceInfo instantiation exception for Element.Id '{id}'", element.Id.IntegerValue);
            throw;
        }
    }

    public void Annotate(AnnotationManager manager, LanlavikCatalogEntryInfo catalogEntry)
    {
        try
        {
            // Configure must run before Raise because the event handler acts on the item, manager
            // and entry passed here. The model write happens when the external event runs, not
            // inside this call.
            AnnotateObjectsEventHandler.Configure(this, manager, catalogEntry);
            Application.AnnotateObjectsEvent.Raise();
            Application.FocusRevit();
            // The entry is recorded as last used once the event has been raised, without waiting
            // for the write to succeed.
            manager.SetLastUsedAnnotation(catalogEntry);
        }
        catch (Exception ex)
        {
            Logging.CreateContextLogger<ElementInstanceInfo>().Error(ex, "Unable to annotate single ElementInstanceInfo");
            // Falls back to the built-in string table message when no translated message is
            // loaded.
            Application.ShowError(TranslationManager.MessageUnableToAnnotateInstance ?? StringTable.UnableToAnnotateInstanceMessage(), MessageSender.Annotator);
        }
    }

    /// <summary>
    /// Reads the same six parameters as the constructor, with no catch, so cached values follow the
    /// model after an annotation. Exceptions reach the caller.
    /// </summary>
    public void Refresh(Document document)
    {
        var element = document.GetElement(ElementId);

        LanlavikElementServiceName = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikServiceParameterName);
        LanlavikElementEbkpCode = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikEbkpCodeParameterName);
        LanlavikElementEbkpDescription = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikEbkpDescriptionParameterName);
        LanlavikElementCategory = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikCategoryParameterName);
        LanlavikElementVersionYear = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikVersionYearParameterName);
        LanlavikElementRevisionDate = element.GetLanlavikParameterStringValueByDefinition(Constants.LanlavikRevisionDateParameterName);
    }

    public Boolean IsFreeInCentralModel(Document document)
    {
        return !IsOwnedInCentralModel(document);
    }

    /// <summary>
    /// True only for a workshared document in which another user holds the element. A null or
    /// non-workshared document, or an element held by the current user, counts as free.
    /// </summary>
    public Boolean IsOwnedInCentralModel(Document document)
    {
        if (document == null)
            return false;

        if (!document.IsWorkshared)
            return false;

        var checkOutStatus = WorksharingUtils.GetCheckoutStatus(document, ElementId);
        if (checkOutStatus == CheckoutStatus.OwnedByOtherUser)
            return true;

        return false;
    }
}
