/*
 * Pairs a catalog name with its service data: Type classifies the catalog by the name's suffix,
 * and GetLatestEdition picks the newest-year release that has revisions and returns its year,
 * date, top revision number and format as strings, or null if no release has revisions.
 */
using System;
using System.Linq;

namespace Lanlavik.Revit.LannoVik.Model;

public class AnnotationCatalogInfo
{
    public string Name { get; set; }
    public ServiceInfo ServiceInfo { get; set; }

    public AnnotationCatalogType Type
    {
        get
        {
            var result = AnnotationCatalogType.Unknown;

            // ToUpper makes the suffix test case-insensitive, so "ebkpt" and "EBKPT" both match;
            // any other name stays Unknown.
            if (Name.ToUpper().EndsWith("EBKPT"))
            {
                result = AnnotationCatalogType.EBKPT;
            }

            if (Name.ToUpper().EndsWith("EBKPH"))
            {
                result = AnnotationCatalogType.EBKPH;
            }
            return result;
        }
    }

    public Tuple<string, string, string, string> GetLatestEdition()
    {
        var activeRelease = ServiceInfo.Releases.Where(p => p.Revisions.Count > 0)
                .OrderByDescending(p => p.Year).FirstOrDefault();

        if (activeRelease.NotNull())
        {
            // The default date is written back onto the release itself, e.g. VersionYear "2021"
            // gives "01.01.2021" for this and any later call.
            if (activeRelease.ReleaseDate.IsEmpty())
            {
                activeRelease.ReleaseDate = "01.01." + activeRelease.VersionYear;
            }

            var versionYear = activeRelease.VersionYear;
            var revisionDate = activeRelease.ReleaseDate;
            var revision = activeRelease.Revisions.OrderByDescending(p => p.Number).FirstOrDefault()?.Number.ToString();
            var format = activeRelease.Revisions.OrderByDescending(p => p.Number).FirstOrDefault()?.Format;

            return new Tuple<string, string, string, string>(versionYear, revisionDate, revision, format);
        }
        return null;
    }
}
