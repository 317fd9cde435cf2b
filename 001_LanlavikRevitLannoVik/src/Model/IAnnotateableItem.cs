/*
 * Contract for an element that can be annotated: read-only type and state flags, five settable
 * Lanlavik text fields, the catalog entries available to it, and an Annotate call taking a manager
 * and one entry.
 */
using System.Collections.Generic;
using Lanlavik.Revit.LannoVik.Managers;

namespace Lanlavik.Revit.LannoVik.Model
{
    public interface IAnnotateableItem
    {
        string TypeName { get; }
        bool IsInstance { get; }
        bool IsAnnotated { get; }

        string LanlavikElementServiceName { get; set; }
        string LanlavikElementEbkpCode { get; set; }
        string LanlavikElementCategory { get; set; }
        string LanlavikElementVersionYear { get; set; }
        string LanlavikElementRevisionDate { get; set; }

        List<LanlavikCatalogEntryInfo> AvailableCatalogEntries { get; }

        void Annotate( AnnotationManager manager, LanlavikCatalogEntryInfo catalogEntry );
    }
}
