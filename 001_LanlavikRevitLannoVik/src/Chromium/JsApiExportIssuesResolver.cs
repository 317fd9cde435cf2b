/*
 * Turns element validation results into per-rule summaries for an export-issues page in an
 * embedded Chromium browser and passes the user's clicks back to the host application. One of the
 * two SetIssuesData overloads fills Rules, either from element checks before export or from the
 * IFC validation result after export. LoadPageData then loads the page and, once loading ends,
 * sends Rules as JSON. Table and tree selections come back as JSON, are matched against Rules by
 * RuleName, and are turned into element-selection or export events. SetIssuesData must run before
 * the page finishes loading, because the table is sent only once per load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CefSharp;
using Newtonsoft.Json;
using CefSharp.Wpf;
using Newtonsoft.Json.Serialization;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using System.IO.Compression;
using Autodesk.Revit.UI.Selection;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Lanlavik.Revit.LannoVik.ModelChecker;
using Lanlavik.Revit.LannoVik.ModelChecker.Model;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiExportIssuesResolver : JsApiBase
    {

        /// <summary>
        /// Set by RulesTableSelectionChanged to the entry in Rules whose RuleName matches the
        /// page's selection. It becomes null when nothing matches.
        /// </summary>
        public JsonExportValidationRuleSummary Selectedrule { get; set; }
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.ExportIssuesResolverPage;
        /// <summary>
        /// Rebuilt from scratch by each SetIssuesData call. It is the only source used to look up
        /// rules by RuleName when the page sends a selection.
        /// </summary>
        public List<JsonExportValidationRuleSummary> Rules { get; set; } = new List<JsonExportValidationRuleSummary>();




        #region Construction

        /// <summary>
        /// Constructor to use in DockablePane
        /// </summary>
        public JsApiExportIssuesResolver(ChromiumDockablePane dockablePane, string namespaceName) : base(dockablePane, namespaceName)
        {
        }

        /// <summary>
        /// Constructor to use in ChromiumWindow
        /// </summary>
        public JsApiExportIssuesResolver(ChromiumWindow window, string namespaceName) : base(window, namespaceName)
        {
        }

        #endregion

        #region Data Preparation

        /// <summary>
        /// Builds up to six rules from parameter checks on elements. The same element can appear
        /// under several rules. Rules with no failing element are left out, and those that remain
        /// keep the fixed order service, version, date, category, code, description.
        /// </summary>
        public void SetIssuesData(List<ElementInstanceInfo> list)
        {
            Rules.Clear();

            // An element fails a rule if the parameter is missing or present but different from
            // the revision. For example, annotated but not matching gives false || true, so the
            // element is listed.
            List<ElementInstanceInfo> errorsInstanceService = list.Where(p => !p.IsParameterServiceNameAnnotated || !p.IsParameterServiceNameMatchingRevision).ToList();
            List<ElementInstanceInfo> errorsInstanceVersion = list.Where(p => !p.IsParameterVersionYearAnnotated || !p.IsParameterVersionYearMatchingRevision).ToList();
            List<ElementInstanceInfo> errorsInstanceEditionDate = list.Where(p => !p.IsParameterRevisionDateAnnotated || !p.IsParameterRevisionDateMatchingRevision).ToList();
            List<ElementInstanceInfo> errorsInstanceCategory = list.Where(p => !p.IsParameterCategoryAnnotated || !p.IsParameterCategoryMatchingRevision).ToList();
            // The code rule checks that the code exists in the revision, not that it matches it.
            List<ElementInstanceInfo> errorsInstanceCode = list.Where(p => !p.IsParameterEbkpCodeAnnotated || !p.IsParameterEbkpCodeExistingInRevision).ToList();
            List<ElementInstanceInfo> errorsInstanceDescription = list.Where(p => !p.IsParameterEbkpDescriptionAnnotated || !p.IsParameterEbkpDescriptionMatchingRevision).ToList();

            // Adding only non-empty lists means the page never shows a rule with zero issues.
            if (errorsInstanceService.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rServiceName",
                    Title = TranslationManager.MessagePreExportServiceNotValid,
                    Issues = errorsInstanceService.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceService.Count
                });
            }

            if (errorsInstanceVersion.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rVersionYear",
                    Title = TranslationManager.MessagePreExportEditionNotValid,
                    Issues = errorsInstanceVersion.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceVersion.Count
                });
            }

            if (errorsInstanceEditionDate.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rRevisionDate",
                    Title = TranslationManager.MessagePreExportEditionDateNotValid,
                    Issues = errorsInstanceEditionDate.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceEditionDate.Count
                });
            }

            if (errorsInstanceCategory.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rCategory",
                    Title = TranslationManager.MessagePreExportCategoryNotValid,
                    Issues = errorsInstanceCategory.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceCategory.Count
                });
            }

            if (errorsInstanceCode.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rCode",
                    Title = TranslationManager.MessagePreExportCodeNotValid,
                    Issues = errorsInstanceCode.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceCode.Count
                });
            }

            if (errorsInstanceDescription.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rDescription",
                    Title = TranslationManager.MessagePreExportDescriptionNotValid,
                    Issues = errorsInstanceDescription.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceDescription.Count
                });
            }
        }

        /// <summary>
        /// Builds up to five rules from the IFC validation result, grouping instances by the error
        /// key held in the first item of each error tuple. These keys differ from the pre-export
        /// ones ("rEbkpCode", not "rCode"), and there is no service-name rule here.
        /// </summary>
        public void SetIssuesData(IfcValidationResult result)
        {
            Rules.Clear();

            // Any counts an instance once per key, even if it has several errors with the same
            // key. An instance with errors under two keys appears in both rules.
            List<GenericIfcInstance> errorsInstanceVersionYear = result.ProblematicInstances.Where(p => p.Errors.Any(a => a.Item1 == "rVersionYear")).ToList();
            List<GenericIfcInstance> errorsInstanceRevisionDate = result.ProblematicInstances.Where(p => p.Errors.Any(a => a.Item1 == "rRevisionDate")).ToList();
            List<GenericIfcInstance> errorsInstanceCategory = result.ProblematicInstances.Where(p => p.Errors.Any(a => a.Item1 == "rCategory")).ToList();
            List<GenericIfcInstance> errorsInstanceEbkpCode = result.ProblematicInstances.Where(p => p.Errors.Any(a => a.Item1 == "rEbkpCode")).ToList();
            List<GenericIfcInstance> errorsInstanceEbkpDescription = result.ProblematicInstances.Where(p => p.Errors.Any(a => a.Item1 == "rEbkpDescription")).ToList();

            if (errorsInstanceVersionYear.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rVersionYear",
                    Title = string.Format(TranslationManager.MessagePostExportAttributeNotValid, "rVersionYear"),
                    Issues = errorsInstanceVersionYear.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceVersionYear.Count
                });
            }

            if (errorsInstanceRevisionDate.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rRevisionDate",
                    Title = string.Format(TranslationManager.MessagePostExportAttributeNotValid, "rRevisionDate"),
                    Issues = errorsInstanceRevisionDate.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceRevisionDate.Count
                });
            }

            if (errorsInstanceCategory.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rCategory",
                    Title = string.Format(TranslationManager.MessagePostExportAttributeNotValid, "rCategory"),
                    Issues = errorsInstanceCategory.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceCategory.Count
                });
            }

            if (errorsInstanceEbkpCode.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rEbkpCode",
                    Title = string.Format(TranslationManager.MessagePostExportAttributeNotValid, "rEbkpCode"),
                    Issues = errorsInstanceEbkpCode.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceEbkpCode.Count
                });
            }

            if (errorsInstanceEbkpDescription.Count > 0)
            {
                Rules.Add(new JsonExportValidationRuleSummary()
                {
                    RuleName = "rEbkpDescription",
                    Title = string.Format(TranslationManager.MessagePostExportAttributeNotValid, "rEbkpDescription"),
                    Issues = errorsInstanceEbkpDescription.Select(p => new JsonExportItem(p)).ToList(),
                    InstanceCount = errorsInstanceEbkpDescription.Count
                });
            }
        }

        #endregion

        #region Pages Loading and Data Exchange

        /// <summary>
        /// The handlers are attached before LoadPage so that a fast load or error is not missed.
        /// The rule table is pushed from the loading-state handler, not from here.
        /// </summary>
        public void LoadPageData()
        {
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;

            LoadPage(Target, null);
        }

        /// <summary>
        /// IsLoading false means the load has ended. The handlers detach themselves, so a later
        /// reload does not send the table again, and the table sent is whatever Rules holds at this
        /// moment.
        /// </summary>
        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading) return;

            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;
            SetRulesTableData(Rules);
        }

        /// <summary>
        /// Only LoadError is detached here, so the loading-state handler still pushes the table
        /// after a failed load. Errors during application startup are ignored, and only DNS
        /// failures and lost connectivity show a message to the user.
        /// </summary>
        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            Browser.LoadError -= OnBrowserLoadError;

            if (Application.StartupInProgress) return;

            switch (e.ErrorCode)
            {
                case CefErrorCode.NameNotResolved:
                case CefErrorCode.InternetDisconnected:
                    Application.Logger.Information("[JsApiExportIssuesResolver] OnBrowserLoadError triggered");
                    Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.IfcExport);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Serializes with the base class settings and calls the page's SetTableRules function,
        /// passing the JSON text as its argument. A null list throws instead of sending an empty
        /// table.
        /// </summary>
        public void SetRulesTableData(List<JsonExportValidationRuleSummary> list)
        {
            if (list == null) throw new ArgumentNullException("Unexpected data null value");

            string data = JsonConvert.SerializeObject(list, SerializerSettings);
            Browser.ExecuteScriptAsync("SetTableRules", data);
        }

        /// <summary>
        /// The deserialized rule is used only for its RuleName, and Issues are taken from the
        /// matching entry in Rules. If no entry matches, Selectedrule becomes null and the tree
        /// keeps its old contents.
        /// </summary>
        public void RulesTableSelectionChanged(string json)
        {
            JsonExportValidationRuleSummary rule = JsonConvert.DeserializeObject<JsonExportValidationRuleSummary>(json);

            if (rule.NotNull())
            {
                Selectedrule = Rules.FirstOrDefault(p => p.RuleName == rule.RuleName);

                if (Selectedrule.NotNull())
                {
                    SetRuleDetailsTreeData(Selectedrule.Issues);
                }
            }
        }

        /// <summary>
        /// Selects every element of a rule in the model. The rule is looked up again in Rules, so
        /// the item ids come from the server-side data. Nothing happens unless pre-validation has
        /// been done.
        /// </summary>
        public void GroupSelectRequested(string json)
        {
            JsonExportValidationRuleSummary rule = JsonConvert.DeserializeObject<JsonExportValidationRuleSummary>(json);

            if (rule.NotNull())
            {
                rule = Rules.FirstOrDefault(p => p.RuleName == rule.RuleName);

                if (rule.NotNull())
                {
                    // The two conditions cannot both be true, so at most one selection event is
                    // raised. The mode string tells the handler whether the ids come from element
                    // checks or from the IFC result.
                    if (Application.IfcExportManager.IsPreValidated && !Application.IfcExportManager.IsPostValidated)
                    {
                        // Configure must come before Raise, because the handler reads the
                        // configured ids when the external event runs.
                        IfcElementSelectEventHandler.Configure("PreValidation", rule.Issues.Select(p => p.ItemId).ToList());
                        Application.IfcElementSelectEvent.Raise();
                    }

                    if (Application.IfcExportManager.IsPreValidated && Application.IfcExportManager.IsPostValidated)
                    {
                        IfcElementSelectEventHandler.Configure("PostValidation", rule.Issues.Select(p => p.ItemId).ToList());
                        Application.IfcElementSelectEvent.Raise();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the detail tree through the page's SetTreeRuleDetails function. The same null rule
        /// as for the table applies.
        /// </summary>
        public void SetRuleDetailsTreeData(List<JsonExportItem> list)
        {
            if (list == null) throw new ArgumentNullException("Unexpected data null value");

            string data = JsonConvert.SerializeObject(list, SerializerSettings);
            Browser.ExecuteScriptAsync("SetTreeRuleDetails", data);
        }

        /// <summary>
        /// Works like the group selection but for a single item id, using the same choice between
        /// pre- and post-validation modes.
        /// </summary>
        public void ItemSelectRequested(string json)
        {
            JsonExportItem item = JsonConvert.DeserializeObject<JsonExportItem>(json);

            if (item.NotNull())
            {
                if (Application.IfcExportManager.IsPreValidated && !Application.IfcExportManager.IsPostValidated)
                {
                    IfcElementSelectEventHandler.Configure("PreValidation", new List<string> { item.ItemId });
                    Application.IfcElementSelectEvent.Raise();
                }

                if (Application.IfcExportManager.IsPreValidated && Application.IfcExportManager.IsPostValidated)
                {
                    IfcElementSelectEventHandler.Configure("PostValidation", new List<string> { item.ItemId });
                    Application.IfcElementSelectEvent.Raise();
                }
            }
        }
    
        /// <summary>
        /// Marks the checks already done so the relaunched export skips them. For example, after
        /// both validations both skip flags are set, and the export runs again using the file path
        /// chosen in the exporter pane.
        /// </summary>
        public void ButtonFinishClicked()
        {
            // With no attached export manager, Finish does nothing.
            if (Application.IfcExportManager.NotNull())
            {
                if (Application.IfcExportManager.IsPreValidated) Application.IfcExportManager.SkipPreCheckPause = true;
                if (Application.IfcExportManager.IsPostValidated) Application.IfcExportManager.SkipPostCheckPause = true;

                IfcExportLauncherEventHandler.Configure(Application.UtilityDockablePane.JsApiExporter.SelectedFilePath);
                Application.IfcExportLauncherEvent.Raise();
            }
        }

        /// <summary>
        /// Detaches the export manager first, then closes the utility pane through an external
        /// event rather than directly.
        /// </summary>
        public void ButtonCancelClicked()
        {
            Application.DetachIfcExportManager();
            TerminateDockablePaneEventHandler.Configure(Application.UtilityDockablePane);
            Application.TerminateDockablePaneEvent.Raise();
        }
        #endregion
    }

}
