/*
 * Property bag for one catalog revision shown in the UI, with a selection flag. The parameterless
 * constructor lets callers or serializers fill it through the setters.
 */
using System;
using Lanlavik.Revit.LannoVik.Services.Responses;

namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonAnnotationCatalog
{
    public String Name { get; set; }
    public String DisplayName { get; set; }
    public String VersionYear { get; set; }
    public Int32 Revision { get; set; }
    public String RevisionDate { get; set; }
    public String Format { get; set; }
    public Boolean IsSelected { get; set; }

    public JsonAnnotationCatalog()
    {
    }
}
