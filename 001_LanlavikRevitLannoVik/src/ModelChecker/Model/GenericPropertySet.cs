/*
 * Named bag of string attributes for one property set, which GenericIfcInstance reads directly
 * through Attributes.
 */
namespace Lanlavik.Revit.LannoVik.ModelChecker.Model;

public class GenericPropertySet
{
    public string Name { get; set; }

    public Dictionary<string, string> Attributes = new Dictionary<string, string>();

    public GenericPropertySet(string name)
    {
        Name = name;
    }

    public void SetAttribute(string attribute, string value)
    {
        if (Attributes.ContainsKey(attribute))
            Attributes[attribute] = value;
        else
            Attributes.Add(attribute, value);
    }

    /// <summary>
    /// Returns null for a missing key, unlike GenericIfcInstance.GetPropertySetValue, which returns
    /// text markers.
    /// </summary>
    public string GetAttribute(string attribute)
    {
        if (Attributes.ContainsKey(attribute))
            return Attributes[attribute];
        return null;
    }
}
