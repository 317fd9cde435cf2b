/*
 * One position returned by a category mapping: its raw and formatted code, description, service
 * and version year.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class CategoryMappedPosition
    {
        public string EbkpCode { get; set; }

        public string EbkpCodeFormatted { get; set; }

        public string Description { get; set; }

        public string Service { get; set; }

        public string VersionYear { get; set; }
    }
}
