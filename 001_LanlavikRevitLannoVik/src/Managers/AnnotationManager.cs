/*
 * Runs an element annotation workflow in Revit and keeps its state between calls. RunAnnotator
 * gets elements from the active view or from the user's pick, and BuildDataModel groups them by
 * type into TypesToAnnotate. The Select* methods then move through types and instances, and each
 * move pushes section data, suggestions and progress to the dockable pane's JsApiAnnotator. The
 * navigation members share CurrentTypeIndex, CurrentType and CurrentInstance, so BuildDataModel
 * must run before FirstRender or any navigation. The class also saves AnnotationCatalog as JSON in
 * extensible storage on ProjectInformation, and can blank annotation parameters inside a
 * transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TortaDex.Revit.Logging;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Lanlavik.Revit.LannoVik.ExtensibleStorage;
using Lanlavik.Revit.LannoVik.Filters;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;
using Lanlavik.Revit.LannoVik.Services.Responses;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Managers
{
  public class AnnotationManager
  {
    public ILogger Logger { get; private set; }

    public Document Document { get; }

    public UIDocument UIDocument { get; }

    public JsonAnnotationCatalog AnnotationCatalog { get; }

    public SelectionType SelectionType { get; }

    /// <summary>
    /// Element ids of the active view, refreshed on every BuildDataModel call.
    /// </summary>
    public List<ElementId> ViewElementIds { get; private set; }

    /// <summary>
    /// True for the two "OnlyNotAnnotated" selection types; it filters both the view collection and
    /// the pick filter.
    /// </summary>
    public bool NotAnnotatedOnly => SelectionType == SelectionType.CurrentViewOnlyNotAnnotated ||
                                    SelectionType == SelectionType.UserSelectionOnlyNotAnnotated;

    /// <summary>
    /// Passed to IsolateInstance each time the instance section is refreshed.
    /// </summary>
    public bool IsolateInstances { get; set; }

    /// <summary>
    /// Keyed by the runtime class name of a type element; filled only when elements come from the
    /// active view.
    /// </summary>
    public Dictionary<string, string> AnnotatableSystemTypes { get; private set; }

    /// <summary>
    /// Null until BuildDataModel runs, then sorted by category name, family name and type name.
    /// </summary>
    public List<ElementTypeInfo> TypesToAnnotate { get; private set; }

    public List<LanlavikCatalogEntryInfo> SuggestedPositions { get; private set; } = new List<LanlavikCatalogEntryInfo>();

    /// <summary>
    /// When set, it is put at the head of every suggestion list built afterwards.
    /// </summary>
    public LanlavikCatalogEntryInfo LastUsedAnnotation { get; private set; }

    /// <summary>
    /// Index into TypesToAnnotate. BuildDataModel resets it to 0, and only GetNextType and
    /// GetPreviousType move it.
    /// </summary>
    public int CurrentTypeIndex { get; private set; }

    public ElementTypeInfo CurrentType { get; private set; }

    public ElementInstanceInfo CurrentInstance { get; private set;  }

    /// <summary>
    /// Only stores its arguments; no elements are collected until RunAnnotator or
    /// ClearAllAnnotations runs.
    /// </summary>
    public AnnotationManager(Document document, UIDocument uiDocument, JsonAnnotationCatalog annotationCatalog,
      SelectionType selectionType)
    {
      Logger = Logging.CreateContextLogger<AnnotationManager>();
      Document = document;
      UIDocument = uiDocument;
      AnnotationCatalog = annotationCatalog;
      SelectionType = selectionType;
    }
    
    /// <summary>
    ///   Delete stored ebkp revision
    /// </summary>
    public void ClearEbkpRevisionFromModel()
    {
      // Runs in its own transaction. On failure it logs, rolls back and rethrows, so
      // ClearAllAnnotations reports the error. It must be called after any other open transaction
      // on Document has committed.
      using (var transaction = new Transaction(Document))
      {
        Schema schema = EbkpRevisionSchema.GetSchema();
        transaction.Start(Constants.EbkpRevisionSchemaName + " delete");
        try
        {
          var projectInformationEl = Document.ProjectInformation;
          projectInformationEl.DeleteEntity(schema);
          transaction.Commit();
        }
        catch (Exception e)
        {
          Application.Logger.Error(e.Message);
          transaction.RollBack();
          throw;
        }
      }
    }

    /// <summary>
    ///   Stores ebkp revision in extensible storage
    /// </summary>
    public void StoreEbkpRevisionToModel()
    {
      // The whole catalog is serialized into one string field. SetEntity replaces any entity of
      // the same schema already on ProjectInformation. Unlike the delete path, a failure here is
      // logged and rolled back but not rethrown.
      using (var transaction = new Transaction(Document))
      {
        Schema schema = EbkpRevisionSchema.GetSchema();
        transaction.Start(Constants.EbkpRevisionSchemaName + " store");
        try
        {
          var entity = new Entity(schema);
          Field revisionField = schema.GetField(EbkpRevisionSchema.FieldName);
          string ebkpRevisionJson = JsonConvert.SerializeObject(AnnotationCatalog);
          entity.Set(revisionField, ebkpRevisionJson);
          var projectInformationEl = Document.ProjectInformation;
          projectInformationEl.SetEntity(entity);
          transaction.Commit();
        }
        catch (Exception e)
        {
          Application.Logger.Error(e.Message);
          transaction.RollBack();
        }
      }
    }

    /// <summary>
    ///   Retrieves ebkp revision from extensible storage
    /// </summary>
    public JsonAnnotationCatalog RetrieveEbkpRevisionFromModel()
    {
      // Any exception while reading the schema, entity or field is swallowed. jsonRevision then
      // stays empty and the method returns null. Exceptions from deserialization are not caught.
      string jsonRevision = string.Empty;
      try
      {
        Schema schema = EbkpRevisionSchema.GetSchema();
        var projectInformationEl = Document.ProjectInformation;
        Entity entity = projectInformationEl.GetEntity(schema);
        Field revisionField = schema.GetField(EbkpRevisionSchema.FieldName);
        jsonRevision = entity.Get<string>(revisionField);
      }
      catch
      {
      }

      if (jsonRevision.NotNullOrEmpty())
      {
        var projectRevision = JsonConvert.DeserializeObject<JsonAnnotationCatalog>(jsonRevision);
        if (projectRevision.NotNull()) return projectRevision;
      }

      return null;
    }

    /// <summary>
    /// Determines selection and runs Annotator on selected elements.
    /// </summary>
    /// <returns>true = Annotator Started. False = Not Started</returns>
    public bool RunAnnotator()
    {
      // A null selection comes from a cancelled pick and returns false without a message. An empty
      // list shows a warning instead.
      var selection = GetSelection();
      if (selection.IsNull()) return false;

      if (selection.NotNull())
      {
        if (selection.Count == 0)
        {
          Application.ShowWarning(TranslationManager.MessageNoElementsSelected, MessageSender.Login);
          return false;
        }
      }

      // The finally block unblocks the UI even when BuildDataModel throws; the exception still
      // leaves RunAnnotator.
      Application.BlockUI();
      try
      {
        BuildDataModel(selection);
      }
      finally
      {
        Application.UnblockUI();
      }

      // In a workshared model, elements owned in the central model are isolated in the active view
      // and the user is asked to confirm with "AnnotateAll". LoadPageData is not called on that
      // path, yet the method still returns true.
      if (Document.IsWorkshared)
      {
        var elementsOwned = selection.GetElementsOwnedInCentralModel(Document);
        if (elementsOwned.Count > 0)
        {
          TemporaryIsolateElements(Document, Document.ActiveView, elementsOwned);
          Application.ShowConfirmation(string.Format(TranslationManager.MessageElementsAreOwnedConfirmation, elementsOwned.Count),
            MessageSender.Annotator, "AnnotateAll", elementsOwned);
        }
        else
        {
          Application.AnnotatorDockablePane.JsApiAnnotator.LoadPageData();
          Logger.Information("LoadPageData");
        }
      }
      else
      {
        Application.AnnotatorDockablePane.JsApiAnnotator.LoadPageData();
        Logger.Information("LoadPageData");
      }

      return true;
    }

    /// <summary>
    /// Done once before the data gets sent to JS
    /// </summary>
    public void FirstRender()
    {
      // Needs a non-empty TypesToAnnotate, since GetCurrentType indexes it directly.
      // UpdateTypeSection already refreshes the instance and suggestion sections, so the two calls
      // after it send the same data again.
      CurrentType = GetCurrentType();
      CurrentInstance = CurrentType.GetCurrentInstance();
      UpdateTypeSection();
      UpdateInstanceSection();
      UpdateAvailableAnnotationsSection();
    }

    public IList<Element> GetSelection()
    {
      // A SelectionType outside these four cases yields an empty list, which RunAnnotator treats
      // as "nothing selected".
      switch (SelectionType)
      {
        case SelectionType.CurrentViewAll:
        case SelectionType.CurrentViewOnlyNotAnnotated:
          return GetAllElementsInView();
        case SelectionType.UserSelection:
        case SelectionType.UserSelectionOnlyNotAnnotated:
          return PickObjects();
      }
      return new List<Element>();
    }

    public ElementTypeInfo GetNextType()
    {
      // Moves forward only while a later type exists. With 3 types the index goes 0→1→2, then
      // calls return null and the index stays at 2.
      if (CurrentTypeIndex < TypesToAnnotate.Count - 1)
      {
        CurrentTypeIndex++;
        return TypesToAnnotate[CurrentTypeIndex];
      }

      return null;
    }

    public ElementTypeInfo GetCurrentType()
    {
      // Throws if TypesToAnnotate is empty or null.
      return TypesToAnnotate[CurrentTypeIndex];
    }

    public ElementTypeInfo GetPreviousType()
    {
      // Mirrors GetNextType: at index 0 it returns null and leaves the index unchanged.
      if (CurrentTypeIndex > 0)
      {
        CurrentTypeIndex--;
        return TypesToAnnotate[CurrentTypeIndex];
      }

      return null;
    }

    /// <summary>
    /// Counts annotated instances over all types and sends a whole-number percentage to the pane.
    /// </summary>
    public int RecalculateOverallProgress()
    {
      int progress = 0;
      if (TypesToAnnotate.IsNull()) return progress;

      // decimal prevents integer division; in int arithmetic, 2/3*100 would give 0.
      decimal totalInstances = TypesToAnnotate.SelectMany(p => p.Instances).Count();
      decimal instancesDone = TypesToAnnotate.SelectMany(p => p.Instances).Count(p => p.IsAnnotated);
      decimal progressRaw = 0;
      // Skipping the division when nothing is done also avoids dividing by zero when there are no
      // instances.
      if (instancesDone > 0) progressRaw = instancesDone / totalInstances * 100;
      // Rounds up, so any progress shows at least 1%. For example, 1 of 300 gives 0.33 → 1, and 2
      // of 3 gives 66.67 → 67.
      progress = (int)Math.Ceiling(progressRaw);
      // With no instances both counts are 0, so the raw value is 0 and this line forces 100.
      if (totalInstances == instancesDone && progress != 100) progress = 100;
      
      Application.AnnotatorDockablePane.JsApiAnnotator.SetAnnotationProgress(progress);
      return progress;
    }

    public int GetTypeIndex()
    {
      if (CurrentType.NotNull()) return TypesToAnnotate.IndexOf(CurrentType);
      return -1;
    }

    public int GetInstanceIndex()
    {
      // Assumes CurrentType is set whenever CurrentInstance is.
      if (CurrentInstance.NotNull()) return CurrentType.Instances.IndexOf(CurrentInstance);
      return -1;
    }

    /// <summary>
    /// Takes the instance from the type's own GetCurrentInstance. Refreshes the sections even when
    /// there is no previous type; the return value says whether the selection moved.
    /// </summary>
    public bool SelectPreviousType()
    {
      bool wasPreviousType = false;
      ElementTypeInfo prevType = GetPreviousType();
      if (prevType.NotNull())
      {
        CurrentType = prevType;
        CurrentInstance = prevType.GetCurrentInstance();
        wasPreviousType = true;
      }
      UpdateTypeSection();
      return wasPreviousType;
    }

    /// <summary>
    /// Same as SelectPreviousType, one type forward.
    /// </summary>
    public bool SelectNextType()
    {
      bool wasNextType = false;
      ElementTypeInfo nextType = GetNextType();
      if (nextType.NotNull())
      {
        CurrentType = nextType;
        CurrentInstance = nextType.GetCurrentInstance();
        wasNextType = true;
      }

      UpdateTypeSection();
      return wasNextType;
    }

    /// <summary>
    /// Delegates the move to CurrentType. With no current type it changes nothing and sends no
    /// update.
    /// </summary>
    public bool SelectPreviousInstance()
    {
      bool wasPreviousInstance = false;
      if (CurrentType.NotNull())
      {
        ElementInstanceInfo prevInstance = CurrentType.GetPreviousInstance();
        if (prevInstance.NotNull())
        {
          CurrentInstance = prevInstance;
          wasPreviousInstance = true;
        }

        UpdateInstanceSection();
      }
      return wasPreviousInstance;
    }

    /// <summary>
    /// Forward counterpart of SelectPreviousInstance; the refresh also isolates the new current
    /// instance.
    /// </summary>
    public bool SelectNextInstance()
    {
      bool wasNextInstance = false;
      if (CurrentType.NotNull())
      {
        ElementInstanceInfo nextInstance = CurrentType.GetNextInstance();
        if (nextInstance.NotNull())
        {
          CurrentInstance = nextInstance;
          wasNextInstance = true;
        }

        UpdateInstanceSection();
      }
      return wasNextInstance;
    }

    /// <summary>
    /// Updates Type section view data.
    /// </summary>
    public void UpdateTypeSection()
    {
      // Order: progress, suggestions, type data, then the instance section. The instance section
      // recalculates progress and suggestions a second time.
      RecalculateOverallProgress();
      UpdateAvailableAnnotationsSection();
      if (CurrentType.NotNull()) Application.AnnotatorDockablePane.JsApiAnnotator.SetElementGroupSectionViewData(CurrentType);
      UpdateInstanceSection();
    }

    /// <summary>
    /// Updates Instance section view data and isolates current instance
    /// </summary>
    public void UpdateInstanceSection()
    {
      RecalculateOverallProgress();
      UpdateAvailableAnnotationsSection();
      // Sending instance data and isolating are skipped when there is no current instance, but
      // progress and suggestions are still refreshed.
      if (CurrentInstance.NotNull())
      {
        Application.AnnotatorDockablePane.JsApiAnnotator.SetElementSectionViewData(CurrentInstance);
        IsolateInstance(CurrentInstance, IsolateInstances);
      }
    }

    /// <summary>
    /// Fetch mapped positions and updates Available Annotations section to JS.
    /// </summary>
    public void UpdateAvailableAnnotationsSection(bool forceSelectedPosition = false)
    {
      // Category mappings are cached per service name and root category id, so each category is
      // fetched at most once per service. The indexer expects an entry for SelectedServiceName to
      // exist already.
      if (CurrentType.NotNull())
      {
        SuggestedPositions = new List<LanlavikCatalogEntryInfo>();
        if (!CurrentType.CategoryMappingLoaded && !Application.LanlavikService.CategoryMappedPositions[Application.LanlavikService.SelectedServiceName].ContainsKey(CurrentType.RootCategoryID))
        {
          // On success the positions are turned into catalog entries flagged IsCategoryMapped,
          // sorted by EbkpCode and cached.
          CategoryMappingResponse response = Application.LanlavikService.GetCategoryMapping(CurrentType.RootCategoryID);
          if (response.Success)
          {
            Application.LanlavikService.CategoryMappedPositions[Application.LanlavikService.SelectedServiceName].Add(CurrentType.RootCategoryID,
              response.Positions.Select(p => new LanlavikCatalogEntryInfo
              {
                EbkpCode = p.EbkpCode,
                EbkpCodeFormatted = p.EbkpCodeFormatted,
                Description = p.Description,
                Category = Application.LanlavikService.GetLanlavikCategoryParameterValue(p.EbkpCode),
                Format = response.Format,
                RevisionDate = Application.LanlavikService.SelectedRevisionDate,
                ServiceName = p.Service,
                VersionYear = p.VersionYear,
                IsCategoryMapped = true
              }).OrderBy(p => p.EbkpCode).ToList());
            CurrentType.CategoryMappingLoaded = true;
          }
          else
          { 
            // An unreachable host or a 403 ends the annotator and returns before any suggestions
            // are sent. Other failures cache an empty list, so that category is not requested
            // again for this service.
            response.ShowError();
            if (response.IsRemoteHostUnreachable || response.StatusCode == HttpStatusCode.Forbidden)
            {
              Application.AnnotationManager.Finish();
              return;
            }
            Application
              .LanlavikService
              .CategoryMappedPositions[Application.LanlavikService.SelectedServiceName]
              .Add(CurrentType.RootCategoryID, new List<LanlavikCatalogEntryInfo>());
          }
        }

        // Final order is the last used entry, then the type's own entries sorted by code, then the
        // mapped entries whose code is not already listed. For example, type entries {B, A}, last
        // used C and mapped {A, D} give [C, A, B, D].
        SuggestedPositions = CurrentType.AvailableCatalogEntries.OrderBy(p => p.EbkpCode).ToList();
        if (LastUsedAnnotation.NotNull()) SuggestedPositions.Insert(0, LastUsedAnnotation.AsLastUsed());
        var categoryMapped = Application.LanlavikService.CategoryMappedPositions[Application.LanlavikService.SelectedServiceName][
          CurrentType.RootCategoryID].Where(p => !SuggestedPositions.Any(t => t.EbkpCode == p.EbkpCode))
          .OrderBy(p => p.EbkpCode).ToList();
        if (categoryMapped.Count > 0) SuggestedPositions.AddRange(categoryMapped);
        Application.AnnotatorDockablePane.JsApiAnnotator.SetSuggestionsTableData(SuggestedPositions,
          forceSelectedPosition);
        }
    }

    public string FormatValue(string value)
    {
      // Empty values are shown as the translated "not set" label.
      return value.NotEmpty() ? value : TranslationManager.LabelNotSet;
    }

    /// <summary>
    /// Sets up IsolationEventHandler and raises the event; the isolation is done by that handler
    /// when the event is handled. Failures are only logged.
    /// </summary>
    public void IsolateInstance(ElementInstanceInfo currentInstance, bool isolate)
    {
      try
      {
        IsolationEventHandler.Configure(currentInstance, this, isolate);
        Application.IsolationEvent.Raise();
        Application.FocusRevit();
      }
      catch (Exception e)
      {
        Logger.Error(e,"IsolateInstance");
      }
    }

    /// <summary>
    /// Same raise-and-focus sequence as IsolateInstance, but it clears the isolation.
    /// </summary>
    public void ClearIsolationMode()
    {
      try
      {
        IsolationEventHandler.ClearIsolation();
        Application.IsolationEvent.Raise();
        Application.FocusRevit();
      }
      catch (Exception e)
      {
        Logger.Error(e, "ClearIsolationMode");
      }
    }

    /// <summary>
    /// Rewrites every entry, in every type, that has the old code and the same custom/user-defined
    /// flag. For example, renaming "C01" to "C02" updates each matching entry's code, formatted
    /// code and description.
    /// </summary>
    public void UpdatePositionMapping(LanlavikPositionInfo position, string originalEbkpCode)
    {
      foreach (ElementTypeInfo type in TypesToAnnotate.Where(p =>
        p.AvailableCatalogEntries.Any(t => t.EbkpCode == originalEbkpCode && t.IsCustomPosition == position.IsUserDefined)))
      {
        foreach (LanlavikCatalogEntryInfo entry in type.AvailableCatalogEntries.Where(t => t.EbkpCode == originalEbkpCode && t.IsCustomPosition == position.IsUserDefined))
        {
          entry.EbkpCode = position.EbkpCode;
          entry.EbkpCodeFormatted = position.EbkpCodeFormatted;
          entry.Description = position.Description;
        }
      }
    }

    /// <summary>
    /// Removes entries with this code and flag from every type. The outer filter only limits which
    /// types are visited.
    /// </summary>
    public void RemovePositionMapping(LanlavikPositionInfo position)
    {
      foreach (ElementTypeInfo type in TypesToAnnotate.Where(p =>
        p.AvailableCatalogEntries.Any(t => t.EbkpCode == position.EbkpCode && t.IsCustomPosition == position.IsUserDefined)))
      {
        type.AvailableCatalogEntries.RemoveAll(t =>
          t.EbkpCode == position.EbkpCode && t.IsCustomPosition == position.IsUserDefined);
      }
    }

    /// <summary>
    /// First throws when either list has no custom mapping with this code. Only the first match in
    /// each list is removed.
    /// </summary>
    public void RemoveTypeMapping(ElementTypeInfo type, string ebkpCode)
    {
      type.AvailableCatalogEntries.Remove(type.AvailableCatalogEntries.First(p => p.EbkpCode == ebkpCode && p.IsCustomMapping));
      SuggestedPositions.Remove(SuggestedPositions.First(p => p.EbkpCode == ebkpCode && p.IsCustomMapping));
    }

    public void SetLastUsedAnnotation(LanlavikCatalogEntryInfo catalogEntry)
    {
      LastUsedAnnotation = catalogEntry;
    }

    /// <summary>
    /// Clean work after Anotation done.
    /// </summary>
    public void Finish()
    {
      // Clears isolation before the terminate event is raised, then returns focus to Revit.
      ClearIsolationMode();
      Application.TerminateAnnotatorEvent.Raise();
      Application.FocusRevit();
    }
    
    /// <summary>
    /// Rebuilds the data model from a new selection, which resets the navigation state. All
    /// parameter changes happen in one transaction, and the stored revision is deleted only after
    /// that transaction commits.
    /// </summary>
    public void ClearAllAnnotations()
    {
      Logger.Information("ClearAllAnnotations");
      Application.BlockUI();

      var success = true;
      IList<Element> selection = new List<Element>();
      var ownedElementsCount = 0;
      try
      {
        selection = GetSelection();
        // An empty or cancelled selection sets success to false without showing any message.
        if (selection.NotNull() && selection.Count > 0)
        {
          BuildDataModel(selection);

          using (var t = new Transaction(Document))
          {
            try
            {
              t.Start("Clear annotations");
              foreach (ElementTypeInfo elementTypeInfo in TypesToAnnotate)
              {
                var neededInstances = new List<ElementInstanceInfo>();
                // In workshared models, instances owned in the central model are skipped and
                // counted; they are reported after the success message.
                if (Document.IsWorkshared)
                {
                  foreach (var instance in elementTypeInfo.Instances)
                  {
                    if (instance.IsOwnedInCentralModel(Document))
                    {
                      ownedElementsCount++;
                      continue;
                    }

                    neededInstances.Add(instance);
                  }
                }
                else
                {
                  neededInstances = elementTypeInfo.Instances;
                }

                foreach (ElementInstanceInfo elementInstance in neededInstances)
                {
                  Element neededElement = Document.GetElement(elementInstance.ElementId);
                  var parameterSet = new LanlavikParameterSet(neededElement);
                  // The six annotation parameters of each instance are blanked.
                  parameterSet.ServiceParameter.Set(string.Empty);
                  parameterSet.EbkphCodeParameter.Set(string.Empty);
                  parameterSet.EbkphDescriptionParameter.Set(string.Empty);
                  parameterSet.CategoryParameter.Set(string.Empty);
                  parameterSet.VersionYearParameter.Set(string.Empty);
                  parameterSet.RevisionDateParameter.Set(string.Empty);
                }
              }

              t.Commit();
            }
            catch (Exception)
            {
              t.RollBack();
              throw;
            }

            ClearEbkpRevisionFromModel();
          }
        }
        else
        {
          success = false;
        }
      }
      catch (Exception e)
      {
        success = false;
        Logger.Error(e, "ClearAllAnnotations");
        Application.ShowError("Clear Annotations failed: " + e.Message, MessageSender.Annotator);
      }

      Application.UnblockUI();
      Logger.Information("Finished ClearAllAnnotations");

      if (success)
      {
        Application.ShowMessage(TranslationManager.MessageClearAnnotationsSuccess, MessageSender.Annotator);
      }

      // Runs even after success, so the user can see both the success message and this error.
      if (Document.IsWorkshared && ownedElementsCount > 0)
      {
        Logger.Error($"{ownedElementsCount} elements are owned in central model. Can not clear annotations.");
        Application.ShowError(string.Format(TranslationManager.MessageElementsAreOwnedError, ownedElementsCount), MessageSender.Annotator);
      }
    }

    /// <summary>
    /// Gets and returns all elements of active view.
    /// </summary>
    /// <returns></returns>
    IList<Element> GetAllElementsInView()
    {
      // Collects the elements visible in the active view, skips levels, and keeps only elements
      // that have an annotatable type or are DirectShapes.
      AnnotatableSystemTypes = Document.GetAnnotatableSystemTypes();
      IList<Element> elementsInView = new FilteredElementCollector(Document, Document.ActiveView.Id).ToElements();
      var elementsToAnnotate = new List<Element>();
      foreach (Element element in elementsInView)
      {
        var typeElementId = element.GetTypeId();
        Element typeElement = Document.GetElement(typeElementId);
        bool isLevel = element.IsCategoryOf(BuiltInCategory.OST_Levels);
        if (element.Category != null && isLevel)
        {
          continue;
        }

        // A missing type element fails the `is ElementType` test, so such elements stay only when
        // they are DirectShapes.
        if (!(typeElement is ElementType && AnnotatableSystemTypes.ContainsKey(typeElement.GetType().Name))
            && !(element is DirectShape)) continue;

        if (NotAnnotatedOnly)
        {
          var parameterSet = new LanlavikParameterSet(element);

          // In not-annotated-only mode, elements lacking the required parameters or already fully
          // annotated are dropped.
          if (!parameterSet.HasAllParameters || parameterSet.IsFullyAnnotated) continue;
        }

        elementsToAnnotate.Add(element);
      }

      return elementsToAnnotate;
    }

    IList<Element> PickObjects()
    {
      var objects = new List<Element>();
      try
      {
        // A cancelled pick throws OperationCanceledException, which is turned into null so callers
        // can tell cancel apart from an empty pick.
        var pickedObjects = UIDocument.Selection.PickObjects(ObjectType.Element, new PickSelectionFilter(Document, NotAnnotatedOnly));
        foreach (Reference reference in pickedObjects)
        {
          Element element = Document.GetElement(reference.ElementId);
          objects.Add(element);
        }
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        return null;
      }

      return objects;
    }

    /// <summary>
    /// Analyzes document and builds data model of relevant elements.
    /// </summary>
    void BuildDataModel(IList<Element> elements)
    {
      // Resets TypesToAnnotate and the index before anything else. After a 403 it returns with an
      // empty list; other position-list failures only show an error and the build goes on.
      Logger.Information("BuildDataModel of {DocPath}", Document.PathName);
      TypesToAnnotate = new List<ElementTypeInfo>();
      CurrentTypeIndex = 0;
      PositionListResponse response = Application.LanlavikService.GetPositions(null);
      if (!response.Success)
      {
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
          Application.Logger.Error("BuildDataModel.Forbidden");
          Application.ShowError(TranslationManager.MessageLicenseRevoked, MessageSender.Annotator);
          Application.AnnotationManager.Finish();
          return;
        }

        Application.Logger.Error("BuildDataModel.GetPositions");
        response.ShowError();
      }

      try
      {
        ViewElementIds = Document.ActiveView.GetViewElements(Document);
        // Grouped by type id. Each type element gets one ElementTypeInfo, created lazily, so a
        // group with no qualifying elements adds nothing and skips SortInstances through ?.
        foreach (IGrouping<ElementId, Element> elementsPerTypeIdGroup in elements.GroupBy(p => p.GetTypeId()).ToList())
        {
          Element typeElement = Document.GetElement(elementsPerTypeIdGroup.Key);
          if (typeElement.NotNull())
          {
            ElementTypeInfo elementTypeInfo = null;
            // Only elements whose built-in category allows bound parameters are registered.
            foreach (Element element in elementsPerTypeIdGroup.Where(p =>
              p.Category.NotNull() && p.Category.AllowsBoundParameters && p.Category.IsBuiltIn()))
            {
              elementTypeInfo = TypesToAnnotate.FirstOrDefault(p => p.ElementId == typeElement.Id);
              if (elementTypeInfo.IsNull())
              {
                elementTypeInfo = new ElementTypeInfo(typeElement, Application.LanlavikService);
                TypesToAnnotate.Add(elementTypeInfo);
              }
              
              elementTypeInfo.RegisterInstance(element);
            }
            elementTypeInfo?.SortInstances();
          }
          else
          {
            // When there is no type element, only exact DirectShape or TopographySurface instances
            // are kept. Each becomes its own ElementTypeInfo built from the element itself;
            // subclasses fail the exact type test.
            foreach (Element element in elementsPerTypeIdGroup.Where(p =>
              p.GetType() == typeof(DirectShape) || p.GetType() == typeof(TopographySurface)))
            {
              var elementTypeInfo = new ElementTypeInfo(element, Application.LanlavikService);
              elementTypeInfo.RegisterInstance(element);
              TypesToAnnotate.Add(elementTypeInfo);
            }
          }
        }

        // Navigation order follows category name, then family name, then type name.
        TypesToAnnotate = TypesToAnnotate.OrderBy(p => p.Category.Name)
          .ThenBy(p => p.FamilyName)
          .ThenBy(p => p.TypeName)
          .ToList();
      }
      catch (Exception e)
      {
        Logger.Error(e, "BuildDataModel");
        throw;
      }
    }

    /// <summary>
    /// Runs in its own transaction. Any existing temporary hide/isolate mode is turned off before
    /// the given elements are isolated. With a null view it commits an empty transaction.
    /// </summary>
    public static void TemporaryIsolateElements(Document document, View view, List<Element> elements)
    {
      using (var transaction = new Transaction(document, "Isolate UI Elements"))
      {
        transaction.Start();
        if (view.NotNull())
        {
          if (view.IsTemporaryHideIsolateActive())
          {
            view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
          }

          var ids = elements.ToElementIds();
          view.IsolateElementsTemporary(ids);
        }

        transaction.Commit();
      }
    }

    /// <summary>
    /// Turns off a temporary hide/isolate mode in its own transaction; it does nothing visible if
    /// no such mode is active.
    /// </summary>
    public static void DisableTemporaryIsolation(Document document, View view)
    {
      using (var transaction = new Transaction(document, "Isolate UI Elements"))
      {
        transaction.Start();
        if (view.NotNull())
        {
          if (view.IsTemporaryHideIsolateActive())
          {
            view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
          }
        }

        transaction.Commit();
      }
    }
  }
}
