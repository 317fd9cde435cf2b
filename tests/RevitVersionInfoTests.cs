/*
 * Checks that RevitVersionInfo.LowerThan finds an older build lower than a release minimum, but
 * not the reverse.
 */
using Lanlavik.Revit.LannoVik.Model;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class RevitVersionInfoTests
{
    [Fact]
    public void OlderBuildIsLowerThanTheReleaseMinimum()
    {
        var running = new RevitVersionInfo("23.1.10.31");
        var minimum = new RevitVersionInfo("23.1.30.97");

        Assert.True(running.LowerThan(minimum));
        Assert.False(minimum.LowerThan(running));
        // A version with a fourth part does not count as lower than the same first three parts.
        Assert.False(minimum.LowerThan(new RevitVersionInfo("23.1.30")));
    }
}
