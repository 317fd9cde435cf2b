using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.Revit.LannoVik.Model;

public class ReleaseInfo
{
    public int Year { get; set; }
    public string VersionYear { get; set; }
    public string ReleaseDate { get; set; }
    public List<RevisionInfo> Revisions { get; set; } = new List<RevisionInfo>();

    // The revision with the highest number, or null without revisions.
    public RevisionInfo GetLatest()
    {
        return Revisions.OrderByDescending(p => p.Number).FirstOrDefault();
    }
}
