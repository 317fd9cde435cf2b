/*
 * Catalog kinds, each carrying a Description text; Unknown is zero and the default.
 */
using System.ComponentModel;

namespace Lanlavik.Revit.LannoVik.Model
{
    public enum AnnotationCatalogType
    {
        [Description( "none" )] Unknown,
        [Description("eBKP-H")] EBKPH,
        [Description("eBKP-T")] EBKPT
    }
}
