/*
 * Response carrying the add-in versions; it adds no error reporting of its own.
 */
using System.Collections.Generic;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class PluginVersionListResponse : BaseResponse
    {
        public List<PluginVersion> Versions { get; set; } = new List<PluginVersion>();
    }
}
