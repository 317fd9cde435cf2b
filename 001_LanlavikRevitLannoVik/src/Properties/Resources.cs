// The add-in's resource values: the appSettings keys and values read from the add-in's App.config, the ribbon's
// button names and icon paths (relative to the add-in folder), the shared-parameter file and the logging names.
namespace Lanlavik.Revit.LannoVik.Properties
{
    /// <summary>
    /// Every member is a const, which C# copies into each compiled caller, so a changed value takes
    /// effect only in code rebuilt against it.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// These keys must match the appSettings entry names exactly, since the settings are found
        /// by this text.
        /// </summary>
        public const string Setting_LanlavikServiceEnvironment = "LanlavikServiceEnvironment";
        public const string Setting_UsePreLogin = "UsePreLogin";
        public const string Setting_BypassInternetCheck = "BypassInternetCheck";
        /// <summary>
        /// Candidate values of the LanlavikServiceEnvironment setting, one for each service
        /// environment.
        /// </summary>
        public const string Value_LanlavikServiceEnvironment_Production = "Production";
        public const string Value_LanlavikServiceEnvironment_Development = "Development";
        public const string Value_LanlavikServiceEnvironment_Testing = "Testing";
        public const string Value_LanlavikServiceEnvironment_Local = "Local";

        public const string RibbonTabName = "LannoVik";
        /// <summary>
        /// Internal names of the ribbon items; Revit requires each item name to be unique within
        /// its panel.
        /// </summary>
        public const string ButtonLogin = "ButtonLogin";
        public const string ButtonLogout = "ButtonLogout";
        public const string ButtonAnnotator = "ButtonAnnotator";
        public const string ButtonExport = "ButtonExport";
        public const string ButtonVisualize = "ButtonVisualize";
        public const string ButtonLicense = "ButtonLicense";
        public const string ButtonInfo = "ButtonInfo";
        public const string ButtonGuide = "ButtonGuide";
        public const string ButtonHelp = "ButtonHelp";
        public const string ButtonSettings = "ButtonSettings";
        public const string TestButtonName = "Test";

        public const string ButtonLoginIcon32 = "/Resources/Icons/login32.png";
        public const string ButtonLogoutIcon32 = "/Resources/Icons/logout32.png";
        public const string ButtonEbkpIcon32 = "/Resources/Icons/ebkp32.png";
        public const string ButtonExportIcon32 = "/Resources/Icons/export32.png";
        public const string ButtonVisualizeIcon32 = "/Resources/Icons/visualize32.png";
        public const string ButtonLicenseIcon32 = "/Resources/Icons/license32.png";
        public const string ButtonInfoIcon32 = "/Resources/Icons/info32.png";
        public const string ButtonGuideIcon32 = "/Resources/Icons/guide32.png";
        public const string ButtonHelpIcon32 = "/Resources/Icons/help32.png";
        public const string ButtonSettingsIcon32 = "/Resources/Icons/settings32.png";

        public const string SharedParameterFile = "/Resources/LanlavikSharedParameters.txt";

        public const string RevitAPI = "Revit";
        public const string GroupName = "TortaDex";
        public const string PluginName = "LannoVik";
    }
}
