/*
 * Carries a position split into four code segments and converts it back into a position record.
 */
namespace Lanlavik.Revit.LannoVik.Model.UI;

// A position as the position dialog's page shows it: the code split into its four segments.
public class JsonSegmentedPosition
{
    public string EbkpCode { get; set; }
    public string EbkpCodeFormatted { get; set; }
    public string EbkpDescription { get; set; }
    public string Format { get; set; }
    public string Segment1 { get; set; }
    public string Segment2 { get; set; }
    public string Segment3 { get; set; }
    public string Segment4 { get; set; }
    public bool IsCustom { get; set; }

    /// <summary>
    /// Always builds a level-4 position whose parent code joins the first three segments with dots;
    /// Segment4 is not read. For example, segments C, 2 and 1 give the parent "C.2.1", and a null
    /// Segment2 gives "C..1".
    /// </summary>
    public LanlavikPositionInfo GetLanlavikPositionInfo()
    {
        return new LanlavikPositionInfo
        {
            EbkpCode = EbkpCode,
            EbkpCodeFormatted = EbkpCodeFormatted,
            Description = EbkpDescription,
            Format = Format,
            Level = 4,
            ParentEbkpCode = $"{Segment1}.{Segment2}.{Segment3}",
            IsUserDefined = IsCustom
        };
    }
}
