/*
 * Checks the IFC instances held by the validator for eBKP classification properties in the
 * Pset_Revit_Type_Common set and reports what share passed. Execute first copies the validator's
 * options into ConfigurationData, then filters instances by Common_Namec and runs six checks on
 * each remaining one. Each check reads a property and compares it with a constant, a configured
 * value or the Level4Positions list of Application.LanlavikService. On failure it adds an error to
 * the instance and adds the instance once to Result.ProblematicInstances, from which the
 * percentage is derived.
 */
using Lanlavik.Revit.LannoVik.ModelChecker.Model;
using Xbim.Ifc;

namespace Lanlavik.Revit.LannoVik.ModelChecker.Rules;

public class EbkpRule : IIfcRule
{
    /// <summary>
    /// Source of options and instances; this rule only reads from it.
    /// </summary>
    private IfcModelValidator validator;

    public string RuleName { get; }
    public string RuleSection { get; }

    public IfcValidationResult Result { get; private set; }

    #region Configuration Data

    /// <summary>
    /// Filled afresh on each Execute call; the edition, date and name checks read its keys, so they
    /// work only after that step.
    /// </summary>
    public Dictionary<string, string> ConfigurationData { get; set; } = new();

    #endregion

    public EbkpRule(IfcModelValidator validator)
    {
        this.validator = validator;
        RuleName = "LanlavikRulesEbkp";
        RuleSection = "Falcers";
    }

    public IfcValidationResult Execute()
    {
        // A new result per run, so problematic instances from an earlier call are not carried
        // over.
        Result = new IfcValidationResult(RuleName, RuleSection);

        ConfigurationData["ServiceName"] = validator.Options.ServiceName;
        ConfigurationData["VersionYear"] = validator.Options.VersionYear;
        ConfigurationData["Revision"] = validator.Options.Revision.ToString();
        ConfigurationData["RevisionDate"] = validator.Options.RevisionDate.ToString("yyyy-MM-dd");
        ConfigurationData["RevisionFormat"] = validator.Options.RevisionFormat;

        var totalInstances = 0;
        // Instances whose Common_Namec is zBkpBrd or equals an entry at indices 0 to 4 of
        // AllowedCommonNamecValues are skipped and not counted; only the rest go into
        // totalInstances and the six checks.
        foreach (var instance in validator.IfcInstances)
            if (instance.GetPropertySetValue("Pset_Revit_Type_Common", "Common_Namec") != "zBkpBrd")
            {
                var common_namec = instance.GetPropertySetValue("Pset_Revit_Type_Common", "Common_Namec");
                if (common_namec != Constants.AllowedCommonNamecValues[0] &&
                    common_namec != Constants.AllowedCommonNamecValues[1] &&
                    common_namec != Constants.AllowedCommonNamecValues[2] &&
                    common_namec != Constants.AllowedCommonNamecValues[3] &&
                    common_namec != Constants.AllowedCommonNamecValues[4])
                {
                    totalInstances++;
                    // All six checks run even after one fails, so an instance can gather several
                    // errors while being listed once in ProblematicInstances.
                    VerifyClassificationSource(instance);
                    VerifyClassificationLocation(instance);
                    VerifyClassificationEdition(instance);
                    VerifyClassificationEditionDate(instance);
                    VerifyClassificationName(instance);
                    VerifyClassificationReferenceName(instance);
                }
            }

        // Share of checked instances without errors, rounded to two places; e.g. 8 checked with 2
        // problematic gives 100 - 2/8*100 = 75. With nothing checked it stays 0.
        var percentValue = 0.0;
        if (totalInstances != 0)
            percentValue = 100 - (double)Result.ProblematicInstances.Count() / totalInstances * 100;
        Result.PercentValue = Math.Round(percentValue, 2);

        return Result;
    }

    #region Verification Methods

    private string VerifyClassificationLocation(GenericIfcInstance instance)
    {
        var classificationLocation =
            instance.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Location");
        // A missing set or parameter arrives as a text marker rather than null and is compared
        // like any other value; on failure that value is stored as the error's current value.
        if (classificationLocation.IsEmpty() ||
            classificationLocation != Constants.IfcClassificationLocation)
        {
            instance.AddError(Constants.EbkpClassificationLocation,
                string.Format(TranslationManager.MessagePostExportAttributeNotValid,
                    Constants.EbkpClassificationLocation), classificationLocation);
            // Matching by GlobalId keeps each instance in the list once, whichever check fails
            // first; the percentage relies on this count.
            if (!Result.ProblematicInstances.Any(p => p.GlobalId == instance.GlobalId))
                Result.ProblematicInstances.Add(instance);
        }

        return classificationLocation;
    }

    private string VerifyClassificationSource(GenericIfcInstance instance)
    {
        var classificationSource = instance.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Source");
        if (classificationSource.IsEmpty() ||
            classificationSource != Constants.IfcClassificationSource)
        {
            instance.AddError(Constants.EbkpClassificationSource,
                string.Format(TranslationManager.MessagePostExportAttributeNotValid,
                    Constants.EbkpClassificationSource), classificationSource);
            if (!Result.ProblematicInstances.Any(p => p.GlobalId == instance.GlobalId))
                Result.ProblematicInstances.Add(instance);
        }

        return classificationSource;
    }

    private string VerifyClassificationEdition(GenericIfcInstance instance)
    {
        var classificationEdition =
            instance.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Edition");
        // The expected edition is the VersionYear option copied in Execute; an empty configured
        // value fails every instance.
        var expectedValueFromConfig = ConfigurationData["VersionYear"];
        if (expectedValueFromConfig.IsEmpty() ||
            classificationEdition != expectedValueFromConfig)
        {
            instance.AddError(Constants.EbkpClassificationEdition,
                string.Format(TranslationManager.MessagePostExportAttributeNotValid,
                    Constants.EbkpClassificationEdition), classificationEdition);
            if (!Result.ProblematicInstances.Any(p => p.GlobalId == instance.GlobalId))
                Result.ProblematicInstances.Add(instance);
        }

        return classificationEdition;
    }

    private string VerifyClassificationEditionDate(GenericIfcInstance instance)
    {
        var classificationEditionDate =
            instance.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Edition_Date");
        // Compared as text with the option date formatted yyyy-MM-dd, so the property must hold
        // the date in exactly that form.
        var expectedValueFromConfig = ConfigurationData["RevisionDate"];
        if (expectedValueFromConfig.IsEmpty() ||
            classificationEditionDate != expectedValueFromConfig)
        {
            instance.AddError(Constants.EbkpClassificationEditionDate,
                string.Format(TranslationManager.MessagePostExportAttributeNotValid,
                    Constants.EbkpClassificationEditionDate), classificationEditionDate);
            if (!Result.ProblematicInstances.Any(p => p.GlobalId == instance.GlobalId))
                Result.ProblematicInstances.Add(instance);
        }

        return classificationEditionDate;
    }

    private string VerifyClassificationName(GenericIfcInstance instance)
    {
        var classificationName = instance.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Name");
        var expectedValueFromConfig = ConfigurationData["RevisionFormat"];

        // The check fails when the name or the configured format is empty; for the two listed
        // formats the name must also pass IsValidEbkpCodeLevel4, while any other format passes
        // this step without a format check.
        var check = true;
        if (classificationName.NotEmpty() && expectedValueFromConfig.NotEmpty())
            switch (expectedValueFromConfig)
            {
                case Constants.Ebkp_FLCS2020:
                case Constants.Ebkp_FLCS2013E1:
                    check = check && classificationName.IsValidEbkpCodeLevel4(expectedValueFromConfig);
                    break;
            }
        else
            check = false;

        if (!check)
        {
            instance.AddError(Constants.EbkpClassificationName,
                string.Format(TranslationManager.MessagePostExportAttributeNotValid,
                    Constants.EbkpClassificationName), classificationName);
            if (!Result.ProblematicInstances.Any(p => p.GlobalId == instance.GlobalId))
                Result.ProblematicInstances.Add(instance);
        }

        // Only a name that passed the format step is looked up among the level 4 positions, so a
        // single call adds at most one of the two name errors.
        if (check && !Application.LanlavikService.Level4Positions.Any(p => p.EbkpCodeFormatted == classificationName))
        {
            instance.AddError(Constants.EbkpClassificationName,
                string.Format(TranslationManager.MessagePostExportEbkpDoesNotExist,
                    Constants.EbkpClassificationName), classificationName);
            if (!Result.ProblematicInstances.Any(p => p.GlobalId == instance.GlobalId))
                Result.ProblematicInstances.Add(instance);
        }

        return classificationName;
    }


    private string VerifyClassificationReferenceName(GenericIfcInstance instance)
    {
        var classificationName = instance.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Name");
        var description = instance.GetPropertySetValue("Pset_Revit_Type_Common", "Classification_Reference_Name");
        // Uses the same Classification_Name as VerifyClassificationName; when no position matches,
        // that check has already recorded an error, so nothing is added here.
        var lanlavikPosition = Application.LanlavikService.Level4Positions.FirstOrDefault(p =>
            p.EbkpCodeFormatted == classificationName);
        // The property must equal the position's description exactly; an empty description on the
        // position fails every instance using that code.
        if (lanlavikPosition != null)
            if (lanlavikPosition.Description.IsNullOrEmpty() || lanlavikPosition.Description != description)
            {
                instance.AddError(Constants.EbkpClassificationReferenceName,
                    string.Format(TranslationManager.MessagePostExportEbkpDescriptionDoesNotMatch,
                        Constants.EbkpClassificationReferenceName), description);
                if (!Result.ProblematicInstances.Any(p => p.GlobalId == instance.GlobalId))
                    Result.ProblematicInstances.Add(instance);
            }

        return description;
    }

    #endregion
}
