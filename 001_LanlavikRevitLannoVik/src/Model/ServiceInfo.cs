/*
 * Holds a named service and its releases, and picks the newest release that has revisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.Revit.LannoVik.Model;
public class ServiceInfo
{
    public String? Name { get; set; }
    public String Type { get; set; }
    public List<ReleaseInfo> Releases { get; set; } = new List<ReleaseInfo>();

    public ServiceInfo()
    {
        Releases = new List<ReleaseInfo>();
    }

    public ReleaseInfo GetLatest()
    {
        // Releases without revisions are skipped and the highest Year wins; the result is null if
        // no release qualifies.
        return Releases.Where(p=> p.Revisions.Count > 0).OrderByDescending(p => p.Year).FirstOrDefault();
    }
}
