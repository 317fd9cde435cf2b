/*
 * Feeds the about page in the embedded Chromium browser with slider articles fetched from the
 * service. LoadPageData attaches two browser handlers and then loads the page. When loading
 * finishes, the loading-state handler detaches both handlers and requests the article list. It
 * then sends either the fetched articles or a single fallback article to the page through
 * SetAboutSliderContent. The load-error handler only reports a lost or unresolved connection, and
 * stays silent while the application is still starting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CefSharp;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services.Responses;
using Newtonsoft.Json;

using Resources.Strings;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiAboutApplication : JsApiBase
    {
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.AboutApplicationPage;

        public JsApiAboutApplication(Components.ChromiumDockablePane dockablePane, string namespaceName) 
            : base(dockablePane, namespaceName) { }

        public JsApiAboutApplication(Components.ChromiumWindow window,  string namespaceName) 
            : base(window, namespaceName) { }

        /// <summary>
        /// The handlers are attached before LoadPage so that they receive the events raised by this
        /// load.
        /// </summary>
        public void LoadPageData()
        {
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;

            LoadPage(Target);
        }

        /// <summary>
        /// Returns early on every state change that is still loading, so the body runs only once
        /// the page has finished loading.
        /// </summary>
        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                return;
            }

            // Both handlers detach before the fetch, so later reloads of the same browser do not
            // request the articles again unless LoadPageData is called again.
            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;

            JsonArticle article;

            var response = Application.LanlavikService.GetArticleList(TextResources.StringTable.긭깦());

            if (response.Success)
            {
                // The fallback article is only used when the request succeeds but returns zero
                // articles.
                article = new JsonArticle()
                {
                    Title = TextResources.StringTable.긤깁(),
                    Content = TextResources.StringTable.긭기(),
                };

                if (response.Articles.Count > 0)
                {
                    // Copies only Title and Content from each returned article, keeping the
                    // service's order.
                    SetAboutSliderContent(response.Articles.Select(p => new JsonArticle()
                    {
                        Title = p.Title,
                        Content = p.Content,
                    }).ToList());
                }
                else
                {
                    SetAboutSliderContent(new List<JsonArticle>() { article });
                }
            }
            else
            {
                // On a failed request the slider still gets one article, with different content
                // from the empty-list fallback, and the error is shown after the page content is
                // set.
                article = new JsonArticle()
                {
                    Title = TextResources.StringTable.긤깁(),
                    Content = TextResources.StringTable.긭긖()
                };

                SetAboutSliderContent(new List<JsonArticle>() { article });
                response.ShowError();
            }
        }

        /// <summary>
        /// Detaches itself on the first error of any code, so only that first error is examined.
        /// Only the two connectivity codes lead to a log entry and a message.
        /// </summary>
        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            Browser.LoadError -= OnBrowserLoadError;

            if (Application.StartupInProgress)
            {
                return;
            }

            if (e.ErrorCode == CefErrorCode.InternetDisconnected || e.ErrorCode == CefErrorCode.NameNotResolved)
            {
                Application.Logger.Information(TextResources.StringTable.긭긋());
                Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.About);
            }
        }

        /// <summary>
        /// Wraps the list, serialises it with the shared SerializerSettings, and passes the JSON as
        /// the argument of a page-side script function. A null list throws, while an empty list is
        /// sent unchanged.
        /// </summary>
        public void SetAboutSliderContent(List<JsonArticle> list)
        {
            if (list is null)
            {
                throw new ArgumentNullException(TextResources.StringTable.긭깆());
            }

            var container = new JsonListWrapper<List<JsonArticle>>(list);

            var json = JsonConvert.SerializeObject(container, SerializerSettings);

            Browser.ExecuteScriptAsync(TextResources.StringTable.긭김(), json);
        }

        /// <summary>
        /// Opens the fixed Constants.LanlavikUrl through JsApiCommon.
        /// </summary>
        public void AboutLinkClicked()
        {
            JsApiCommon.OpenBrowser(Constants.LanlavikUrl);
        }
    }
}
