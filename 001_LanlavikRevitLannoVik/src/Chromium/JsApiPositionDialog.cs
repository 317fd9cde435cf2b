/*
 * Drives a four-level position picker page. The user narrows a code by choosing a segment in each
 * of four tables, or jumps there from a search result, and can then create, edit, delete or enlist
 * a custom position. Each table-selection callback stores its segment and clears the deeper
 * tables. It then asks the service for positions under the dot-joined prefix and fills the next
 * table. A search pick sets searchItemSet and all four segment fields, then refills table 1 with
 * its segment selected. While the flag is set, the later level callbacks pass the stored segments
 * along, until the level 3 callback clears it. Forbidden responses close the dialog. Enlisting
 * closes it and returns the chosen position through the window's return data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CefSharp;
using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Commands;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services.Responses;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiPositionDialog : JsApiBase
    {
        /// <summary>
        /// True from a search-result pick until the level 3 callback finishes. While it is set,
        /// each level callback passes the stored segment for the next level to GetSegmentList.
        /// </summary>
        private bool searchItemSet;

        /// <summary>
        /// The position last read from the page. The level 4 selection and every button handler set
        /// it, and TerminateDialog adds it to the return data when enlisting.
        /// </summary>
        public JsonSegmentedPosition CurrentPosition { get; private set; }
        public JsonSegmentedPosition SearchPosition { get; private set; }
        /// <summary>
        /// Snapshot taken when Edit is clicked. Update uses its code to identify the position being
        /// replaced, because the user may have changed the code itself.
        /// </summary>
        public JsonSegmentedPosition BackupPosition { get; private set; }

        /// <summary>
        /// Segments chosen so far, joined with dots for service queries. For example, level 1 "A"
        /// and level 2 "B" query "A.B".
        /// </summary>
        public string Level1Segment { get; private set; }
        public string Level2Segment { get; private set; }
        public string Level3Segment { get; private set; }
        public string Level4Segment { get; private set; }

        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.PositionDialogPage;

        public JsApiPositionDialog(ChromiumDockablePane dockablePane, string namespaceName)
            : base(dockablePane, namespaceName)
        {
        }

        public JsApiPositionDialog(ChromiumWindow window, string namespaceName)
            : base(window, namespaceName)
        {
        }

        public void LoadPageData()
        {
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;
            LoadPage(Target);
        }

        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                return;
            }

            // Detaches both handlers, then fills table 1 from the service's level 1 list with
            // nothing selected.
            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;
            var list = GetLevel1Items();
            SetSegment1TableData(list);
        }

        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            Browser.LoadError -= OnBrowserLoadError;
            if (Application.StartupInProgress)
            {
                return;
            }

            // On connection loss the dialog is closed first, then the error is logged and shown.
            switch (e.ErrorCode)
            {
                case CefErrorCode.InternetDisconnected:
                case CefErrorCode.NameNotResolved:
                    // Close this dialog
                    TerminateDialog();
                    Application.Logger.Information(Strings.loginWebPageError);
                    Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable,
                        MessageSender.Annotator);
                    break;
            }
        }

        // get the selected position
        public JsonSegmentedPosition GetSelectedPosition()
        {
            // Blocks until the script finishes. The outer Result is the task's response, and the
            // inner Result is the value the script returned. That value is turned into text and
            // deserialized.
            var response = Browser.EvaluateScriptAsync(Strings.getSelectedPositionSectionData).Result.Result;
            return JsonConvert.DeserializeObject<JsonSegmentedPosition>(response.ToString());
        }

        public void SearchTextBoxValueChanged(string searchPhrase)
        {
            // Blank or whitespace-only input clears the results table by sending an empty list,
            // without querying the service.
            if (searchPhrase.IsNullOrEmpty() || searchPhrase.IsNullOrWhitespace())
            {
                SetSearchResultsTableData(null);
                return;
            }

            var response = Application.LanlavikService.SearchPositions(searchPhrase);
            // Only a Forbidden failure ends the dialog. Other failures continue and stop below
            // only if no positions came back.
            if (!response.Success && response.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                TerminateDialog();
                response.ShowError();
                return;
            }

            // Property pattern: returns when the response or its Positions list is null, leaving
            // the table unchanged.
            if (response is not { Positions: not null })
            {
                return;
            }

            // A row whose code equals Strings.maxResultsCode gets translated "too many results"
            // and "refine search" texts. Its formatted code is later used to ignore clicks on that
            // row.
            var maxResultsItem = response.Positions.FirstOrDefault(p => p.EbkpCode == Strings.maxResultsCode);
            if (maxResultsItem.NotNull())
            {
                maxResultsItem.EbkpCodeFormatted = TranslationManager.MessageTooManyResults;
                maxResultsItem.Description = TranslationManager.MessageRefineSearch;
            }

            SetSearchResultsTableData(response.GetSegmentList());
        }

        public void SetSearchResultsTableData(List<JsonSegmentedPosition> list)
        {
            // Null becomes an empty list, so the page always receives a JSON array.
            if (list.IsNull())
            {
                list = new List<JsonSegmentedPosition>();
            }

            var json = JsonConvert.SerializeObject(list, SerializerSettings);
            Browser.ExecuteScriptAsync(Strings.setSearchResultsTableData, json);
        }

        public void SearchResultsTableSelectionChanged(string json)
        {
            var item = JsonConvert.DeserializeObject<JsonSegmentedPosition>(json);

            // Clicks on the placeholder row are ignored by comparing its formatted code with the
            // translated message set during search.
            if (item.NotNull() && item.EbkpCodeFormatted != TranslationManager.MessageTooManyResults)
            {
                searchItemSet = true;
                Level1Segment = item.Segment1;
                Level2Segment = item.Segment2;
                Level3Segment = item.Segment3;
                Level4Segment = item.Segment4;

                // Refills table 1 with the found level 1 segment as SelectedValue. The deeper
                // levels use the other stored segments while searchItemSet stays true.
                var list = GetLevel1Items(Level1Segment);
                SetSegment1TableData(list);
            }
        }

        public void SetSegment1TableData(JsonEbkpSegmentList list)
        {
            var json = JsonConvert.SerializeObject(list, SerializerSettings);
            Browser.ExecuteScriptAsync(Strings.setLevel1SectionData, json);
        }

        public void Segment1TableSelectionChanged(string json)
        {
            var item = JsonConvert.DeserializeObject<JsonEbkpSegment>(json);

            if (item.NotNull())
            {
                Level1Segment = item.Segment;
                // Deeper tables are cleared first, so stale rows from a previous choice disappear
                // even if the request below is Forbidden and returns early.
                SetSegment2TableData(new JsonEbkpSegmentList());
                SetSegment3TableData(new JsonEbkpSegmentList());
                SetSegment4TableData(new JsonEbkpSegmentList());

                var response = Application.LanlavikService.GetPositions(Level1Segment);
                // Failures other than Forbidden show an error but still fill table 2 from the same
                // response.
                if (!response.Success)
                {
                    response.ShowError();
                    if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        TerminateDialog();
                        return;
                    }
                }

                // After a search pick, the stored level 2 segment is passed along. Otherwise table
                // 2 gets the plain list.
                if (searchItemSet && Level2Segment.NotNullOrEmpty())
                {
                    SetSegment2TableData(response.GetSegmentList(2, Level2Segment));
                }
                else
                {
                    SetSegment2TableData(response.GetSegmentList(2));
                }
            }
        }

        public void SetSegment2TableData(JsonEbkpSegmentList list)
        {
            var json = JsonConvert.SerializeObject(list, SerializerSettings);
            Browser.ExecuteScriptAsync(Strings.setLevel2SectionData, json);
        }

        public void Segment2TableSelectionChanged(string json)
        {
            var item = JsonConvert.DeserializeObject<JsonEbkpSegment>(json);
            if (item.NotNull())
            {
                Level2Segment = item.Segment;
                SetSegment3TableData(new JsonEbkpSegmentList());
                SetSegment4TableData(new JsonEbkpSegmentList());

                // The level 3 query prefix is the two chosen segments joined by a dot.
                var response = Application.LanlavikService.GetPositions($"{Level1Segment}.{Level2Segment}");
                if (!response.Success)
                {
                    response.ShowError();
                    if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        TerminateDialog();
                        return;
                    }
                }

                if (searchItemSet && Level3Segment.NotNullOrEmpty())
                {
                    SetSegment3TableData(response.GetSegmentList(3, Level3Segment));
                }
                else
                {
                    SetSegment3TableData(response.GetSegmentList(3));
                }
            }
        }

        public void SetSegment3TableData(JsonEbkpSegmentList list)
        {
            var json = JsonConvert.SerializeObject(list, SerializerSettings);
            Browser.ExecuteScriptAsync(Strings.setLevel3SectionData, json);
        }

        public void Segment3TableSelectionChanged(string json)
        {
            var item = JsonConvert.DeserializeObject<JsonEbkpSegment>(json);
            if (item.NotNull())
            {
                Level3Segment = item.Segment;
                SetSegment4TableData(new JsonEbkpSegmentList());

                // The level 4 query prefix joins all three chosen segments.
                var response = Application.LanlavikService.GetPositions($"{Level1Segment}.{Level2Segment}.{Level3Segment}");
                if (!response.Success)
                {
                    response.ShowError();
                    if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        TerminateDialog();
                        return;
                    }
                }

                if (searchItemSet && Level4Segment.NotNullOrEmpty())
                {
                    SetSegment4TableData(response.GetSegmentList(4, Level4Segment));
                }
                else
                {
                    SetSegment4TableData(response.GetSegmentList(4));
                }

                // The search-driven path ends here. The flag is cleared even when no level 4
                // segment was stored, so later manual picks use the plain lists.
                searchItemSet = false;
            }
        }

        public void SetSegment4TableData(JsonEbkpSegmentList list)
        {
            var json = JsonConvert.SerializeObject(list, SerializerSettings);
            Browser.ExecuteScriptAsync(Strings.setLevel4SectionData, json);
        }

        public void Segment4TableSelectionChanged(string json)
        {
            // The JSON argument is not read. The selection is read again from the page instead.
            CurrentPosition = GetSelectedPosition();
        }

        /// <summary>
        /// Returns true only when a custom position was created and table 4 was refilled.
        /// Validation failures, a null selection or a Segment3 that is null or empty all return
        /// false.
        /// </summary>
        public bool ButtonSaveClicked()
        {
            CurrentPosition = GetSelectedPosition();
            if (CurrentPosition.NotNull())
            {
                if (CurrentPosition.EbkpDescription.IsNullOrEmpty())
                {
                    Application.ShowError(TranslationManager.MessagePositionDescriptionIsEmpty,
                        MessageSender.Annotator);
                    return false;
                }

                // The description limit is 250 characters. For example, 251 characters shows the
                // length error and returns false.
                if (CurrentPosition.EbkpDescription.Length > 250)
                {
                    Application.ShowError(TranslationManager.MessagePositionDescriptionInvalidLength,
                        MessageSender.Annotator);
                    return false;
                }

                // Save if position type exist
                if (CurrentPosition.Segment3.NotNullOrEmpty())
                {
                    // Creates the custom position for the annotation manager's current type, using
                    // the code and description entered on the page.
                    var createPosition = Application.LanlavikService.CreateCustomPosition(
                        Application.AnnotationManager.CurrentType, CurrentPosition.EbkpCode,
                        CurrentPosition.EbkpDescription);

                    if (createPosition.NotNull() && createPosition.Success)
                    {
                        var response =
                            Application.LanlavikService.GetPositions(
                                $"{CurrentPosition.Segment1}.{CurrentPosition.Segment2}.{CurrentPosition.Segment3}");
                        // Refills table 4 under the same three-segment prefix, passing the new
                        // position's Segment4.
                        SetSegment4TableData(response.GetSegmentList(4, CurrentPosition.Segment4));
                        return true;
                    }

                    // On failure the error is shown, the dialog is closed if the response is
                    // Forbidden, and false is returned below.
                    createPosition.ShowError();
                    if (createPosition.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        TerminateDialog();
                    }
                }
            }

            return false;
        }

        public void ButtonEditClicked()
        {
            BackupPosition = GetSelectedPosition();
        }

        public bool ButtonUpdateClicked()
        {
            CurrentPosition = GetSelectedPosition();
            if (CurrentPosition.NotNull())
            {
                if (CurrentPosition.EbkpDescription.IsNullOrEmpty())
                {
                    Application.ShowError(TranslationManager.MessagePositionDescriptionIsEmpty,
                        MessageSender.Annotator);
                    return false;
                }

                if (CurrentPosition.EbkpDescription.Length > 250)
                {
                    Application.ShowError(TranslationManager.MessagePositionDescriptionInvalidLength,
                        MessageSender.Annotator);
                    return false;
                }

                // BackupPosition's code names the position being replaced, and CurrentPosition
                // supplies the new code and description. ButtonEditClicked has to run first so
                // BackupPosition is set.
                var response = Application.LanlavikService.UpdateCustomPosition(Application.AnnotationManager.CurrentType,
                    BackupPosition.EbkpCode, CurrentPosition.EbkpCode, CurrentPosition.EbkpDescription);

                // On failure the dialog may be closed first, and then the error is shown.
                if (!response.Success)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        TerminateDialog();
                    }

                    response.ShowError();
                    return false;
                }

                // Update position mapping
                Application.AnnotationManager.UpdatePositionMapping(CurrentPosition.GetLanlavikPositionInfo(),
                    BackupPosition.EbkpCode);

                // Update available positions section
                Application.AnnotationManager.UpdateAvailableAnnotationsSection(false);

                // Table 4 is reloaded under the updated position's prefix, with no segment passed
                // along.
                var positions =
                    Application.LanlavikService.GetPositions(
                        $"{CurrentPosition.Segment1}.{CurrentPosition.Segment2}.{CurrentPosition.Segment3}");
                SetSegment4TableData(positions.GetSegmentList(4));

                return true;
            }

            return false;
        }

        public void ButtonDeleteClicked()
        {
            CurrentPosition = GetSelectedPosition();
            if (CurrentPosition.NotNull())
            {
                // Deletion does not happen here. A confirmation carrying the DeletePosition
                // command is shown, after CurrentPosition has been refreshed from the page.
                Application.ShowConfirmation(
                    TranslationManager.MessagePositionDeleteConfirmation,
                    MessageSender.Annotator,
                    ApplicationCommand.DeletePosition);
            }
        }

        public void ButtonEnlistClicked()
        {
            CurrentPosition = GetSelectedPosition();
            // Only a code that passes the level 4 check can be enlisted. Anything else is ignored
            // without a message.
            if (CurrentPosition.NotNull() && EbkpCodeHelper.IsValidEbkpCodeLevel4(CurrentPosition.EbkpCode))
            {
                // Creates a mapping from the current type to the code, passing the position's
                // custom flag and false.
                var createMappingResponse = Application.LanlavikService.CreateMapping(Application.AnnotationManager.CurrentType, CurrentPosition.EbkpCode, CurrentPosition.IsCustom, false);
                if (createMappingResponse.Success)
                {
                    // Success closes the dialog with enlist set, so CurrentPosition is placed in
                    // the return data.
                    TerminateDialog(true);
                }
                else
                {
                    createMappingResponse.ShowError();
                    if (createMappingResponse.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        TerminateDialog();
                    }
                }
            }
        }

        public void TerminateDialog(bool enlist = false)
        {
            if (enlist)
            {
                // CurrentPosition is stored under SelectedCustomPosition before the close is
                // queued.
                Window.ReturnData.Add(JsonReturnDataKey.SelectedCustomPosition, CurrentPosition);
            }

            // The close is queued on the window's dispatcher, so it runs on the window's thread
            // after the current callback has returned.
            Window.Dispatcher.BeginInvoke(new Action(() => { Window.Close(); }));
        }

        /// <summary>
        /// Builds table 1 from the service's Level1Positions, marking each row as level 1 and
        /// tagging it with the selected revision format. selectedItem becomes SelectedValue and is
        /// null on the first load.
        /// </summary>
        private JsonEbkpSegmentList GetLevel1Items(string selectedItem = null)
        {
            return new JsonEbkpSegmentList
            {
                SelectedValue = selectedItem,
                Rows = Application.LanlavikService.Level1Positions
                    .Select(p =>
                        new JsonEbkpSegment
                        {
                            Level = 1,
                            Segment = p.Level1Code,
                            Description = p.Description,
                            Format = Application.LanlavikService.SelectedRevisionFormat
                        }).ToList()
            };
        }
    }
}
