/*
 * Select builds a LanlavikService holding one catalogue with one level-1 and one level-4 position.
 * It publishes the service on the static Application.LanlavikService, so code under test that
 * reads the current selection finds it. Callers invoke Select before using that state.
 */
using System.Runtime.CompilerServices;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services;

namespace Lanlavik.Revit.LannoVik.Tests;

// The service as the annotation settings page leaves it: the selected catalogue and its level-1 and level-4 positions.
// Its constructor reads the registry and WMI, which Linux lacks, so it is created without it.
public static class SelectedCatalog
{
    public static readonly JsonAnnotationCatalog Catalog = new() { Name = "eBKP-H", VersionYear = "2020", Revision = 2, RevisionDate = "2020-01-01", Format = Constants.Ebkp_FLCS2020 };

    public static readonly LanlavikPositionInfo Level1 = new() { EbkpCode = "C", EbkpCodeFormatted = "C", Description = "Konstruktion Gebäude", Level = 1 };

    public static readonly LanlavikPositionInfo Level4 = new() { EbkpCode = "C.2.1.1", EbkpCodeFormatted = "C02.01.01", Description = "Außenwände tragend", Level = 4 };

    public static LanlavikService Select()
    {
        // GetUninitializedObject runs no constructor or field initializer, so every member not set
        // below keeps its default value.
        var service = (LanlavikService)RuntimeHelpers.GetUninitializedObject(typeof(LanlavikService));
        service.SelectedServiceName = Catalog.Name;
        service.SelectedVersionYear = Catalog.VersionYear;
        // The revision is stored as text, so 2 becomes "2".
        service.SelectedRevisionNumber = $"{Catalog.Revision}";
        // The revision date text is the catalogue date, then a resource string, then the revision
        // number.
        service.SelectedRevisionDate = $"{Catalog.RevisionDate}{(global::Resources.Strings.TextResources.StringTable.귵())}{Catalog.Revision}";
        service.SelectedRevisionFormat = Catalog.Format;
        typeof(LanlavikService).GetProperty(nameof(LanlavikService.Level1Positions)).SetValue(service, new List<LanlavikPositionInfo> { Level1 });
        typeof(LanlavikService).GetProperty(nameof(LanlavikService.Level4Positions)).SetValue(service, new List<LanlavikPositionInfo> { Level4 });
        // The target is null because LanlavikService on Application is a static property.
        typeof(Application).GetProperty(nameof(Application.LanlavikService)).SetValue(null, service);
        return service;
    }
}
