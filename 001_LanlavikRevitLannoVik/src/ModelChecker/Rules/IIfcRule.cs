/*
 * Rule contract: name, section, and Execute plus Result, both typed IfcValidationResult.
 */
namespace Lanlavik.Revit.LannoVik.ModelChecker.Rules
{
    public interface IIfcRule
    {
        string RuleName { get; }
        string RuleSection { get; }
        IfcValidationResult Result { get; }
        IfcValidationResult Execute();
    }
}
