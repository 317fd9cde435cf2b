/*
 * Exports the open model to an IFC 2x3 file tagged with EBKP classification codes, checks
 * annotations before and after, and then publishes the file. Initialize reads the revision from
 * the model, shares it with the application-wide service, creates the needed parameters and
 * activates the annotation 3D view. PreExportCheck builds TypesToAnnotate and EbkpMap from
 * elements visible in the active view and opens the issues pane when any instance lacks a valid
 * annotation. Export writes ExportTemporaryFileName, can export linked models, then
 * PostExportUpdate fills in classification dates and reference names from EbkpMap. PostExportCheck
 * validates that temporary file and, when it passes, moves it to ExportFinalFileName; the caller
 * sets both file names before Export runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Export;
using Lanlavik.Revit.LannoVik.Export.Extension;
using Lanlavik.Revit.LannoVik.Export.Utility;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.ModelChecker;
using Lanlavik.Revit.LannoVik.ModelChecker.Rules;
using Lanlavik.Revit.LannoVik.Services.Responses;
using TortaDex.Revit.Logging;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc2x3.DateTimeResource;
using Xbim.Ifc2x3.ExternalReferenceResource;
using Xbim.Ifc2x3.MeasureResource;
using Xbim.Ifc4.Interfaces;

namespace Lanlavik.Revit.LannoVik.Managers
{
    /// <summary>
    /// Holds the state of one export run across separate calls; the revision fields filled by
    /// Initialize are read later by Export, PostExportUpdate and PostExportCheck, so Initialize has
    /// to succeed first.
    /// </summary>
    public class IfcExportManager
    {
        public Document Document { get; }

        public UIDocument UIDocument { get; }

        /// <summary>
        /// Static, and reassigned by every constructor, so all instances log through the context
        /// logger of the most recently created manager.
        /// </summary>
        public static ILogger Logger { get; private set; }

        /// <summary>
        /// Becomes true only in Initialize, once a revision has been read from the model;
        /// PreExportCheck uses it to choose between a real annotation check and marking every
        /// instance as missing.
        /// </summary>
        public bool ServiceSpecified { get; private set; }

        public string ServiceName { get; private set; }

        public AnnotationCatalogType CatalogType { get; private set; }

        /// <summary>
        /// Used both as the classification edition written into the IFC and as an input to the
        /// post-export validator.
        /// </summary>
        public string VersionYear { get; private set; }

        public DateTime RevisionDate { get; private set; }

        public string RevisionDateString { get; private set; }

        public int Revision { get; private set; }

        public string RevisionFormat { get; private set; }

        /// <summary>
        /// Export writes the IFC to this path, PostExportUpdate rewrites it in place, and
        /// PublishExportedFile moves it to ExportFinalFileName.
        /// </summary>
        public string ExportTemporaryFileName { get; set; }

        /// <summary>
        /// Besides the publish target, this name minus its extension is the base for linked IFC
        /// output names, and it is listed in the error dialog when the host export fails.
        /// </summary>
        public string ExportFinalFileName { get; set; }

        /// <summary>
        /// Replaced on every Export call by a fresh in-session configuration that then gets
        /// overridden, so settings made to it between runs do not carry over.
        /// </summary>
        public IFCExportConfiguration IfcExportConfiguration { get; private set; }

        /// <summary>
        /// Rebuilt from scratch on each successful BuildDataModel call and sorted for display; each
        /// entry groups the registered instances of one type, or holds a single typeless element.
        /// </summary>
        public List<ElementTypeInfo> TypesToAnnotate { get; private set; }

        /// <summary>
        /// Maps an EBKP code to its (description, category) pair; it is never cleared, so across
        /// repeated checks the first instance seen with all three values non-empty keeps the entry.
        /// PostExportUpdate reads the descriptions from here.
        /// </summary>
        public Dictionary<string, Tuple<string, string>> EbkpMap { get; private set; } = new Dictionary<string, Tuple<string, string>>();

        /// <summary>
        /// Keyed by link instance element id; the value is the link instance name text, with
        /// separators added so that repeated names stay distinct, and it is appended to linked IFC
        /// output names.
        /// </summary>
        public Dictionary<ElementId, string> ExportLinksGuidCache { get; private set; } = new Dictionary<ElementId, string>();

        public bool MultipleFiles { get; private set; }

        /// <summary>
        /// Set to false when a pre-check starts and to true once the missing list has been
        /// computed, including when that check fails.
        /// </summary>
        public bool IsPreValidated { get; private set; }

        public bool IsPostValidated { get; private set; }

        /// <summary>
        /// Mirrors the result of the last Export call, including the post-export update.
        /// </summary>
        public bool IsExported { get; private set; }

        public bool PreExportCheckPassed { get; private set; }

        public bool PostExportCheckPassed { get; private set; }

        /// <summary>
        /// Set to true when either check fails and opens the issues pane; only a successful
        /// PublishExportedFile clears it.
        /// </summary>
        public bool IsPaused { get; set; }

        public bool SkipPreCheckPause { get; set; }

        public bool SkipPostCheckPause { get; set; }

        /// <summary>
        /// Instances shown in the issues pane; after a check without a service this holds every
        /// instance.
        /// </summary>
        public List<ElementInstanceInfo> MissingAnnotations { get; private set; }

        public IfcExportManager(Document document, UIDocument uiDocument)
        {
            // The constructor sets up only logging and document references; Initialize must run
            // next to load the revision data.
            Logger = Logging.CreateContextLogger<IfcExportManager>();
            Document = document;
            UIDocument = uiDocument;
        }

        /// <summary>
        /// Returns false after showing the service error when the service call fails, leaving
        /// TypesToAnnotate as it was; otherwise rebuilds TypesToAnnotate and adds to EbkpMap, then
        /// returns true.
        /// </summary>
        private bool BuildDataModel()
        {
            // Retrieve the IfcTypes that Revit can export
            var response = Application.LanlavikService.GetServices();
            // The response only decides whether to go on; none of its data is read here.
            if (response.Success)
            {
                TypesToAnnotate = new List<ElementTypeInfo>();
                var annotatableSystemTypes = Document.GetAnnotatableSystemTypes();
                // Collecting by the active view's id limits the candidates to elements visible in
                // that view, so whichever view is active when this runs decides what gets checked.
                var elements = new FilteredElementCollector(Document, Document.ActiveView.Id)
                    .ToElements();
                var visibleElements = new List<Element>();
                foreach(var element in elements)
                {
                    var elementTypeId = element.GetTypeId();
                    var elementType = Document.GetElement(elementTypeId);
                    var isLevel = element.IsCategoryOf(BuiltInCategory.OST_Levels);
                    // Only levels are dropped here, while elements without a category still reach
                    // the type test.
                    if (element.Category == null || !isLevel)
                    {
                        // && binds tighter than ||, so a DirectShape is kept whatever its type,
                        // while any other element needs an ElementType whose runtime class name
                        // appears among the annotatable system types.
                        if (elementType is ElementType && annotatableSystemTypes.ContainsKey(elementType.GetType().Name)
                            || element is DirectShape)
                        {
                            // Element should be a valid Revit entity of this type and can be exported
                            visibleElements.Add(element);
                        }
                    }
                }
                // Elements without a type share the invalid-id group, for which GetElement finds
                // no type element, so they are handled by the typeless branch below.
                var elementTypes = visibleElements.GroupBy(p => p.GetTypeId()).ToList();
                foreach(var elementGroup in elementTypes)
                {
                    var typeElement = Document.GetElement(elementGroup.Key);
                    if (typeElement.NotNull())
                    {
                        ElementTypeInfo elementTypeInfo = null;
                        // Only instances of built-in categories that allow bound parameters get
                        // registered; if a group has none, no ElementTypeInfo is created for its
                        // type.
                        foreach (var element in elementGroup
                            .Where(p => p.Category.NotNull() && p.Category.AllowsBoundParameters && p.Category.IsBuiltIn()))
                        {
                            // Since groups are keyed by type id, this lookup finds the entry only
                            // from the second qualifying instance onwards; the first one creates
                            // it.
                            elementTypeInfo = TypesToAnnotate.FirstOrDefault(p => p.ElementId == typeElement.Id);
                            if (elementTypeInfo.IsNull())
                            {
                                elementTypeInfo = new ElementTypeInfo(typeElement, Application.LanlavikService);
                                TypesToAnnotate.Add(elementTypeInfo);
                            }
                            var elementInstanceInfo = elementTypeInfo.RegisterInstance(element);
                            // A code is added only when code, description and category are all
                            // non-empty and the code is not already present, so for a code seen
                            // twice the first instance's description wins.
                            if (elementInstanceInfo.LanlavikElementEbkpCode.NotEmpty() && 
                                elementInstanceInfo.LanlavikElementEbkpDescription.NotEmpty() && 
                                elementInstanceInfo.LanlavikElementCategory.NotEmpty() &&
                                !EbkpMap.ContainsKey(elementInstanceInfo.LanlavikElementEbkpCode))
                            {
                                EbkpMap.Add(elementInstanceInfo.LanlavikElementEbkpCode, 
                                    new Tuple<string, string>(elementInstanceInfo.LanlavikElementEbkpDescription, elementInstanceInfo.LanlavikElementCategory));
                            }
                        }
                        // Null here means no instance in the group passed the category filter, so
                        // there is nothing to sort.
                        if (elementTypeInfo.NotNull())
                        {
                            elementTypeInfo.SortInstances();
                        }
                        // Typed groups never fall through to the typeless handling.
                        continue;
                    }
                    // The exact GetType comparison leaves out subclasses, and each matching
                    // element becomes its own ElementTypeInfo built from the instance itself, so
                    // typeless elements are never merged.
                    foreach (var element in elementGroup.Where(p => p.GetType() == typeof(DirectShape) || p.GetType() == typeof(TopographySurface)))
                    {
                        var elementTypeInfo = new ElementTypeInfo(element, Application.LanlavikService);
                        var elementInstanceInfo = elementTypeInfo.RegisterInstance(element);
                        if (elementInstanceInfo.LanlavikElementEbkpCode.NotEmpty() &&
                                elementInstanceInfo.LanlavikElementEbkpDescription.NotEmpty() &&
                                elementInstanceInfo.LanlavikElementCategory.NotEmpty() &&
                                !EbkpMap.ContainsKey(elementInstanceInfo.LanlavikElementEbkpCode))
                        {
                            EbkpMap.Add(elementInstanceInfo.LanlavikElementEbkpCode,
                                new Tuple<string, string>(elementInstanceInfo.LanlavikElementEbkpDescription, elementInstanceInfo.LanlavikElementCategory));
                        }
                        TypesToAnnotate.Add(elementTypeInfo);
                    }

                }
                // Sorted by category, family and type name so the list comes out in a stable order
                // for display.
                TypesToAnnotate = TypesToAnnotate.OrderBy(p => p.Category.Name).ThenBy(p => p.FamilyName).ThenBy(p => p.TypeName).ToList();
                return true;
            }
            response.ShowError();
            return false;
        }

        // Sources: https://forums.autodesk.com/t5/revit-api-forum/ifc2x3-export-linked-revit-models/td-p/7100125
        //          https://forums.autodesk.com/t5/revit-api-forum/multi-model-nbims-exports-using-api/m-p/8337962
        private void ExportLinkedDocuments(Document document, string fileName, Dictionary<ElementId, string> linksGUIDsCache, IFCExportOptions exportOptions)
        {
            // For each link instance found in the cache, groups instances by source model, opens a
            // temporary copy of each model and exports it once with every instance's placement and
            // output name passed as options. Links that cannot be handled are counted and listed
            // in a warning dialog. The options object comes from Export with the link option
            // already set.
            Logger.Information("---------- IFC EXPORT STARTED ----------");
            // Splits off the extension, e.g. "C:/out/model.ifc" gives fileSuffix ".ifc" and base
            // "C:/out/model"; a name with no dot, or a dot only at index 0, exports no links at
            // all.
            int fileSpecID = fileName.LastIndexOf(".");
            if (fileSpecID <= 0) { return; }
            string fileSuffix = fileName.Substring(fileSpecID);
            fileName = fileName.Substring(0, fileSpecID);
            FilteredElementCollector collector = new FilteredElementCollector(document);
            ElementFilter filter = new ElementClassFilter(typeof(RevitLinkInstance));
            List<RevitLinkInstance> linkedFiles = collector.WherePasses(filter).Cast<RevitLinkInstance>().ToList();
            IDictionary<string, int> linkedFilesUsage = new Dictionary<string, int>();
            // Map models to link instances
            IDictionary<string, List<RevitLinkInstance>> modelToLinkMap = new Dictionary<string, List<RevitLinkInstance>>();
            // Look at links, get their documents and corresponding paths/file names
            // Map model paths/file names to their IFC counterparts
            try
            {
                foreach (var linkedFile in linkedFiles)
                {
                    // Only instances recorded by PopulateExportLinksGuidCache, which means those
                    // with a string instance name, are considered.
                    if (linkedFile != null && linksGUIDsCache.Keys.Contains(linkedFile.Id))
                    {
                        Document linkedFileDoc = linkedFile.GetLinkDocument();
                        if (linkedFileDoc != null)
                        {
                            string trueDocumentPath = "";
                            // When the linked project information carries this string parameter,
                            // its value stands in for the model path as the map key and as the
                            // path the copy is made from.
                            Parameter docNumber = linkedFileDoc.ProjectInformation.LookupParameter("ČíŠ×ONë’");
                            if (docNumber != null && docNumber.StorageType == StorageType.String)
                            {
                                trueDocumentPath = docNumber.AsString();
                            }
                            else
                            {
                                trueDocumentPath = linkedFileDoc.PathName;
                            }
                            string documentName = "";
                            // Only forward slashes are searched for, so a path such as
                            // "C:\a\Wing.rvt" has no match and the document title is used as the
                            // name instead.
                            fileSpecID = trueDocumentPath.LastIndexOf("/");
                            if (fileSpecID > 0)
                            {
                                documentName = trueDocumentPath.Substring(fileSpecID + 1);
                            }
                            else
                            {
                                documentName = linkedFileDoc.Title;
                            }
                            // Strips the extension, e.g. "Wing.rvt" becomes "Wing"; this base name
                            // is the key for the usage count.
                            fileSpecID = documentName.LastIndexOf(".");
                            if (fileSpecID > 0)
                            {
                                documentName = documentName.Substring(0, fileSpecID);
                            }
                            if (!linkedFilesUsage.Keys.Contains(documentName))
                            {
                                linkedFilesUsage.Add(documentName, 0);
                            }
                            // Counts instances per base name; a count above 1 later adds the cache
                            // suffix to non-IFC output names so that copies do not overwrite each
                            // other.
                            linkedFilesUsage[documentName]++;
                            // Keyed by full path, so two models in different folders with the same
                            // base name stay separate but still share one usage count.
                            if (!modelToLinkMap.Keys.Contains(trueDocumentPath))
                            {
                                modelToLinkMap.Add(trueDocumentPath, new List<RevitLinkInstance>());
                            }
                            // Link exists and correct model is loaded in
                            modelToLinkMap[trueDocumentPath].Add(linkedFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The first exception stops the mapping loop; models already mapped are still
                // exported below.
                Logger.Error(ex, "Exception encountered while evaluating document IFC paths.");
            }

            // Create lists to store ok and problematic model names, as well as link instances which for whatever reason could not undergo IFC export
            IList<string> consumedLinkedFiles = new List<string>();
            IList<string> failedLinkedFiles = new List<string>();
            IList<ElementId> noDocumentLinks = new List<ElementId>();
            IList<ElementId> nonConformalLinks = new List<ElementId>();
            IList<ElementId> unevenScaleLinks = new List<ElementId>();
            IList<ElementId> mirroredLinks = new List<ElementId>();

            // Try exporting IFCs in temp folder, basing the name off original or project number parameter if available
            foreach (var trueModelPath in modelToLinkMap.Keys)
            {
                // The temporary copy is named after the file part of the model path, e.g.
                // "P:/proj/Wing.rvt" becomes "<temp>/Wing<infix>.rvt", with the infix placed
                // before the extension.
                string modelDir = System.IO.Path.GetTempPath();
                fileSpecID = trueModelPath.LastIndexOf("/");
                if (fileSpecID > 0)
                {
                    modelDir += trueModelPath.Substring(fileSpecID + 1);
                }
                else
                {
                    modelDir += trueModelPath;
                }
                fileSpecID = modelDir.LastIndexOf(".");
                // Some NWCs will not report extension properly
                if (fileSpecID <= 0) { fileSpecID = modelDir.Length; }
                int secondIndex = 1;
                modelDir = modelDir.Insert(fileSpecID, Constants.IFC_EXPORT_INFIX_TEMP);
                // Keep asjusting temp name until it is unique
                while (System.IO.File.Exists(modelDir))
                {
                    // Each retry inserts a further infix, counter and separator at the same index,
                    // in front of the earlier insertions, so the name keeps growing until no file
                    // of that name exists.
                    modelDir = modelDir.Insert(fileSpecID, Constants.IFC_EXPORT_INFIX_TEMP + (++secondIndex) + Constants.IFC_EXPORT_INFIX_SEPARATOR);
                }
                // Create duplicate of IFC to be loaded under temp path
                try
                {
                    System.IO.File.Copy(trueModelPath, modelDir);
                }
                catch { }
                // When the copy failed or produced no file, the model is recorded as consumed and skipped.
                if (!System.IO.File.Exists(modelDir))
                {
                    consumedLinkedFiles.Add(trueModelPath);
                    continue;
                }

                Document targetDoc = null;
                try
                {
                    // Plain and compressed IFC sources are opened as IFC documents and everything
                    // else as a Revit file; any exception during opening becomes a null document
                    // and lands in the failed list.
                    if (trueModelPath.Length >= 4 && trueModelPath.Substring(trueModelPath.Length - 4).ToLower() == Constants.FILE_SUFFIX_IFC)
                    {
                        targetDoc = document.Application.OpenIFCDocument(modelDir);
                    }
                    else if ((trueModelPath.Length >= 7 && trueModelPath.Substring(trueModelPath.Length - 7).ToLower() == Constants.FILE_SUFFIX_IFC_COMPRESSED_GZIP) ||
                        (trueModelPath.Length >= 7 && trueModelPath.Substring(trueModelPath.Length - 7).ToLower() == Constants.FILE_SUFFIX_IFC_COMPRESSED))
                    {
                        targetDoc = document.Application.OpenIFCDocument(modelDir);
                    }
                    else
                    {
                        targetDoc = document.Application.OpenDocumentFile(modelDir);
                    }
                }
                catch { targetDoc = null; }
                if (targetDoc == null)
                {
                    failedLinkedFiles.Add(trueModelPath);
                    continue;
                }

                // Retrieve document configuration scale
                double docScale = UnitUtils.ConvertFromInternalUnits(1,
                    targetDoc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId());
                List<RevitLinkInstance> relevantLinks = modelToLinkMap[trueModelPath];
                IList<string> linkedTransforms = new List<string>();
                IList<string> linkedIFCNames = new List<string>();
                // Evaluate transformed identically to a RVT linked export done from the Revit GUI
                foreach (var trueModelLink in relevantLinks)
                {
                    if (trueModelLink != null)
                    {
                        Document linkedFileDoc = trueModelLink.GetLinkDocument();
                        if (linkedFileDoc == null) { noDocumentLinks.Add(trueModelLink.Id); continue; }
                        Transform trueModelTransform = trueModelLink.GetTransform();
                        // Instances with a non-conformal transform, a reflection or a determinant
                        // other than 1 are skipped and recorded by id; the checks run in that
                        // order, so each instance is recorded under the first one it fails.
                        if (!trueModelTransform.IsConformal)
                        {
                            nonConformalLinks.Add(trueModelLink.Id);
                            continue;   // Cannot handle non-conformal links
                        }
                        if (trueModelTransform.HasReflection)
                        {
                            mirroredLinks.Add(trueModelLink.Id);
                            continue;   // Cannot handle mirrored links
                        }
                        if (!MathUtil.IsAlmostEqual(trueModelTransform.Determinant, 1.0))
                        {
                            unevenScaleLinks.Add(trueModelLink.Id);
                            continue;   // Cannot handle uneven scale links
                        }
                        // Retrieve instance name if no project info name is available
                        string linkedIFCName = "";
                        // Builds the base output name from the model path the same way as in the
                        // first pass, falling back to the document title when there is no slash.
                        fileSpecID = trueModelPath.LastIndexOf("/");
                        if (fileSpecID > 0)
                        {
                            linkedIFCName = trueModelPath.Substring(fileSpecID + 1);
                        }
                        else
                        {
                            linkedIFCName = linkedFileDoc.Title;
                        }
                        fileSpecID = linkedIFCName.LastIndexOf(".");
                        if (fileSpecID > 0)
                        {
                            linkedIFCName = linkedIFCName.Substring(0, fileSpecID);
                        }
                        // Assign custom name to IFC if either of the two conditions are met:
                        // 1) Host RVT will be turned into IFC file
                        // 2) Another instance of the same model is also present in the file
                        if ((trueModelPath.Length >= 4 && trueModelPath.Substring(trueModelPath.Length - 4).ToLower() == Constants.FILE_SUFFIX_IFC) ||
                            (trueModelPath.Length >= 7 && trueModelPath.Substring(trueModelPath.Length - 7).ToLower() == Constants.FILE_SUFFIX_IFC_COMPRESSED_GZIP) ||
                            (trueModelPath.Length >= 7 && trueModelPath.Substring(trueModelPath.Length - 7).ToLower() == Constants.FILE_SUFFIX_IFC_COMPRESSED))
                        {
                            // Export host IFC under dedicated folder with links export to standard location
                            string hostIfcDirectory = fileName;
                            fileSpecID = hostIfcDirectory.LastIndexOf("/");
                            if (fileSpecID > 0)
                            {
                                hostIfcDirectory = hostIfcDirectory.Substring(0, fileSpecID + 1);
                            }
                            else
                            {
                                hostIfcDirectory = "";
                            }
                            linkedIFCName = hostIfcDirectory + linkedIFCName + Constants.IFC_EXPORT_INFIX_SEPARATOR;
                            linkedIFCName += linksGUIDsCache[trueModelLink.Id];
                        }
                        else
                        {
                            // Non-IFC sources become "<host base><sep><base>", e.g.
                            // "C:/out/model<sep>Wing", with "<sep><cache value>" added only when
                            // the base name was counted more than once.
                            bool hasDuplicateFileName = linkedFilesUsage[linkedIFCName] > 1;
                            // Every IFC that isn't host IFC must be secured against overriding any other IFC with the same name
                            linkedIFCName = fileName + Constants.IFC_EXPORT_INFIX_SEPARATOR + linkedIFCName;
                            // Only append GUID if there exists a duplicate in the model
                            if (hasDuplicateFileName)
                            {
                                // Note that guids are added because model REFERENCES use them identify children, not names
                                // This will cause broken references between models in those instances that are out of sync in terms of names
                                linkedIFCName += Constants.IFC_EXPORT_INFIX_SEPARATOR;
                                linkedIFCName += linksGUIDsCache[trueModelLink.Id]; 
                            }
                        }
                        // Every linked output reuses the host file's extension.
                        linkedIFCName += fileSuffix;
                        linkedIFCNames.Add(linkedIFCName);

                        // Scale offset adjustment - model loaded in to be exported is always meters
                        trueModelTransform.Origin *= docScale;
                        linkedTransforms.Add(trueModelTransform.Serialize());
                    }
                }

                // The transaction is always rolled back, so the export's edits to the temporary
                // document are discarded; the document is then closed without saving and its
                // temporary copy deleted.
                using (Transaction ta = new Transaction(targetDoc, "IFC Export Transform"))
                {
                    ta.Start();
                    FailureHandlingOptions failOpt = ta.GetFailureHandlingOptions();
                    // Keeps the failure messages instead of clearing them when the transaction is
                    // rolled back.
                    failOpt.SetClearAfterRollback(false);
                    ta.SetFailureHandlingOptions(failOpt);
                    {
                        try
                        {
                            // Option layout for three instances: the count "3", transforms under
                            // LHS, LHS2 and LHS3, and names under RHS2 and RHS3. The first name
                            // instead supplies the export folder and file name. When every
                            // instance was rejected, indexing the empty name list throws; the
                            // catch logs this and nothing is exported for that model.
                            int targets = linkedIFCNames.Count;
                            exportOptions.AddOption(Constants.IFC_EXPORT_MULTIPLEFILES, targets.ToString());
                            for (int i = 0; i < targets; i++)
                            {
                                string lhsName = i > 0 ? (Constants.IFC_EXPORT_INFIX_LHS + (i + 1).ToString()) : Constants.IFC_EXPORT_INFIX_LHS;
                                exportOptions.AddOption(lhsName, linkedTransforms[i]);
                                if (i > 0)
                                {
                                    lhsName = Constants.IFC_EXPORT_INFIX_RHS + (i + 1).ToString();
                                    exportOptions.AddOption(lhsName, linkedIFCNames[i]);
                                }
                            }
                            string exportPath = System.IO.Path.GetDirectoryName(linkedIFCNames[0]);
                            string exportName = System.IO.Path.GetFileName(linkedIFCNames[0]);
                            targetDoc.Export(exportPath, exportName, exportOptions);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "IFC Export failed while processing transformed model linked file.");
                        }
                        ta.RollBack();
                        targetDoc.Close(false);
                        try
                        {
                            // The temporary copy is removed, and a failed delete is ignored.
                            System.IO.File.Delete(modelDir);
                        }
                        catch { }
                    }
                }
            }

            // Adds up model-level problems (consumed, failed) and instance-level ones (no
            // document, transform rejects) into one count for the dialog.
            int issues = consumedLinkedFiles.Count + failedLinkedFiles.Count + noDocumentLinks.Count + nonConformalLinks.Count + unevenScaleLinks.Count + mirroredLinks.Count;
            if (issues > 0)
            {
                using (TaskDialog dialog = new TaskDialog("IFC Export Details"))
                {
                    dialog.MainInstruction = string.Format("IFC Export encountered issues exporting {0} linked files and was forced to skip exporting them instead.", issues);
                    dialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                    dialog.TitleAutoPrefix = false;
                    string messageString = "";
                    // Each helper starts a new line whenever the message is already non-empty,
                    // even when its own list is empty, so sections with nothing to show can leave
                    // blank lines.
                    AddExpandedStringContent(ref messageString,
                        "Files not part of a model and will not update on save: {0}", consumedLinkedFiles);
                    AddExpandedStringContent(ref messageString,
                        "Files not exported due to transform issues: {0}", failedLinkedFiles);
                    AddExpandedElementIdContent(ref messageString,
                        "Missing document for the following linked instances: {0}", noDocumentLinks);
                    AddExpandedElementIdContent(ref messageString,
                        "Not uniformly scaled linked instances: {0}", unevenScaleLinks);
                    AddExpandedElementIdContent(ref messageString,
                        "Mirrored linked instances: {0}", mirroredLinks);
                    AddExpandedElementIdContent(ref messageString,
                        "Not conformally placed linked instances: {0}", nonConformalLinks);
                    dialog.ExpandedContent = messageString;
                    dialog.Show();
                }
            }
        }

        // Attempt to load the specific version of the Common assembly 
        // that is used by this plug-in, but is not loaded by Revit.
        // Load it from the plug-in install folder if in case of failure.
        // This will help avoiding assembly resolution problems later on.
        private void TryLoadCommonAssembly()
        {
            // The file name is the library name plus the extension constant, looked for next to
            // the executing assembly.
            string commonName = Constants.LanlavikCommonLibraryName;
            string commonFileName = commonName + Constants.DllExtension;

            var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            if (executingAssembly == null)
                return;

            // An assembly with the same simple name that is already loaded ends the method without
            // checking its version.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == commonName)
                {
                    // No need to do anything if the assembly is already loaded
                    return;
                }
            }

            var executingFolder = System.IO.Path.GetDirectoryName(executingAssembly.Location);
            var commonLocation = System.IO.Path.Combine(executingFolder, commonFileName);

            // When the file is absent, nothing is loaded and no error is raised.
            if (System.IO.File.Exists(commonLocation) && System.Reflection.Assembly.LoadFrom(commonLocation) == null)
            {
                Logger.Error("Common assembly was not found in the plug-in install folder.");
                throw new System.IO.FileLoadException(
                    $"The assembly '{commonFileName}' failed to load from the following folder: " + executingFolder);
            }
        }

        /// <summary>
        /// Appends one section with the items joined by semicolons, e.g. ["a","b"] fills the
        /// placeholder of the format string with the joined text; an empty list adds nothing but
        /// the line break.
        /// </summary>
        private void AddExpandedStringContent(ref string messageString, string formatString, IList<string> items)
        {
            if (messageString != "")
            {
                messageString = messageString + "\r\n";
            }
            if (items.Count > 0)
            {
                messageString = messageString + string.Format(formatString, items.AsSemicolonSeparatedString());
            }
        }

        /// <summary>
        /// Same as the string variant, but joins element ids with commas.
        /// </summary>
        private void AddExpandedElementIdContent(ref string messageString, string formatString, IList<ElementId> items)
        {
            if (messageString != "")
            {
                messageString = messageString + "\r\n";
            }
            if (items.Count > 0)
            {
                messageString = messageString + string.Format(formatString, items.AsCommaSeparatedString());
            }
        }

        /// <summary>
        /// Rebuilds the map from link instance id to instance name. For every cached value that
        /// starts with the new name, ignoring case, one separator is appended. Example: three links
        /// all named "A" give "A", "A&lt;sep&gt;" and "A&lt;sep&gt;&lt;sep&gt;"; a cached "AB" also
        /// makes a later "A" become "A&lt;sep&gt;". Results depend on collector order.
        /// </summary>
        private void PopulateExportLinksGuidCache()
        {
            ExportLinksGuidCache.Clear();
            FilteredElementCollector collector = new FilteredElementCollector(Document);
            collector.WhereElementIsNotElementType().OfCategory(BuiltInCategory.OST_RvtLinks);
            foreach (ElementId elementId in collector.ToElementIds())
            {
                Element element = Document.GetElement(elementId);
                if (element != null)
                {
                    Parameter documentNameParameter = element.get_Parameter(BuiltInParameter.RVT_LINK_INSTANCE_NAME);
                    if (documentNameParameter != null && documentNameParameter.HasValue &&
                        documentNameParameter.StorageType == StorageType.String)
                    {
                        string valueToApply = documentNameParameter.AsString();
                        string provisionalValue = valueToApply.ToLower();
                        foreach (var cachedName in ExportLinksGuidCache)
                        {
                            if (cachedName.Value.ToLower().IndexOf(provisionalValue) == 0)
                            {
                                valueToApply = valueToApply + Constants.IFC_EXPORT_INFIX_SEPARATOR;
                            }
                        }
                        ExportLinksGuidCache.Add(element.Id, valueToApply);
                    }
                }
            }
        }

        private void OnExportResultsFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Restores the 3D view that was active before the annotation view took over.
            UIDocument.RestoreOriginal3DView();
        }

        public bool Initialize()
        {
            // Returns false when no revision is found, when the annotation view cannot be
            // activated, or when an exception occurs; in every case an error is shown.
            Logger.Information("IFC Export initialize, document path~{docPath}", Document.PathName);
            try
            {
                Application.BlockUI(TranslationManager.MessageBuildingAnnotationSchemaInProgress);
                // Get EBKP revision
                var jsonRevision = Document.GetEbkpRevisionFromModel();
                if (jsonRevision.IsNull())
                {
                    Application.Logger.Error("Unable to resolve EBKP revision from IFC configuration file.");
                    Application.ShowError(TranslationManager.MessageServiceNotSpecified, MessageSender.IfcExport);
                    Application.UnblockUI();
                    return false;
                }
                ServiceSpecified = true;
                ServiceName = jsonRevision.Name;
                VersionYear = jsonRevision.VersionYear;
                Revision = jsonRevision.Revision;
                // Throws when the date cannot be converted; the catch below then reports the
                // export as failed.
                RevisionDate = jsonRevision.RevisionDate.ConvertToDateTime().Value;
                RevisionFormat = jsonRevision.Format;
                // Set service manager
                Application.LanlavikService.SelectedServiceName = jsonRevision.Name;
                Application.LanlavikService.SelectedVersionYear = jsonRevision.VersionYear;
                Application.LanlavikService.SelectedRevisionNumber = jsonRevision.Revision.ToString();
                Application.LanlavikService.SelectedRevisionDate = jsonRevision.RevisionDate;
                Application.LanlavikService.SelectedRevisionFormat = jsonRevision.Format;
                TryLoadCommonAssembly();
                // Creates the parameters that the annotations and the classification field are
                // read from, before any export runs.
                Application.CreateLanlavikParameters(Document);
                IFCExportConfigurationsMap configurationsMap = new IFCExportConfigurationsMap();
                // Search for the Revit default "In-Session" IFC export configuration
                configurationsMap.Add(IFCExportConfiguration.GetInSession());
                configurationsMap.AddBuiltInConfigurations();
                configurationsMap.AddSavedConfigurations();
                // Create (or fetch) annotation 3D view
                Application.Annotator3DView = UIDocument.CreateAndActivateAnnotation3DView();
                if (Application.Annotator3DView.IsNull())
                {
                    Application.Logger.Error("Unable to create/activate annotation 3D view.");
                    Application.ShowError(TranslationManager.MessageUnableToSwitch3DViewForObserve, MessageSender.IfcExport);
                    Application.UnblockUI();
                    return false;
                }
            }
            catch (Exception ex)
            {
                Application.Logger.Error(ex, "Unhandled exception encountered while checking annotation schema status.");
                Application.ShowError(TranslationManager.MessageIfcExportFailed + Environment.NewLine + ex.Message, MessageSender.IfcExport);
                Application.UnblockUI();
                return false;
            }
            Application.UnblockUI();
            return true;
        }

        public bool Export()
        {
            // Without a license the export stops before the UI is blocked.
            if (Application.LanlavikService.CurrentUser.License.IsNull())
            {
                Logger.Error("User has not logged in, and IFC export is not available.");
                Application.ShowError(TranslationManager.MessageLicenseRevoked, MessageSender.IfcExport);
                return false;
            }
            Logger.Information("Export.");
            Application.BlockUI(TranslationManager.MessageIfcExportInProgress);
            // Starts from the in-session configuration and forces IFC 2x3 CV2 in plain .ifc
            // format, common and user-defined property sets (the latter from a file in the plugin
            // folder), steel elements, and no parameter mapping file.
            IfcExportConfiguration = IFCExportConfiguration.GetInSession();
            IfcExportConfiguration.ExportIFCCommonPropertySets = true;
            IfcExportConfiguration.ExportUserDefinedParameterMappingFileName = string.Empty;
            IfcExportConfiguration.ExportUserDefinedPsets = true;
            IfcExportConfiguration.ExportUserDefinedPsetsFileName = System.IO.Path.Combine(
                Application.PluginFolder, Constants.IfcUserDefinedPsetJB13DataFileName);
            IfcExportConfiguration.IFCFileType = IFCFileFormat.Ifc;
            IfcExportConfiguration.IFCVersion = IFCVersion.IFC2x3CV2;
            IfcExportConfiguration.IncludeSteelElements = true;
            bool overrideExportIFCGUIDStoring = false;
            {   // For debugging purpose only 
                // Only the exact value "1" turns this on; it forces the transaction to commit so
                // that IFC GUIDs are kept in the model.
                string envVariable = System.Environment.GetEnvironmentVariable(Constants.IFC_STORE_GUID_OVERRIDE);
                if (envVariable != null && envVariable == "1")
                {
                    overrideExportIFCGUIDStoring = true;
                }
            }
            string failedToExportMessage = string.Empty;
            // The field name points the exporter at the EBKP code parameter, and the source name
            // built from ServiceName is what PostExportUpdate later matches by prefix.
            IFCClassification ifcClassification = new IFCClassification()
            {
                ClassificationName = "EBKP " + ServiceName,
                ClassificationSource = Constants.IfcClassificationSource,
                ClassificationLocation = Constants.IfcClassificationLocation,
                ClassificationEdition = VersionYear,
                ClassificationEditionDate = RevisionDate,
                ClassificationFieldName = Constants.LanlavikEbkpCodeParameterName,
            };
            // The classification stored in the document is refreshed before exporting, so the
            // exported file carries the current revision.
            IFCClassificationMgr.DeleteObsoleteSchemas(Document);
            IFCClassificationMgr.UpdateClassification(Document, ifcClassification);
            Transaction transaction = new Transaction(Document, TranslationManager.IfcExportDialogTitle);
            transaction.Start();
            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
            failureHandlingOptions.SetClearAfterRollback(false);
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
            IFCExportOptions exportOptions = new IFCExportOptions();
            ElementId exportViewId = this.Document.GetActiveViewId();
            // The view id is passed only when active-view geometry is used; -1 otherwise.
            IfcExportConfiguration.ActiveViewId = IfcExportConfiguration.UseActiveViewGeometry ? exportViewId.IntegerValue : -1;
            IfcExportConfiguration.UpdateOptions(exportOptions, exportViewId);
            // Exports to the temporary path, split into folder and file name as the Revit call
            // expects.
            bool success;
            try
            {
                success = Document.Export(System.IO.Path.GetDirectoryName(ExportTemporaryFileName),
                            System.IO.Path.GetFileName(ExportTemporaryFileName), exportOptions);
            }
            catch
            {
                // The caller unblocks the UI and reports the failure.
                transaction.RollBack();
                throw;
            }
            if (success)
            {
                // The link cache is refreshed only after a successful host export with linked
                // export turned on; when the host export failed, the linked pass below uses
                // whatever the cache held before.
                if (IfcExportConfiguration.ExportLinkedFiles)
                {
                    PopulateExportLinksGuidCache();
                }
            }
            else
            {
                Logger.Error("Unable to export IFC file, document path: {docPath}", Document.PathName);
                failedToExportMessage = failedToExportMessage + ExportFinalFileName + Environment.NewLine;
            }
            // Commits only when the export succeeded and GUID storing is requested, either by
            // configuration or by the environment override.
            if (success && (overrideExportIFCGUIDStoring || IfcExportConfiguration.StoreIFCGUID))
            {
                transaction.Commit();
            }
            else
            {
                // Without separate commit, transaction will actually succeed and will save upon document closure despite failure to save
                transaction.RollBack();
            }
            // Add linked file exports AFTER cleanup of transactions, since otherwise main file would export correctly, but would not save lost GUIDs
            if (IfcExportConfiguration.ExportLinkedFiles)
            {
                // The link option is set to true only for the linked pass and switched back to
                // false afterwards, on the same options object that the host export used.
                exportOptions.AddOption(Constants.IFC_EXPORT_LINK, true.ToString());
                ExportLinkedDocuments(Document, ExportFinalFileName, ExportLinksGuidCache, exportOptions);
                exportOptions.AddOption(Constants.IFC_EXPORT_LINK, false.ToString());
            }            
            if (success)
            {
                // The classification patch runs only after a successful host export; if it fails,
                // the whole export counts as failed and a message is added.
                if (PostExportUpdate())
                {
                    Logger.Information("Post-export IFC update completed successfully.");
                }
                else
                {
                    success = false;
                    failedToExportMessage += "CLASSIFICATIONREFERENCE missing. Failed name override.";
                }
            }
            Application.UnblockUI();
            // One dialog lists the accumulated failure text, covering the host export and the
            // post-export update.
            if (!success || failedToExportMessage.NotEmpty())
            {
                Logger.Information("IFC Export concluded with errors listed below. {failedMessage}", failedToExportMessage);
                using (TaskDialog dialog = new TaskDialog(TranslationManager.IfcExportDialogTitle))
                {
                    dialog.MainInstruction = string.Format(TranslationManager.MessageIfcExportErrors, failedToExportMessage);
                    dialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                    dialog.Show();
                }
            }
            // Set only after the dialog, so callers see the final outcome including the
            // classification patch.
            IsExported = success;
            return success;
        }

        public bool PreExportCheck()
        {
            Logger.Information("Pre-export Check.");

            // Reset first, so a failed BuildDataModel leaves the check marked as not validated.
            IsPreValidated = false;
            Application.BlockUI(TranslationManager.MessageValidatingEbkpAnnotationsInProgress);
            // Build all available data for annotation
            if (!BuildDataModel())
            {
                Application.UnblockUI();
                return false;
            }
            if (ServiceSpecified)
            {
                // Refresh data (for service revision) 
                var response = Application.LanlavikService.GetPositions();
                if (!response.Success)
                {
                    Application.Logger.Error("Loading EBKP positions failed. EBKP3 and EBKP4 non-existent positions will not be identifiable.");
                    response.ShowError();
                }
                response = Application.LanlavikService.GetLevel4Positions();
                if (!response.Success)
                {
                    Application.Logger.Error("Loading level 4 positions failed. EBKP4 existing positions will not be identifiable among them.");
                    response.ShowError();
                }
                // An instance counts as missing when it is unannotated or any of its stored
                // description, category, revision date, service name or version year differ from
                // the current revision, or when its code does not exist in that revision.
                MissingAnnotations = TypesToAnnotate.SelectMany(p => p.Instances).Where(p => (!p.IsAnnotated || !p.IsParameterEbkpDescriptionMatchingRevision 
                    || !p.IsParameterCategoryMatchingRevision || !p.IsParameterRevisionDateMatchingRevision || !p.IsParameterServiceNameMatchingRevision 
                    || !p.IsParameterVersionYearMatchingRevision || !p.IsParameterEbkpCodeExistingInRevision)).ToList();
                PreExportCheckPassed = MissingAnnotations.Count == 0;
            }
            else
            {
                // Without a service, every instance is listed and the check fails.
                MissingAnnotations = TypesToAnnotate.SelectMany(p => p.Instances).ToList();
                PreExportCheckPassed = false;
            }
            Application.UnblockUI();
            IsPreValidated = true;
            if (PreExportCheckPassed)
            {
                Logger.Information("Pre-export Check PASSED.");
            }
            else
            {
                Logger.Information("Pre-export Check FAILED.");
                if (!ServiceSpecified)
                {
                    Logger.Information("Please specify service name from the dropdown menu at the bottom of the view.");
                }
                else
                {
                    // The issues pane opens only when a service is specified; otherwise the
                    // failure is only logged.
                    IsPaused = true;
                    Application.UtilityDockablePane.JsApiExportIssuesResolver.SetIssuesData(MissingAnnotations);
                    Application.UtilityDockablePane.JsApiExportIssuesResolver.LoadPageData();
                    Application.UtilityDockablePane.Show();
                    Application.UtilityDockablePane.Focus();
                }
                return false;
            }
            return true;
        }

        public bool PostExportCheck()
        {
            var result = true;
            IsPostValidated = false;
            PostExportCheckPassed = false;
            Logger.Information("Post-export Check.");
            Application.BlockUI(TranslationManager.MessageValidatingExportedIfcFileInProgress);
            try
            {
                // The validator reads the temporary file, with the output file and revision data
                // given as options; the model must be loaded and the EBKP rule registered before
                // Validate runs.
                var ifcValidator = new IfcModelValidator(new IfcModelCheckerOptions()
                {
                    InputFile = ExportTemporaryFileName,
                    OutputFile = ExportFinalFileName,
                    ServiceName = ServiceName,
                    VersionYear = VersionYear,
                    Revision = Revision,
                    RevisionDate = RevisionDate,
                    RevisionFormat = RevisionFormat,
                });
                ifcValidator.LoadIfcModel();
                ifcValidator.RegisterRule(new EbkpRule(ifcValidator));
                ifcValidator.Validate();
                IsPostValidated = true;
                Application.UnblockUI();
                // The check fails if any rule reports problem instances, but only the first result
                // entry's issues are handed to the pane.
                if (ifcValidator.Results.Any(p => p.Value.ProblematicInstances.Count > 0))
                {
                    Logger.Information("Post-export Check FAILED.");

                    IsPaused = true;
                    var issues = ifcValidator.Results.First().Value;
                    Application.UtilityDockablePane.JsApiExportIssuesResolver.SetIssuesData(issues);
                    Application.UtilityDockablePane.JsApiExportIssuesResolver.LoadPageData();
                    Application.UtilityDockablePane.Show();
                    Application.UtilityDockablePane.Focus();
                }
                else
                {
                    // On a pass the file is published at once and the original 3D view is
                    // restored; the return value is true on every path, so outcome is read from
                    // PostExportCheckPassed and IsPaused.
                    PostExportCheckPassed = true;
                    
                    Logger.Information("Post-export Check PASSED.");
                    Application.UnblockUI();
                    PublishExportedFile();
                    UIDocument.RestoreOriginal3DView();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unhandled exception encountered during post-export check.");
                Application.UnblockUI();
                Application.ShowError(TranslationManager.MessagePostExportCheckError + Environment.NewLine + ex.Message, MessageSender.IfcExport);
            }
            IsPostValidated = true;
            return result;
        }

        public bool PostExportUpdate()
        {
            try
            {
                // Opens the temporary IFC for writing, patches it inside one store transaction,
                // then saves it back to the same path; any exception returns false.
                var reader = new IfcModelReader(ExportTemporaryFileName);
                reader.OpenWrite();
                using (var txn = reader.Store.BeginTransaction("Edit IFC"))
                {
                    reader.LoadClassifications();
                    foreach (var cls in reader.Classifications)
                    {
                        // Only classifications whose name starts with the identifier prefix get a
                        // date, and only when they have none yet, built from RevisionDate's day,
                        // month and year.
                        if (cls.Name.ConvertToString(true).StartsWith(Constants.LanlavikIdentifierPrefix))
                        {
                            if (cls.EditionDate == null)
                            {
                                cls.EditionDate = reader.Store.Instances.New<IfcCalendarDate>(cd =>
                                {
                                    cd.DayComponent = RevisionDate.Day;
                                    cd.MonthComponent = RevisionDate.Month;
                                    cd.YearComponent = RevisionDate.Year;
                                });
                            }
                        }
                    }
                    reader.LoadClassificationReferences();
                    // Looks only at references whose source classification name carries the
                    // prefix; a reference without a referenced source or name makes this filter
                    // throw, which ends in the catch.
                    foreach (var cls in reader.ClassificationReferences.Where(p => p.ReferencedSource.Name.Value.ConvertToString(true).StartsWith(Constants.LanlavikIdentifierPrefix)))
                    {
                        if (cls is IIfcExternalReference)
                        {
                            var ifcExternalRef = cls as IfcClassificationReference;
                            // Names are filled only where none exists: a reference whose
                            // ItemReference is a code present in EbkpMap gets that code's
                            // description as its Name. A reference with no ItemReference passes
                            // null to ContainsKey, which throws, so the update returns false.
                            if (!ifcExternalRef.Name.HasValue)
                            {
                                var itemReference = ifcExternalRef.ItemReference.HasValue ? (string)ifcExternalRef.ItemReference.Value : null;
                                if (EbkpMap.ContainsKey(itemReference))
                                {
                                    ifcExternalRef.Name = new IfcLabel(EbkpMap[itemReference].Item1);
                                }
                                else
                                {
                                    // An unknown code is only logged; that reference keeps no name
                                    // and the update still succeeds.
                                    Logger.Error("Classification item reference {itemReference} not defined in builder.", (string)ifcExternalRef.ItemReference);
                                }
                            }
                        }
                    }
                    txn.Commit();
                }
                // Saved only after the commit, overwriting the temporary file that PostExportCheck
                // later reads.
                reader.Store.SaveAs(ExportTemporaryFileName);
                reader.Close();             
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Post-export update failed.");
            }
            return false;
        }

        public void PublishExportedFile()
        {
            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(ExportTemporaryFileName);
                // An existing final file is deleted first, because MoveTo fails when the target
                // already exists.
                if (System.IO.File.Exists(ExportFinalFileName))
                {
                    System.IO.File.Delete(ExportFinalFileName);
                }
                fileInfo.MoveTo(ExportFinalFileName);
                Application.ShowMessage(TranslationManager.MessageIfcExportFinished, MessageSender.IfcExport);
                Logger.Information("Post-export renaming finished, output={outputTempFile}", ExportFinalFileName);
                // Only a successful move clears the pause; on failure the temporary file stays
                // where it is and an error is shown.
                IsPaused = false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Post-export renaming failed.");
                Application.ShowError(TranslationManager.MessageIfcExportPublishFailed + Environment.NewLine + ex.Message, MessageSender.IfcExport);
            }
        }
    }
}
