/*
 * Writes the fields of a chosen catalog entry into the parameters of Revit elements, either one
 * element or every instance of a type, through an external event so the model changes run in
 * Revit's API context. A caller first calls one of the Configure overloads, which stores the
 * target, the annotation manager and the entry in static properties; raising the event then makes
 * Revit call Execute, which reads that shared state. Execute switches to the annotator 3D view and
 * writes the parameters inside one transaction. On success it refreshes the cached element info
 * and asks the manager to move the selection on. In workshared documents, elements for which
 * IsOwnedInCentralModel is true are not annotated and are released afterwards in a second
 * transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using Serilog;
using TortaDex.Revit.Logging;
using Resources.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using static Lanlavik.Revit.LannoVik.Application;

#nullable enable

namespace Lanlavik.Revit.LannoVik.EventHandlers
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this handler, so Execute creates, commits
    /// and rolls back its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AnnotateObjectsEventHandler : IExternalEventHandler
    {
        /// <summary>
        /// Created lazily on the first Execute; AnnotateInstance logs through it and is only
        /// reached from Execute, after that point.
        /// </summary>
        public static ILogger Logger { get; private set; }
        public UIDocument? UIDocument { get; private set; }
        public Document? Document { get; private set; }
        /// <summary>
        /// Instance and Type are alternative targets: each Configure overload sets one and clears
        /// the other, so after a Configure call Execute runs at most one of its two branches.
        /// </summary>
        public static ElementInstanceInfo? Instance { get; private set; }
        public static ElementTypeInfo? Type { get; private set; }
        public static AnnotationManager? Manager { get; private set; }
        public static LanlavikCatalogEntryInfo? Entry { get; private set; }

        /// <summary>
        /// The entry must not be null, because its fields are written straight away. The service
        /// name, version year and revision date selected in LanlavikService at this moment are
        /// stamped onto it, so a later change of selection does not alter the values the pending
        /// event writes.
        /// </summary>
        public static void Configure(
            ElementInstanceInfo? instance,
            AnnotationManager? manager,
            LanlavikCatalogEntryInfo? entry)
        {
            Type = null;
            Instance = instance;
            Manager = manager;
            Entry = entry;

            Entry.ServiceName = LanlavikService.SelectedServiceName;
            Entry.VersionYear = LanlavikService.SelectedVersionYear;
            Entry.RevisionDate = LanlavikService.SelectedRevisionDate;
        }

        /// <summary>
        /// Counterpart of the instance overload for annotating every instance of a type; it stamps
        /// the entry with the same three selected values.
        /// </summary>
        public static void Configure(
            ElementTypeInfo? type,
            AnnotationManager? manager,
            LanlavikCatalogEntryInfo? entry)
        {
            Instance = null;
            Type = type;
            Manager = manager;
            Entry = entry;

            Entry.ServiceName = LanlavikService.SelectedServiceName;
            Entry.VersionYear = LanlavikService.SelectedVersionYear;
            Entry.RevisionDate = LanlavikService.SelectedRevisionDate;
        }

        public void Execute(UIApplication app)
        {
            // Logging is set up once per process and then reused by every later event.
            if (Logger.IsNull())
            {
                Logger = Logging.CreateContextLogger<AnnotateObjectsEventHandler>();
            }

            UIDocument = app.ActiveUIDocument;
            Document = UIDocument.Document;

            // The annotator 3D view is made active before any change, and is not reassigned if it
            // is already active.
            if (UIDocument.ActiveView.Id != Annotator3DView.Id)
            {
                UIDocument.ActiveView = Annotator3DView;
            }

            // One transaction object serves both branches; each branch starts it with its own name
            // and ends it with a commit or a rollback.
            using (Transaction transaction = new Transaction(Document))
            {
                if (Type.NotNull())
                {
                    try
                    {
                        transaction.Start(StringTable.Egl() + Type.FamilyName + StringTable.Ejy());

                        bool success = true;

                        var instancesOwned = new List<ElementInstanceInfo>();
                        var instancesOwnedByOthers = new List<ElementInstanceInfo>();
                        var instancesElementOwnedByOthers = new List<Element>();

                        // Instances flagged as owned in the central model are set aside, and their
                        // elements are kept for the release step at the end of this branch.
                        if (Document.IsWorkshared)
                        {
                            foreach (var instance in Type.Instances)
                            {
                                if (instance.IsOwnedInCentralModel(Document))
                                {
                                    instancesOwnedByOthers.Add(instance);
                                }
                                else
                                {
                                    instancesOwned.Add(instance);
                                }
                            }

                            instancesElementOwnedByOthers = instancesOwnedByOthers.ConvertAll(instance => Document.GetElement(instance.ElementId));
                        }
                        else
                        {
                            // Without worksharing every instance is annotated and both lists of
                            // instances owned by others stay empty.
                            instancesOwned = Type.Instances;
                        }

                        var instancesWithoutOthers = instancesOwned.Except(instancesOwnedByOthers).ToList();
                        // The && short-circuits: after the first failed instance the rest are not
                        // attempted. With five instances and the second failing, instances three
                        // to five are never touched, and the whole transaction is rolled back
                        // below.
                        foreach (var instance in instancesWithoutOthers)
                        {
                            success = success && AnnotateInstance(Document, instance);
                        }

                        if (success)
                        {
                            // The commit comes before Refresh, so the cached info is reloaded from
                            // the committed model.
                            transaction.Commit();

                            foreach (var instance in instancesWithoutOthers)
                            {
                                instance.Refresh(Document);
                            }

                            Type.CheckMixedAnnotations();

                            if (instancesOwnedByOthers.Count > 0)
                            {
                                Logger.Error(StringTable.OwnedByOthersLogPrefix() + Type.FamilyDisplayName + StringTable.Egm());
                            }

                            // SelectNextType returning false means no type is left, which ends the
                            // process with the completion message.
                            if (!Manager.SelectNextType())
                            {
                                ShowMessage(TranslationManager.MessageAnnotationProcessComplete, MessageSender.Annotator);
                            }
                        }
                        else
                        {
                            // The rollback discards every parameter written in this run, including
                            // those of instances that succeeded before the failure.
                            transaction.RollBack();

                            // When some instances were skipped as owned by others, only that is
                            // logged and no error dialog appears.
                            if (instancesOwnedByOthers.Count > 0)
                            {
                                Logger.Error(StringTable.OwnedByOthersLogPrefix() + Type.FamilyDisplayName + StringTable.Egm());
                            }
                            else
                            {
                                Logger.Error(StringTable.Ejz() + Type.FamilyDisplayName + StringTable.Egm());
                                ShowError(TranslationManager.MessageUnableToAnnotateType + StringTable.Egi() + Type.FamilyName, MessageSender.Annotator);
                            }
                        }

                        // Runs after a commit and after a rollback alike; in a non-workshared
                        // document the element list is empty.
                        using (Transaction transaction2 = new Transaction(Document, StringTable.Egb()))
                        {
                            transaction2.Start();

                            instancesElementOwnedByOthers.RequestToFreeElements();

                            transaction2.Commit();
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Error(exc, StringTable.Eiy());
                        // The exception may arise after the commit or rollback, for example in
                        // Refresh or the manager calls, so RollBack is called only while the
                        // transaction is still open.
                        if (transaction.GetStatus() == TransactionStatus.Started)
                        {
                            transaction.RollBack();
                        }

                        ShowError($"{TranslationManager.MessageUnableToAnnotateType}{StringTable.Egi()}{Type.FamilyName}{StringTable.Ehv()}{exc.Message}", MessageSender.Annotator);
                    }
                }

                if (Instance.NotNull())
                {
                    try
                    {
                        transaction.Start(StringTable.Eho() + Instance.InstanceName + StringTable.Ejy());

                        // For an owned element the started transaction is rolled back without
                        // changes, the selection is cleared, and the element is released in a
                        // separate transaction. The manager then moves to the next instance
                        // without annotating this one.
                        if (Document.IsWorkshared && Instance.IsOwnedInCentralModel(Document))
                        {
                            transaction.RollBack();
                            Logger.Error(StringTable.Egd(), Instance.TypeName, Instance.ElementId);
                            UIDocument.Selection.SetElementIds(new List<ElementId>());

                            using (Transaction transaction2 = new Transaction(Document, StringTable.Egr()))
                            {
                                transaction2.Start();

                                var instanceElement = Document.GetElement(Instance.ElementId);
                                instanceElement.RequestToFreeElement();

                                transaction2.Commit();
                            }

                            Manager.SelectNextInstance();
                        }
                        else
                        {
                            var success = AnnotateInstance(Document, Instance);

                            if (success)
                            {
                                transaction.Commit();

                                Instance.Refresh(Document);

                                Instance.Parent.CheckMixedAnnotations();

                                // This moves to the next instance first; when the current type has
                                // none left it moves to the next type, and when no type is left
                                // either it shows the completion message.
                                if (!Manager.SelectNextInstance())
                                {
                                    if (!Manager.SelectNextType())
                                    {
                                        ShowMessage(TranslationManager.MessageAnnotationProcessComplete, MessageSender.Annotator);
                                    }
                                }
                            }
                            else
                            {
                                transaction.RollBack();
                                Logger.Error(StringTable.Egg(), Instance.InstanceName, Instance.ElementId.IntegerValue);
                                ShowError(TranslationManager.MessageUnableToAnnotateInstance + StringTable.Egi() + Instance.InstanceName, MessageSender.Annotator);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // The status check matters because the exception may come after Commit,
                        // for instance from Refresh or CheckMixedAnnotations.
                        if (transaction.GetStatus() == TransactionStatus.Started)
                        {
                            transaction.RollBack();
                        }
                        Logger.Error(exc, StringTable.Ehq());
                        ShowError($"{TranslationManager.MessageUnableToAnnotateInstance}{StringTable.Egi()}{Instance.InstanceName}{StringTable.Ehv()}{exc.Message}", MessageSender.Annotator);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the six entry values into the element's parameters and returns whether all of
        /// them succeeded. Parameters already written are not undone here; the caller rolls back
        /// the transaction it has open.
        /// </summary>
        private bool AnnotateInstance(Document document, ElementInstanceInfo instance)
        {
            var success = true;

            try
            {
                // Building the parameter set or any Set call may throw; the catch below turns that
                // into a false result.
                LanlavikParameterSet parameters = new LanlavikParameterSet(document.GetElement(instance.ElementId));
                // Each Set runs only if every earlier one returned true, so the first failure
                // stops the remaining writes in this order: service, code, description, category,
                // year, date.
                success = success && parameters.ServiceParameter.Set(Entry.ServiceName);
                success = success && parameters.EbkphCodeParameter.Set(Entry.EbkpCodeFormatted);
                success = success && parameters.EbkphDescriptionParameter.Set(Entry.Description);
                success = success && parameters.CategoryParameter.Set(Entry.Category);
                success = success && parameters.VersionYearParameter.Set(Entry.VersionYear);
                success = success && parameters.RevisionDateParameter.Set(Entry.RevisionDate);
            }
            catch (Exception exc)
            {
                Logger.Error(exc, StringTable.Ehj());
                success = false;
            }

            // The cached fields change only on full success, so a failed element keeps its old
            // cached values. The unformatted code goes only into the cache and is not written as a
            // parameter.
            if (success)
            {
                instance.LanlavikElementServiceName = Entry.ServiceName;
                instance.LanlavikElementEbkpCode = Entry.EbkpCodeFormatted;
                instance.LanlavikElementEbkpCodeUnformatted = Entry.EbkpCode;
                instance.LanlavikElementEbkpDescription = Entry.Description;
                instance.LanlavikElementCategory = Entry.Category;
                instance.LanlavikElementVersionYear = Entry.VersionYear;
                instance.LanlavikElementRevisionDate = Entry.RevisionDate;
            }

            return success;
        }

        /// <summary>
        /// Returns the name Revit reports for this external event handler.
        /// </summary>
        public string GetName()
        {
            return StringTable.Egc();
        }
    }

    #nullable disable
}
