/*
 * One add-in version as the service lists it: name, minimum release version, latest flag and
 * download page.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class PluginVersion
    {
        public string VersionName { get; set; }

        public string ReleaseMinVersion { get; set; }

        public bool IsLatest { get; set; }

        public string DownloadPageUrl { get; set; }
    }
}
