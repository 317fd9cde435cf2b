using System.Collections.Generic;
using System.Linq;
using Lanlavik.Revit.LannoVik.ModelChecker.Model;

namespace Lanlavik.Revit.LannoVik.Model.UI;

// One issue row of the export-issues resolver: an element before the export (ItemId = element id) or an IFC
// instance after it (ItemId = IFC GlobalId).
public class JsonExportItem
{
    public string ItemId { get; set; }
    public string Name { get; set; }
    public string TypeName { get; set; }
    public List<string> Errors { get; set; } = new List<string>();

    public JsonExportItem()
    {
    }

    public JsonExportItem(ElementInstanceInfo instance)
    {
        ItemId = instance.ElementId.IntegerValue.ToString();
        Name = instance.InstanceName;
        TypeName = instance.TypeName;
    }

    public JsonExportItem(GenericIfcInstance instance)
    {
        ItemId = instance.GlobalId;
        Name = instance.GetPropertySetValue("Base Attributes", "Name");
        TypeName = instance.GetPropertySetValue("Base Attributes", "Type");
        Errors = instance.Errors.Select(p => $"{p.Item2} ({p.Item3})").ToList();
    }
}
