/*
 * Parses a dotted version string into numeric parts and folds them into one weighted integer used
 * for ordering.
 */
using System;

namespace Lanlavik.Revit.LannoVik.Model;

public class RevitVersionInfo
{
    public String VersionName { get; set; } = "-";
    public Int32 Major { get; set; }
    public Int32 Minor { get; set; }
    public Int32 Sub { get; set; }
    public Int32 Number { get; set; }
    public Int32 Hash { get; set; }

    public RevitVersionInfo(String version)
    {
        VersionName = version;
        // Needs at least three numeric parts, and Convert.ToInt32 throws on text. A fourth part is
        // optional and Number stays 0 without it.
        var parts = VersionName.Split('.');
        Major = Convert.ToInt32(parts[0]);
        Minor = Convert.ToInt32(parts[1]);
        Sub = Convert.ToInt32(parts[2]);
        if (parts.Length > 3)
        {
            Number = Convert.ToInt32(parts[3]);
        }

        Hash = Major * 1000000 + Minor * 100000 + Sub * 10000 + Number;
    }

    public Boolean LowerThan(RevitVersionInfo other) => Hash < other.Hash;
}
