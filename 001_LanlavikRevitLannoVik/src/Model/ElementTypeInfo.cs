/*
 * Wraps an element type together with the instances registered under it, and feeds the annotation
 * UI at type level. The constructor walks the category chain up to its root and collects catalog
 * entries from the service's type mapping; instances added through RegisterInstance share that
 * entry list. CurrentInstanceIndex is a cursor used by the previous, current and next methods to
 * move through Instances. The type-level parameter fields are filled from the instances by
 * CheckMixedAnnotations, which also runs whenever HasMixedAnnotations is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Autodesk.Revit.DB;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Services;
using Lanlavik.Revit.LannoVik.Services.Responses;
using TortaDex.Revit.Extensions;
using TortaDex.Revit.Logging;
using Category = Autodesk.Revit.DB.Category;
using ElementId = Autodesk.Revit.DB.ElementId;

namespace Lanlavik.Revit.LannoVik.Model;

public class ElementTypeInfo : IAnnotateableItem
{
    public String TypeName { get; }
    /// <summary>
    /// Holds the .NET class name of the element object passed in, taken from GetType().
    /// </summary>
    public String FamilyName { get; private set; }
    public String RootCategoryName { get; private set; }
    public Int32 RootCategoryID { get; private set; }

    public String FamilyDisplayName => FamilyName + " (" + Category.Name + ")";

    public ElementId ElementId { get; }
    public Category Category { get; }

    public List<ElementInstanceInfo> Instances { get; private set; } = new List<ElementInstanceInfo>();
    public Boolean IsInstance => false;

    #region IAnnotateableItem members

    public List<LanlavikCatalogEntryInfo> AvailableCatalogEntries { get; private set; } = new List<LanlavikCatalogEntryInfo>();

    public Boolean CategoryMappingLoaded { get; set; }

    /// <summary>
    /// A type with no registered instances counts as unannotated, and one untagged instance makes
    /// the whole type unannotated.
    /// </summary>
    public Boolean IsAnnotated
    {
        get
        {
            if (Instances.Count > 0)
            {
                return Instances.All(p => p.IsAnnotated);
            }
            return false;
        }
    }

    /// <summary>
    /// Reading this property has side effects: it overwrites or clears the six type-level parameter
    /// fields.
    /// </summary>
    public Boolean HasMixedAnnotations
    {
        get { return CheckMixedAnnotations(); }
    }

    public Int32 CurrentInstanceIndex { get; set; }
    public String LanlavikElementServiceName { get;  set; }
    public String LanlavikElementEbkpCode { get;  set; }
    public String LanlavikElementEbkpDescription { get;  set; }
    public String LanlavikElementCategory { get;  set; }
    public String LanlavikElementVersionYear { get;  set; }
    public String LanlavikElementRevisionDate { get;  set; }

    /// <summary>
    /// Builds a new list on every read, so edits to the result do not affect Instances.
    /// </summary>
    public List<ElementId> InstanceIds => Instances.Select(p => p.ElementId).ToList();

    #endregion

    public ElementTypeInfo(Element element, LanlavikService service, Boolean external = false)
    {
        TypeName = element.Name;
        FamilyName = element.GetType().Name;
        ElementId = element.Id;
        Category = element.Category;

        RootCategoryID = Category.Id.IntegerValue;
        RootCategoryName = Category.Name;

        // Climbs Parent links until none is left, so the Root fields end at the top category; a
        // top-level category keeps its own id and name.
        var parentCategory = Category;
        while (parentCategory.Parent != null)
        {
            parentCategory = parentCategory.Parent;
            RootCategoryID = parentCategory.Id.IntegerValue;
            RootCategoryName = parentCategory.Name;
        }

        // Mapping rows must match both the type name and the element's own category id, not the
        // root id. Every matching row adds its entries and duplicates are kept. External types
        // skip the lookup and keep an empty list.
        if (!external && service.TypeMapping.NotNull())
        {
            foreach (var entry in service.TypeMapping.Where(p => p.FamilyName == TypeName && p.RevitID == Category.Id.IntegerValue))
            {
                var catalogEntries = entry.GetCatalogEntries();
                if (catalogEntries.Count > 0)
                {
                    AvailableCatalogEntries.AddRange(catalogEntries);
                }
            }
        }
    }

    /// <summary>
    /// Decrements before reading. At index 0 it returns null and leaves the cursor unchanged.
    /// </summary>
    public ElementInstanceInfo GetPreviousInstance()
    {
        if (Instances.Count > 0 && CurrentInstanceIndex > 0)
        {
            CurrentInstanceIndex--;
            return Instances[CurrentInstanceIndex];
        }
        return null;
    }

    /// <summary>
    /// Does no bounds check, so Instances must be non-empty and the cursor in range.
    /// </summary>
    public ElementInstanceInfo GetCurrentInstance()
    {
        return Instances[CurrentInstanceIndex];
    }

    /// <summary>
    /// With 3 instances and the cursor at 2, 2 &lt; 2 fails, so it returns null and the cursor
    /// stays at 2.
    /// </summary>
    public ElementInstanceInfo GetNextInstance()
    {
        if (Instances.Count > 0 && CurrentInstanceIndex < Instances.Count - 1)
        {
            CurrentInstanceIndex++;
            return Instances[CurrentInstanceIndex];
        }
        return null;
    }

    public Boolean CheckMixedAnnotations()
    {
        // The first annotated instance is the reference. If there is none, the fields stay
        // unchanged and the result is false.
        var instance = Instances.FirstOrDefault(p => p.IsAnnotated);
        if (instance.NotNull())
        {
            // Every instance is compared, unannotated ones included, so one tagged and one
            // untagged instance count as mixed. The service name is not compared.
            if(!Instances.All(p=> p.LanlavikElementEbkpCode == instance.LanlavikElementEbkpCode)
               || !Instances.All(p=> p.LanlavikElementEbkpDescription == instance.LanlavikElementEbkpDescription)
               || !Instances.All(p=> p.LanlavikElementCategory == instance.LanlavikElementCategory)
               || !Instances.All(p=> p.LanlavikElementVersionYear == instance.LanlavikElementVersionYear)
               || !Instances.All(p=> p.LanlavikElementRevisionDate == instance.LanlavikElementRevisionDate))
               {
                   // For mixed values the type-level fields are cleared so the UI shows no single
                   // value.
                   LanlavikElementServiceName = null;
                   LanlavikElementEbkpCode = null;
                   LanlavikElementEbkpDescription = null;
                   LanlavikElementCategory = null;
                   LanlavikElementVersionYear = null;
                   LanlavikElementRevisionDate = null;
                   return true;
               }
           
            // When all instances agree, the type takes the reference instance's values, including
            // its service name.
            LanlavikElementServiceName = instance.LanlavikElementServiceName;
            LanlavikElementEbkpCode = instance.LanlavikElementEbkpCode;
            LanlavikElementEbkpDescription = instance.LanlavikElementEbkpDescription;
            LanlavikElementCategory = instance.LanlavikElementCategory;
            LanlavikElementVersionYear = instance.LanlavikElementVersionYear;
            LanlavikElementRevisionDate = instance.LanlavikElementRevisionDate;
        }
        
        return false;
    }

    public void Annotate(AnnotationManager manager, LanlavikCatalogEntryInfo catalogEntry)
    {
        try
        {
            AnnotateObjectsEventHandler.Configure(this, manager, catalogEntry);

            Application.AnnotateObjectsEvent.Raise();
            Application.FocusRevit();

            manager.SetLastUsedAnnotation(catalogEntry);
        }
        catch (Exception ex)
        {
            // Unlike the instance version, the error text includes the exception message.
            manager.Logger.Error(ex, "Unable to annotate single ElementTypeInfo");
            Application.ShowError(TranslationManager.MessageUnableToAnnotateType + ": " + ex.Message, MessageSender.Annotator);
        }
    }

    /// <summary>
    /// The instance constructor reads parameters and may throw, in which case nothing is added. The
    /// instance shares this type's catalog entry list.
    /// </summary>
    public ElementInstanceInfo RegisterInstance(Element element)
    {
        var instanceInfo = new ElementInstanceInfo(this, element);
        Instances.Add(instanceInfo);
        return instanceInfo;
    }

    /// <summary>
    /// Replaces the list with a new ordered copy, so references held to the old list go stale.
    /// CurrentInstanceIndex is not reset and then points at whatever instance now sits at that
    /// position.
    /// </summary>
    public void SortInstances()
    {
        Instances = Instances.OrderBy(p => p.InstanceName).ToList();
    }
}
