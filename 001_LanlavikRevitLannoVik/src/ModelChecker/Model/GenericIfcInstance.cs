/*
 * Holds one IFC instance with its identifiers, property sets and the errors that rule checks
 * attach to it, read by set and parameter name.
 */
namespace Lanlavik.Revit.LannoVik.ModelChecker.Model;

public class GenericIfcInstance
{
    public string GlobalId { get; set; }
    public string ViewerId { get; set; }
    public string ProblematicIssue { get; set; }
    public List<GenericPropertySet> Metadata { get; set; }

    /// <summary>
    /// Each entry holds code, message and current value, in the order AddError receives them.
    /// </summary>
    public List<Tuple<string, string, string>> Errors { get; set; } = new List<Tuple<string, string, string>>();

    public GenericIfcInstance()
    {
    }

    /// <summary>
    /// Scans every set with this name in list order and returns the first value found; a missing
    /// set or parameter gives a text marker instead of null.
    /// </summary>
    public string GetPropertySetValue(string psetName, string parameterName)
    {
        var psets = Metadata.Where(a => a.Name == psetName).ToList();
        if (psets.Count == 0) return "Pset Not found";

        foreach (var genericPropertySet in psets)
            if (genericPropertySet.Attributes.ContainsKey(parameterName))
                return genericPropertySet.Attributes[parameterName];

        return "ParameterNotFound";
    }

    public bool HasPropertySet(string psetName)
    {
        return Metadata.Any(a => a.Name == psetName);
    }

    public void AddError(string code, string errorMessage, string currentValue)
    {
        Errors.Add(new Tuple<string, string, string>(code, errorMessage, currentValue));
    }
}
