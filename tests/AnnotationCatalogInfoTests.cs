/*
 * Checks that GetLatestEdition returns the release's VersionYear and ReleaseDate together with the
 * number, as text, and format of its highest revision.
 */
using Lanlavik.Revit.LannoVik.Model;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class AnnotationCatalogInfoTests
{
    [Fact]
    public void LatestEditionIsTheHighestRevisionOfTheNewestRelease()
    {
        var release = new ReleaseInfo { Year = 2020, VersionYear = "2020", ReleaseDate = "01.01.2020" };
        release.Revisions.Add(new RevisionInfo { Number = 1, Format = "old" });
        release.Revisions.Add(new RevisionInfo { Number = 2, Format = "new" });
        var catalog = new AnnotationCatalogInfo { Name = "eBKP-H", ServiceInfo = new ServiceInfo { Releases = { release } } };

        // Revision 2 outranks 1, so "2" and "new" are expected.
        Assert.Equal(Tuple.Create("2020", "01.01.2020", "2", "new"), catalog.GetLatestEdition());
    }
}
