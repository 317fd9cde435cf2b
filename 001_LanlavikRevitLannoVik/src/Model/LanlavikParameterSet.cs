/*
 * Looks up the six annotation parameters on an element once, at construction; HasAllParameters
 * checks that every lookup found something, and IsFullyAnnotated also checks that each has a
 * non-empty string value.
 */
using Autodesk.Revit.DB;

namespace Lanlavik.Revit.LannoVik.Model;

public class LanlavikParameterSet
{
    public Parameter ServiceParameter { get; private set; }
    public Parameter CategoryParameter { get; private set; }
    public Parameter VersionYearParameter { get; private set; }
    public Parameter RevisionDateParameter { get; private set; }
    public Parameter EbkphCodeParameter { get; private set; }
    public Parameter EbkphDescriptionParameter { get; private set; }

    public bool HasAllParameters => ServiceParameter.NotNull() && CategoryParameter.NotNull() && VersionYearParameter.NotNull() && RevisionDateParameter.NotNull() &&
        EbkphCodeParameter.NotNull() && EbkphDescriptionParameter.NotNull();

    /// <summary>
    /// HasAllParameters comes first so the &amp;&amp; chain stops before calling AsString on a
    /// missing parameter; the string values themselves are read fresh on every access.
    /// </summary>
    public bool IsFullyAnnotated => HasAllParameters && ServiceParameter.AsString().NotNullOrEmpty() && CategoryParameter.AsString().NotNullOrEmpty() && 
        VersionYearParameter.AsString().NotNullOrEmpty() && RevisionDateParameter.AsString().NotNullOrEmpty() && EbkphCodeParameter.AsString().NotNullOrEmpty() && 
        EbkphDescriptionParameter.AsString().NotNullOrEmpty();

    /// <summary>
    /// The Parameter objects are captured here, so a parameter added to the element afterwards is
    /// not seen by this instance.
    /// </summary>
    public LanlavikParameterSet(Element element)
    {
        ServiceParameter = element.GetLanlavikParameterByDefinition(Constants.LanlavikServiceParameterName);
        CategoryParameter = element.GetLanlavikParameterByDefinition(Constants.LanlavikCategoryParameterName);
        VersionYearParameter = element.GetLanlavikParameterByDefinition(Constants.LanlavikVersionYearParameterName);
        RevisionDateParameter = element.GetLanlavikParameterByDefinition(Constants.LanlavikRevisionDateParameterName);
        EbkphCodeParameter = element.GetLanlavikParameterByDefinition(Constants.LanlavikEbkpCodeParameterName);
        EbkphDescriptionParameter = element.GetLanlavikParameterByDefinition(Constants.LanlavikEbkpDescriptionParameterName);
    }
}
