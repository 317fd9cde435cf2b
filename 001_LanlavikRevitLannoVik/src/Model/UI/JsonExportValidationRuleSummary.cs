/*
 * Collects the issue rows of one export validation rule, together with its name, title and
 * instance count.
 */
using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonExportValidationRuleSummary
{
    public string RuleName { get; set; }
    public string Title { get; set; }
    public List<JsonExportItem> Issues { get; set; } = new List<JsonExportItem>();
    public int InstanceCount { get; set; }
}
