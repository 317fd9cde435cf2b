/*
 * Fills the help viewer page with a list of articles once the Chromium browser has finished
 * loading it. LoadPageData subscribes two handlers and starts the load. The first state change
 * that is not "loading" detaches both handlers, fetches the article list from the service and
 * sends it to the page as JSON through a script call. When the fetch fails or returns no articles,
 * one placeholder article with a translated message is sent instead, so every branch of that
 * handler sends at least one article. Load errors from a lost connection or a failed name lookup
 * are logged and shown, unless the application is still starting up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CefSharp;
using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services.Responses;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiHelpViewer : JsApiBase
    {
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.HelpViewerPage;

        public JsApiHelpViewer(ChromiumDockablePane dockablePane, string namespaceName)
            : base(dockablePane, namespaceName)
        {
        }

        public JsApiHelpViewer(ChromiumWindow window, string namespaceName)
            : base(window, namespaceName)
        {
        }

        /// <summary>
        /// Handlers are subscribed before LoadPage runs, so the first finished-loading or error
        /// event for this page is not missed.
        /// </summary>
        public void LoadPageData()
        {
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;
            LoadPage(Target);
        }

        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // LoadingStateChanged fires when loading starts and again when it ends. Only the
            // finished state continues, so content is pushed into a loaded page.
            if (e.IsLoading)
            {
                return;
            }

            // Both handlers are removed here, so later navigations in the same browser neither
            // refetch articles nor report errors for this page.
            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;
            var response = Application.LanlavikService.GetArticleList(Strings.lanlavik302Code);

            // This default is used when the service call fails. When the call succeeds but returns
            // nothing, it is replaced below by the "no listings" message.
            var errorArticle = new JsonArticle
            {
                Title = TranslationManager.MessagePageNotAvailable,
                Content = TranslationManager.MessagePageNotAvailableBody
            };

            if (response.Success)
            {
                errorArticle = new JsonArticle
                {
                    Title = TranslationManager.MessageNoListingsTitle, Content = TranslationManager.MessageNoListings
                };

                if (response.Articles.Count != 0)
                {
                    // Maps each service article to the page's JSON shape, keeping only the title
                    // and content.
                    var responseList = response.Articles.Select(p => new JsonArticle
                    {
                        Title = p.Title, Content = p.Content
                    }).ToList();

                    SetHelpBrowserContent(responseList);
                }
                else
                {
                    var responseList = new List<JsonArticle> { errorArticle };
                    SetHelpBrowserContent(responseList);
                }
            }
            else
            {
                var responseList = new List<JsonArticle> { errorArticle };
                SetHelpBrowserContent(responseList);
            }
        }

        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            // Detaches itself on the first error, so at most one message is shown per load.
            Browser.LoadError -= OnBrowserLoadError;
            if (Application.StartupInProgress)
            {
                return;
            }

            // Only connection loss and name-resolution failure are reported. Other error codes are
            // dropped without a message.
            switch (e.ErrorCode)
            {
                case CefErrorCode.InternetDisconnected:
                case CefErrorCode.NameNotResolved:
                    Application.Logger.Information(Strings.loginWebPageError);
                    Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable,
                        MessageSender.Help);
                    break;
            }
        }

        /// <summary>
        /// Serializes the list with the shared SerializerSettings and passes the JSON as the
        /// argument of the page's content-setting script. Null is rejected with
        /// ArgumentNullException rather than being sent as JSON null.
        /// </summary>
        public void SetHelpBrowserContent(List<JsonArticle> list)
        {
            if (list is null)
            {
                throw new ArgumentNullException(Strings.listNotNull);
            }

            var json = JsonConvert.SerializeObject(list, SerializerSettings);

            Browser.ExecuteScriptAsync(Strings.setContentHelpManual, json);
        }

        /// <summary>
        /// Entry point for link clicks on the page. The URL is passed on unchanged.
        /// </summary>
        public void LinkClicked(string url)
        {
            JsApiCommon.OpenBrowser(url);
        }
    }
}
