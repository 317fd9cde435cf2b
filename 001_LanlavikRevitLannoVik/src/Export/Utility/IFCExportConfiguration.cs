using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

namespace Lanlavik.Revit.LannoVik.Export.Utility
{
    // An IFC export setup: the options the add-in sets, handed to the exporter through IFCExportOptions.
    public class IFCExportConfiguration
    {
        public const string InSessionName = "<In-Session Setup>";

        public string Name { get; set; }
        public IFCVersion IFCVersion { get; set; } = IFCVersion.IFC2x3CV2;
        public IFCFileFormat IFCFileType { get; set; } = IFCFileFormat.Ifc;
        public bool ExportIFCCommonPropertySets { get; set; } = true;
        public bool ExportUserDefinedPsets { get; set; }
        public string ExportUserDefinedPsetsFileName { get; set; } = string.Empty;
        public string ExportUserDefinedParameterMappingFileName { get; set; } = string.Empty;
        public bool IncludeSteelElements { get; set; }
        public bool UseActiveViewGeometry { get; set; }
        public int ActiveViewId { get; set; } = -1;
        public bool ExportLinkedFiles { get; set; }
        public bool StoreIFCGUID { get; set; }

        public static IFCExportConfiguration GetInSession()
        {
            return new IFCExportConfiguration { Name = InSessionName };
        }

        public void UpdateOptions(IFCExportOptions options, ElementId filterViewId)
        {
            options.FileVersion = IFCVersion;
            options.FilterViewId = UseActiveViewGeometry ? filterViewId : ElementId.InvalidElementId;
            options.AddOption("IFCFileType", IFCFileType.ToString());
            options.AddOption("ExportIFCCommonPropertySets", ExportIFCCommonPropertySets.ToString());
            options.AddOption("ExportUserDefinedPsets", ExportUserDefinedPsets.ToString());
            options.AddOption("ExportUserDefinedPsetsFileName", ExportUserDefinedPsetsFileName);
            options.AddOption("ExportUserDefinedParameterMappingFileName", ExportUserDefinedParameterMappingFileName);
            options.AddOption("IncludeSteelElements", IncludeSteelElements.ToString());
            options.AddOption("ActiveViewId", ActiveViewId.ToString());
            options.AddOption("StoreIFCGUID", StoreIFCGUID.ToString());
        }
    }
}
