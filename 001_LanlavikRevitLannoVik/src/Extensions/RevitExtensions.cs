/*
 * Extension helpers over the Revit API for category and parameter lookups, element ids of a view,
 * temporary isolation in the active view, worksharing checkouts and moving to and from the
 * add-in's own 3D view. CreateAndActivateAnnotation3DView saves the previous view id in
 * Application.LastActiveViewID and RestoreOriginal3DView consumes it, so the two are used as a
 * pair. The isolation and view-creation helpers each open and commit their own transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.ExtensibleStorage;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Model.UI;

namespace Lanlavik.Revit.LannoVik
{
    public static class RevitExtensions
    {
        /// <summary>
        /// The add-in's 3D view is found by this exact name, so a view renamed away from it is no
        /// longer found and a new one is created on the next call.
        /// </summary>
        public const string Annotation3DViewName = "LannoVik 3D";

        // Class names of the element types whose instances can be annotated, with the name shown for them.
        private static readonly Dictionary<string, string> AnnotatableSystemTypes = new Dictionary<string, string>
        {
            { "WallType", "Walls" },
            { "FloorType", "Floors" },
            { "RoofType", "Roofs" },
            { "CeilingType", "Ceilings" },
            { "FamilySymbol", "Families" },
            { "CurtainSystemType", "Curtain systems" },
            { "StairsType", "Stairs" },
            { "RailingType", "Railings" },
            { "PipeType", "Pipes" },
            { "DuctType", "Ducts" },
            { "CableTrayType", "Cable trays" },
            { "ConduitType", "Conduits" }
        };

        /// <summary>
        /// Each call returns a new copy, so a caller can change it without touching the shared
        /// table.
        /// </summary>
        public static Dictionary<string, string> GetAnnotatableSystemTypes(this Document document)
        {
            return new Dictionary<string, string>(AnnotatableSystemTypes);
        }

        /// <summary>
        /// An element or category that is null makes the propagated id null, and the comparison is
        /// then false.
        /// </summary>
        public static bool IsCategoryOf(this Element element, BuiltInCategory category)
        {
            return element?.Category?.Id.IntegerValue == (int)category;
        }

        /// <summary>
        /// Revit gives built-in categories negative ids, so any id of zero or more counts as not
        /// built-in.
        /// </summary>
        public static bool IsBuiltIn(this Category category)
        {
            return category.Id.IntegerValue < 0;
        }

        /// <summary>
        /// Prefers the definition registered under name in
        /// Application.LanlavikParameterDefinitions. It falls back to a lookup by name when there
        /// is no such definition or the element has no parameter for it, and yields null when both
        /// fail.
        /// </summary>
        public static Parameter GetLanlavikParameterByDefinition(this Element element, string name)
        {
            return Application.LanlavikParameterDefinitions.TryGetValue(name, out Definition definition)
                ? element.get_Parameter(definition) ?? element.LookupParameter(name)
                : element.LookupParameter(name);
        }

        public static string GetLanlavikParameterStringValueByDefinition(this Element element, string name)
        {
            return element.GetLanlavikParameterByDefinition(name).AsString();
        }

        public static ICollection<ElementId> ToElementIds(this List<Element> elements)
        {
            return elements.Select(p => p.Id).ToList();
        }

        /// <summary>
        /// Because the collector is limited to the view, only elements visible in that view are
        /// returned, and element types are excluded.
        /// </summary>
        public static List<ElementId> GetViewElements(this View view, Document document)
        {
            return new FilteredElementCollector(document, view.Id).WhereElementIsNotElementType().ToElementIds().ToList();
        }

        public static ElementId GetActiveViewId(this Document document)
        {
            return document.ActiveView.Id;
        }

        public static void ClearIsolationMode(this Document document)
        {
            View view = document.ActiveView;
            if (view.IsNull() || !view.IsTemporaryHideIsolateActive())
            {
                return;
            }

            // The method opens its own transaction, so it can't be called while another
            // transaction is open on the document.
            using var transaction = new Transaction(document, "Clear Isolation Mode");
            transaction.Start();
            view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
            transaction.Commit();
        }

        /// <summary>
        /// Isolates exactly these ids in the active view, in a transaction of its own under the
        /// same nesting rule as ClearIsolationMode.
        /// </summary>
        public static void SetIsolatedElements(this Document document, ICollection<ElementId> elementIds)
        {
            using var transaction = new Transaction(document, "Isolate Elements");
            transaction.Start();
            document.ActiveView.IsolateElementsTemporary(elementIds);
            transaction.Commit();
        }

        /// <summary>
        /// Keeps only elements whose checkout status is OwnedByOtherUser; elements with any other
        /// status are dropped.
        /// </summary>
        public static List<Element> GetElementsOwnedInCentralModel(this IList<Element> elements, Document document)
        {
            return elements.Where(p => WorksharingUtils.GetCheckoutStatus(document, p.Id) == CheckoutStatus.OwnedByOtherUser).ToList();
        }

        /// <summary>
        /// Asks worksharing to check the element out to the current user, taking the document from
        /// the element itself.
        /// </summary>
        public static void RequestToFreeElement(this Element element)
        {
            WorksharingUtils.CheckoutElements(element.Document, new List<ElementId> { element.Id });
        }

        public static void RequestToFreeElements(this List<Element> elements)
        {
            // An empty list makes no call. Otherwise the first element's document is used for
            // every id, so all elements must belong to that document.
            if (elements.Count > 0)
            {
                WorksharingUtils.CheckoutElements(elements[0].Document, elements.ToElementIds());
            }
        }

        // The revision stored in the model by the annotator (EbkpRevisionSchema on the project information).
        public static JsonAnnotationCatalog GetEbkpRevisionFromModel(this Document document)
        {
            return new AnnotationManager(document, null, null, SelectionType.CurrentViewAll).RetrieveEbkpRevisionFromModel();
        }

        // Activates the add-in's 3D view, creating it if the document has none, and remembers the view that was active;
        // null when no 3D view can be had.
        public static View3D CreateAndActivateAnnotation3DView(this UIDocument uiDocument)
        {
            Document document = uiDocument.Document;
            View3D view = new FilteredElementCollector(document).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(p => p.Name == Annotation3DViewName);
            if (view.IsNull())
            {
                // Any 3D view family type will do; if none exists, nothing is created and null is
                // returned.
                ViewFamilyType viewType = new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                    .FirstOrDefault(p => p.ViewFamily == ViewFamily.ThreeDimensional);
                if (viewType.IsNull())
                {
                    return null;
                }

                // The transaction is committed before the view is activated, because Revit does
                // not allow the active view to change while a transaction is open.
                using var transaction = new Transaction(document, Annotation3DViewName);
                transaction.Start();
                view = View3D.CreateIsometric(document, viewType.Id);
                view.Name = Annotation3DViewName;
                transaction.Commit();
            }

            // The previous view is saved only when a switch happens, so calling this again while
            // the 3D view is active keeps the id saved by the first call.
            if (uiDocument.ActiveView.Id != view.Id)
            {
                Application.LastActiveViewID = uiDocument.ActiveView.Id;
                uiDocument.ActiveView = view;
            }

            return view;
        }

        public static void RestoreOriginal3DView(this UIDocument uiDocument)
        {
            // Switches back only when the saved id still resolves to a view other than the active
            // one.
            if (uiDocument.Document.GetElement(Application.LastActiveViewID) is View view && uiDocument.ActiveView.Id != view.Id)
            {
                uiDocument.ActiveView = view;
            }

            // The id is cleared in every case, so a second call does nothing until a view is saved
            // again.
            Application.LastActiveViewID = ElementId.InvalidElementId;
        }
    }
}
