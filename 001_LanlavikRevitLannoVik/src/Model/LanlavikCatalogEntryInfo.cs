/*
 * Holds one catalog entry's code, category, edition and flags; IsCustomString turns the flags into
 * a UI label, and AsLastUsed makes a copy marked as recently used.
 */
using System;

namespace Lanlavik.Revit.LannoVik.Model;

public class LanlavikCatalogEntryInfo
{
	/// <summary>
	/// Read-only and set once in the constructor, so each instance, including every AsLastUsed
	/// copy, gets its own new Guid.
	/// </summary>
	public Guid Guid { get;  }

    public string ServiceName { get; set; }

    public string EbkpCode { get; set; }

    public string EbkpCodeFormatted { get; set; }

    public string Category { get; set; }

    public string VersionYear { get; set; }

    public string RevisionDate { get; set; }

    public string Description { get; set; }
    
    public string Format { get; set; }

    public bool IsCustomPosition { get; set; }

    public bool IsCustomMapping { get; set; }

    public bool IsCategoryMapped { get; set; }

    public bool IsLastlyUsed { get; set; }

    public string IsCustomString
    {
        get
        {
            // The order sets priority: last-used wins over custom, and custom wins over
            // category-mapped; with no flag set the label is empty.
            if (IsLastlyUsed)
            {
                return TranslationManager.LabelLast;
            }
            else if (IsCustomPosition || IsCustomMapping)
            {
                return TranslationManager.LabelCustom;
            }
            else if (IsCategoryMapped)
            {
                return TranslationManager.LabelCategory;
            }

            return "";
        }
    }

    public LanlavikCatalogEntryInfo()
    {
        Guid = Guid.NewGuid();
    }

    public LanlavikCatalogEntryInfo AsLastUsed()
    {
        // The copy drops the category and custom-mapping flags but keeps IsCustomPosition; since
        // IsLastlyUsed is true, its label is always LabelLast.
        return new LanlavikCatalogEntryInfo()
        {
            Category = this.Category,
            Description = this.Description,
            EbkpCode = this.EbkpCode,
            EbkpCodeFormatted = this.EbkpCodeFormatted,
            Format = this.Format,
            IsCategoryMapped = false,
            IsCustomPosition = this.IsCustomPosition,
            IsCustomMapping = false,
            RevisionDate = this.RevisionDate,
            ServiceName = this.ServiceName,
            VersionYear = this.VersionYear,
            IsLastlyUsed = true
        };
    }
}
