/*
 * Turns the positions of one custom mapping into catalog entries, taking the revision date,
 * service and version from the add-in's currently selected Lanlavik service.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.Revit.LannoVik.Model;

// One custom mapping of the backend: the positions mapped to a Revit type (by type name and category id).
public class ElementTypeData
{
    public string FamilyName { get; set; }
    public int RevitID { get; set; }
    public string Format { get; set; }
    public List<LanlavikPositionInfo> Positions { get; set; } = new List<LanlavikPositionInfo>();

    /// <summary>
    /// Gives one entry per position, each marked as a custom mapping. Category is looked up from
    /// the service for each EbkpCode, and Format comes from the mapping rather than the position.
    /// An empty Positions list gives an empty list.
    /// </summary>
    public List<LanlavikCatalogEntryInfo> GetCatalogEntries()
    {
        var service = Application.LanlavikService;
        return Positions.Select(p => new LanlavikCatalogEntryInfo
        {
            EbkpCode = p.EbkpCode,
            EbkpCodeFormatted = p.EbkpCodeFormatted,
            Description = p.Description,
            Category = service.GetLanlavikCategoryParameterValue(p.EbkpCode),
            Format = Format,
            RevisionDate = service.SelectedRevisionDate,
            ServiceName = service.SelectedServiceName,
            VersionYear = service.SelectedVersionYear,
            IsCustomPosition = p.IsUserDefined,
            IsCustomMapping = true
        }).ToList();
    }
}
