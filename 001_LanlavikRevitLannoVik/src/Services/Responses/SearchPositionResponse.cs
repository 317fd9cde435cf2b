/*
 * Holds the positions returned by a search and turns them into sorted, segmented rows for display;
 * ShowError maps a failed search to a log entry and a translated message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;

namespace Lanlavik.Revit.LannoVik.Services.Responses;

public class SearchPositionResponse : BaseResponse
{
	public List<LanlavikPositionInfo> Positions { get; set; }

    /// <summary>
    /// Positions are sorted by FullName, the formatted code followed by the description, and each
    /// row takes its Format from the service's selected revision, not from the position itself.
    /// </summary>
    public List<JsonSegmentedPosition> GetSegmentList()
    {
        var results = new List<JsonSegmentedPosition>();

        try
        {
            // Segments fill left to right, e.g. "C2.1" gives Segment1 "C2", Segment2 "1" and null
            // for 3 and 4; a null Segments leaves all four null.
            results.AddRange(Positions.OrderBy(p => p.FullName).Select(p => new JsonSegmentedPosition
            {
                EbkpCode = p.EbkpCode,
                EbkpCodeFormatted = p.EbkpCodeFormatted,
                EbkpDescription = p.Description,
                Format = Application.LanlavikService.SelectedRevisionFormat,
                Segment1 = p.Segments?.Length > 0 ? p.Segments[0] : null,
                Segment2 = p.Segments?.Length > 1 ? p.Segments[1] : null,
                Segment3 = p.Segments?.Length > 2 ? p.Segments[2] : null,
                Segment4 = p.Segments?.Length > 3 ? p.Segments[3] : null,
            }));

            return results;
        }
        catch
        {
            return results;
        }
    }
    
    public void ShowError()
    {
        if (!Success)
        {
            if (IsRemoteHostUnreachable)
            {
                Application.Logger.Error("Unable to reach remote host. Probably down.");
                Application.ShowError(TranslationManager.MessageLanlavikIntermediateApiIsDown, MessageSender.Annotator);
            }
            else
            {
                // Unauthorized and Forbidden get specific messages; any other status falls back to
                // a generic search failure logged together with the response.
                switch (StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        Application.Logger.Error("Unable to authorize search request!");
                        Application.ShowError(TranslationManager.MessageUnableToAuthorizeRequest, MessageSender.Annotator);
                        break;
                    case HttpStatusCode.Forbidden:
                        Application.Logger.Error("Unable to search due to expired license!");
                        Application.ShowError(TranslationManager.MessageLicenseRevoked, MessageSender.Annotator);
                        break;
                    default:
                        Application.Logger.Error("Unable to search positions!", this);
                        Application.ShowError(TranslationManager.MessageUnableToSearchPositions, MessageSender.Annotator);
                        break;
                }
            }
        }
    }
}
