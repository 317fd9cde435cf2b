/*
 * Settings for one IFC model check: the input and output file paths, plus the service, version
 * year, revision number, revision date and format passed along with them.
 */
namespace Lanlavik.Revit.LannoVik.ModelChecker
{
    public class IfcModelCheckerOptions
    {
        public string InputFile { get; set; }
        public string OutputFile { get; set; }
        public string ServiceName { get; set; }
        public string VersionYear { get; set; }
        public int Revision { get; set; }
        public DateTime RevisionDate { get; set; }
        public string RevisionFormat { get; set; }
    }
}
