/*
 * Describes one position in a code hierarchy and derives its parts from EbkpCode: Segments splits
 * the code, and the LevelNCode properties rebuild dotted prefixes from those parts.
 */
using System;

namespace Lanlavik.Revit.LannoVik.Model;

public class LanlavikPositionInfo
{
	public string EbkpCode { get; set; }

	public string EbkpCodeFormatted { get; set; }

	public string ParentEbkpCode { get; set; }
	
	public string ParentEbkpCodeFormatted { get; set; }
	
	public string Description { get; set; }

	public int Level { get; set; }

	public string Format { get; set; }

	public string Language { get; set; }

	public bool IsUserDefined { get; set; }

	public bool IsCategoryMapped { get; set; }

	public string IsCustomString
    {
        get
        {
            // A user-defined position wins over a category-mapped one.
            if (IsUserDefined)
            {
                return TranslationManager.LabelCustom;
            }
            else if (IsCategoryMapped)
            {
                return TranslationManager.LabelCategory;
            }

            return "";
        }
    }

	public string FullName => EbkpCodeFormatted + " " + Description;

	/// <summary>
	/// Spaces and dots both separate parts, and empty parts are dropped, e.g. "C2.1.3" gives
	/// ["C2","1","3"], so Segment is "3", Level2Code "C2.1" and Level4Code null; the array is
	/// recomputed on every access.
	/// </summary>
	public string[] Segments => !EbkpCode.IsEmpty() ? EbkpCode.Split(new char[] { ' ', '.' }, StringSplitOptions.RemoveEmptyEntries) : null;

	public string Segment => this.Segments.NotNull() ? this.Segments[this.Segments.Length - 1] : null;

	public string Level1Code => this.Segments.NotNull() && this.Segments.Length >= 1 ? this.Segments[0] : null;
    
	public string Level2Code => this.Segments.NotNull() && this.Segments.Length >= 2 ? $"{this.Segments[0]}.{this.Segments[1]}" : null;
    
	public string Level3Code => this.Segments.NotNull() && this.Segments.Length >= 3 ? $"{this.Segments[0]}.{this.Segments[1]}.{this.Segments[2]}" : null;

	public string Level4Code => this.Segments.NotNull() && this.Segments.Length >= 4 ? $"{this.Segments[0]}.{this.Segments[1]}.{this.Segments[2]}.{this.Segments[3]}" : null;

	/// <summary>
	/// Convert.ToInt32 throws if the fourth part is not a whole number, so this needs a numeric
	/// fourth segment.
	/// </summary>
	public int? Level4Number => this.Segments.NotNull() && this.Segments.Length >= 4 ? Convert.ToInt32(this.Segments[3]) : null;
}
