/*
 * Holds the outcome of one criterion: name, section, percentage, message, comment, assignee, and
 * the problematic instances with their IDs.
 */
using Lanlavik.Revit.LannoVik.ModelChecker.Model;
namespace Lanlavik.Revit.LannoVik.ModelChecker
{
    public class IfcValidationResult
    {

        public string CriteriaSection { get; set; }
        public string CriteriaName { get; set; }
        public double PercentValue { get; set; }
        public string Comment { get; set; }
        public string CriteriaMessage { get; set; }

        public string AssignedTo { get; set; }
        public List<int> ForgeIDs { get; set; } = new List<int>();
        public List<GenericIfcInstance> ProblematicInstances { get; set; } = new List<GenericIfcInstance>();

        public IfcValidationResult(string name, string section)
        {
            this.CriteriaName = name;
            this.CriteriaSection = section;
        }

        public void AddComment()
        {
            // Falls back to CriteriaMessage only when there is no comment, so an existing comment
            // is kept.
            if (String.IsNullOrEmpty(this.Comment))
            {
                this.Comment = this.CriteriaMessage;
            }
        }
    }
}
