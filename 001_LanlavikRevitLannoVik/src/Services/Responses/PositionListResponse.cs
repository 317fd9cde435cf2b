/*
 * Response carrying a list of positions; it can turn them into one level's segment table and
 * reports failures under the Annotator sender.
 */
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class PositionListResponse : BaseResponse
    {
        public List<LanlavikPositionInfo> Positions { get; set; } = new List<LanlavikPositionInfo>();

        // The rows of the segment table of one level: the last segment of each position of that level.
        public JsonEbkpSegmentList GetSegmentList(int level, string selectedValue = null)
        {
            // Keeps only positions whose Segments array exists and has exactly level entries; for
            // example, level 2 keeps a two-segment position and drops a three-segment one. Every
            // row takes the service's currently selected revision format, not a format from the
            // position.
            return new JsonEbkpSegmentList
            {
                SelectedValue = selectedValue,
                Rows = Positions.Where(p => p.Segments.NotNull() && p.Segments.Length == level)
                    .Select(p => new JsonEbkpSegment
                    {
                        Level = level,
                        Segment = p.Segment,
                        Description = p.Description,
                        Format = Application.LanlavikService.SelectedRevisionFormat
                    }).ToList()
            };
        }

        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToRetrievePositionData, MessageSender.Annotator);
        }
    }
}
