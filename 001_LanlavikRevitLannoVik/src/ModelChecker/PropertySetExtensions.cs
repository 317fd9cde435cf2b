using Lanlavik.Revit.LannoVik.ModelChecker.Model;

namespace Lanlavik.Revit.LannoVik.ModelChecker
{
    public static class PropertySetExtensions
    {
        // One instance per IFC GlobalId, carrying the property sets read for it.
        public static List<GenericIfcInstance> GetIfcInstances(this Dictionary<string, List<GenericPropertySet>> propertySets)
        {
            return propertySets.Select(p => new GenericIfcInstance { GlobalId = p.Key, Metadata = p.Value }).ToList();
        }
    }
}
