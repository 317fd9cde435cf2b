/*
 * Response holding a list of articles; its ShowError reports a failed fetch under the Help sender
 * through the status handling of BaseResponse.
 */
using System.Collections.Generic;
using Lanlavik.Revit.LannoVik.Model.UI;

namespace Lanlavik.Revit.LannoVik.Services.Responses
{
    public class ArticleListResponse : BaseResponse
    {
        public List<JsonArticle> Articles { get; set; } = new List<JsonArticle>();

        public void ShowError()
        {
            ShowError(TranslationManager.MessageUnableToRetrieveArticles, MessageSender.Help);
        }
    }
}
