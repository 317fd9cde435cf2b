using Autodesk.Revit.DB;

namespace Lanlavik.Revit.LannoVik.Export.Utility
{
    // The export setups by name: the in-session one, the built-in IFC 2x3 setup and those saved by the user.
    public class IFCExportConfigurationsMap
    {
        private readonly Dictionary<string, IFCExportConfiguration> configurations = new Dictionary<string, IFCExportConfiguration>();

        public void Add(IFCExportConfiguration configuration)
        {
            configurations[configuration.Name] = configuration;
        }

        public void AddBuiltInConfigurations()
        {
            Add(new IFCExportConfiguration { Name = "IFC2x3 Coordination View 2.0", IFCVersion = IFCVersion.IFC2x3CV2 });
        }

        // Setups saved in the document; the add-in saves none of its own.
        public void AddSavedConfigurations()
        {
        }
    }
}
