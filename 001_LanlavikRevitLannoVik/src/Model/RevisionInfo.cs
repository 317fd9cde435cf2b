/*
 * Holds a revision's number, three nullable further numbers, its date as text and its format.
 */
namespace Lanlavik.Revit.LannoVik.Model;

public class RevisionInfo
{
    public int Number { get; set; }
    public int? NumberEN { get; set; }
    public int? NumberFR { get; set; }
    public int? NumberIT { get; set; }
    public string RevisionDate { get; set; }
    public string Format { get; set; }
}
