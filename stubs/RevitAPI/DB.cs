// Stand-in for the Revit API: a document holding elements, categories and parameters; transactions that undo changes;
// collectors; worksharing state. Members marked "stand-in" are not in Revit: tests and the host use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB;

/// <summary>
/// Only a few of Revit's built-in categories are defined here, where Revit's enum has hundreds.
/// </summary>
public enum BuiltInCategory
{
    INVALID = -1,
    OST_Cutting = -2099999, // NOT REAL: the add-in calls it (PickSelectionFilter); Revit has no such category.
    OST_Walls = -2000011,
    OST_Windows = -2000014,
    OST_Doors = -2000023,
    OST_Floors = -2000032,
    OST_Roofs = -2000035,
    OST_Ceilings = -2000038,
    OST_Furniture = -2000080,
    OST_Columns = -2000100,
    OST_Stairs = -2000120,
    OST_StairsRailing = -2000126,
    OST_GenericModel = -2000151,
    OST_Rooms = -2000160,
    OST_Levels = -2000240,
    OST_Site = -2001260,
    OST_StructuralFoundation = -2001300,
    OST_StructuralFraming = -2001320,
    OST_StructuralColumns = -2001330,
    OST_Topography = -2001340,
    OST_RvtLinks = -2001352,
    OST_ProjectInformation = -2003101
}

public enum BuiltInParameter
{
    INVALID = -1,
    RVT_LINK_INSTANCE_NAME
}

public enum CategoryType
{
    Invalid = 0, Model = 1, Annotation = 2, Internal = 4, AnalyticalModel = 5
}

public enum StorageType
{
    None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4
}

public enum TransactionStatus
{
    Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Pending = 4, Error = 5, Proceed = 6
}

public enum CheckoutStatus
{
    OwnedByCurrentUser, OwnedByOtherUser, NotOwned
}

public enum IFCVersion
{
    Default, IFC2x3CV2
}

public enum ChangePriority
{
    DoorsOpeningsWindows
}

public class ElementId
{
    public ElementId(int id)
    {
        IntegerValue = id;
    }

    public static ElementId InvalidElementId { get; } = new ElementId(-1);

    public int IntegerValue { get; }

    public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(ElementId a, ElementId b) => !(a == b);

    public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;

    public override int GetHashCode() => IntegerValue;

    public override string ToString() => IntegerValue.ToString();
}

/// <summary>
/// Empty here; Revit's ElementSet holds elements and offers Insert, Contains, Size and enumeration.
/// </summary>
public class ElementSet
{
}

public class ForgeTypeId
{
    public ForgeTypeId(string typeId = "")
    {
        TypeId = typeId ?? string.Empty;
    }

    public string TypeId { get; }

    public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);

    public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;

    public override int GetHashCode() => TypeId.GetHashCode();

    public override string ToString() => TypeId;
}

public static class SpecTypeId
{
    public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");

    public static class String
    {
        public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
    }
}

public static class GroupTypeId
{
    public static ForgeTypeId Data { get; } = new ForgeTypeId("autodesk.parameter.group:data-1.0.0");
}

public static class UnitTypeId
{
    public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");

    public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
}

public static class UnitUtils
{
    /// <summary>
    /// Only millimetres and feet are handled and any other unit throws, where Revit converts to any
    /// unit; for example 2 internal feet give 2 × 304.8 = 609.6 millimetres.
    /// </summary>
    public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) =>
        unitTypeId == UnitTypeId.Millimeters ? value * 304.8 : unitTypeId == UnitTypeId.Feet ? value : throw new ArgumentException("Unsupported unit.");
}

public class FormatOptions
{
    private readonly ForgeTypeId unitTypeId;

    public FormatOptions(ForgeTypeId unitTypeId)
    {
        this.unitTypeId = unitTypeId;
    }

    public ForgeTypeId GetUnitTypeId() => unitTypeId;
}

// The stand-in document shows lengths in millimetres.
public class Units
{
    public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => new FormatOptions(UnitTypeId.Millimeters);
}

public class Category
{
    internal Category()
    {
    }

    public ElementId Id { get; internal set; }

    public string Name { get; internal set; }

    public Category Parent { get; internal set; }

    public bool AllowsBoundParameters { get; internal set; }

    public CategoryType CategoryType { get; internal set; }

    public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.Settings.Categories.get_Item(categoryId);
}

// Enumerates the top-level categories, as Revit does.
public class Categories : IEnumerable<Category>
{
    private readonly Document document;
    internal readonly List<Category> Items = new List<Category>();

    internal Categories(Document document)
    {
        this.document = document;
    }

    public Category get_Item(BuiltInCategory categoryId) => Items.FirstOrDefault(c => c.Id.IntegerValue == (int)categoryId);

    /// <summary>
    /// No duplicate-name check is made here, where Revit rejects a subcategory name already in use.
    /// </summary>
    public Category NewSubcategory(Category parentCategory, string name)
    {
        var category = new Category { Id = document.NewId(), Name = name, CategoryType = parentCategory.CategoryType, Parent = parentCategory };
        Items.Add(category);
        return category;
    }

    public IEnumerator<Category> GetEnumerator() => Items.Where(c => c.Parent == null).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class Settings
{
    internal Settings(Document document)
    {
        Categories = new Categories(document);
    }

    public Categories Categories { get; }
}

public class Document
{
    private readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
    private readonly Guid exportSeed = Guid.NewGuid();
    private int nextId = 1;
    internal Transaction OpenTransaction;
    internal readonly Dictionary<ElementId, CheckoutStatus> Checkouts = new Dictionary<ElementId, CheckoutStatus>();

    // Stand-in constructor: a project document with its project information.
    public Document(string title, Application application = null)
    {
        Title = title;
        Application = application ?? new Application();
        Settings = new Settings(this);
        ParameterBindings = new BindingMap(this);
        Category category = AddCategory(BuiltInCategory.OST_ProjectInformation, "Project Information");
        ProjectInformation = AddElement(new ProjectInfo { Name = "Project Information" }, category);
    }

    public string Title { get; }

    public string PathName { get; set; } = string.Empty;

    public bool IsWorkshared { get; set; }

    public bool IsFamilyDocument { get; set; }

    public Application Application { get; }

    public Settings Settings { get; }

    public BindingMap ParameterBindings { get; }

    public ProjectInfo ProjectInformation { get; }

    public View ActiveView { get; internal set; }

    internal IEnumerable<Element> Elements => elements.Values.ToList();

    internal ElementId NewId() => new ElementId(nextId++);

    // A change made in a transaction registers its undo.
    internal void Changed(Action undo) => OpenTransaction?.UndoLog.Add(undo);

    // Stand-in: adds a built-in category (its id is the BuiltInCategory value).
    public Category AddCategory(BuiltInCategory categoryId, string name, CategoryType categoryType = CategoryType.Model, bool allowsBoundParameters = true)
    {
        if (Settings.Categories.get_Item(categoryId) != null)
        {
            throw new ArgumentException("The category already exists: " + categoryId);
        }
        var category = new Category
        {
            Id = new ElementId((int)categoryId), Name = name, CategoryType = categoryType, AllowsBoundParameters = allowsBoundParameters
        };
        Settings.Categories.Items.Add(category);
        return category;
    }

    // Stand-in: adds a new element with a new id, its category and its type.
    public T AddElement<T>(T element, Category category = null, ElementId typeId = null) where T : Element
    {
        if (element.Document != null)
        {
            throw new ArgumentException("The element already belongs to a document.");
        }
        element.Id = NewId();
        element.Document = this;
        element.Category = category;
        element.TypeId = typeId ?? ElementId.InvalidElementId;
        Insert(element);
        return element;
    }

    private void Insert(Element element)
    {
        elements[element.Id.IntegerValue] = element;
        element.IsValidObject = true;
        Changed(() => Remove(element));
    }

    private void Remove(Element element)
    {
        elements.Remove(element.Id.IntegerValue);
        element.IsValidObject = false;
        Changed(() => Insert(element));
    }

    public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.IntegerValue, out Element element) ? element : null;

    /// <summary>
    /// Only the listed elements go; Revit also deletes elements that depend on them and returns
    /// their ids too. Unknown ids are skipped and repeated ids count once.
    /// </summary>
    public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
    {
        List<Element> deleted = elementIds.Select(GetElement).Where(e => e != null).Distinct().ToList();
        deleted.ForEach(Remove);
        return deleted.Select(e => e.Id).ToList();
    }

    /// <summary>
    /// Does nothing here; Revit regenerates the model.
    /// </summary>
    public void Regenerate()
    {
    }

    public Units GetUnits() => new Units();

    /// <summary>
    /// Always returns true without closing or saving anything, whatever saveModified says, where
    /// Revit closes the document and saves it when asked.
    /// </summary>
    public bool Close(bool saveModified) => true;

    // Writes a plain IFC2x3 file: the project and one proxy per model element.
    public bool Export(string folder, string name, IFCExportOptions options)
    {
        // The options are ignored: every model element is written as a bare proxy whatever
        // FileVersion and FilterViewId say, where Revit's exporter honours them and writes
        // geometry and IFC classes.
        if (!System.IO.Directory.Exists(folder))
        {
            return false;
        }
        var lines = new List<string>
        {
            "ISO-10303-21;", "HEADER;", "FILE_DESCRIPTION(('ViewDefinition [CoordinationView_V2.0]'),'2;1');",
            $"FILE_NAME('{Step(name)}','{DateTime.Now:yyyy-MM-ddTHH:mm:ss}',(''),(''),'','{Step(Application.VersionName)}','');",
            "FILE_SCHEMA(('IFC2X3'));", "ENDSEC;", "DATA;", $"#1=IFCPROJECT('{ExportUtils.ToIfcGuid(exportSeed)}',$,'{Step(Title)}',$,$,$,$,$,$);"
        };
        foreach (Element e in Elements.Where(View.IsModelElement))
        {
            lines.Add($"#{lines.Count - 6}=IFCBUILDINGELEMENTPROXY('{ExportUtils.ToIfcGuid(ExportId(e.Id))}',$,'{Step(e.Name)}',$,$,$,$,'{e.Id}',$);");
        }
        lines.AddRange(new[] { "ENDSEC;", "END-ISO-10303-21;" });
        System.IO.File.WriteAllLines(System.IO.Path.Combine(folder, name), lines);
        return true;
    }

    private static string Step(string text) => (text ?? string.Empty).Replace("'", "''");

    /// <summary>
    /// The seed is random per Document object, so the same element id gives a different export id
    /// in each Document; Revit derives the export id from the element's UniqueId.
    /// </summary>
    internal Guid ExportId(ElementId id)
    {
        byte[] bytes = exportSeed.ToByteArray();
        byte[] idBytes = BitConverter.GetBytes(id.IntegerValue);
        for (int i = 0; i < 4; i++)
        {
            bytes[12 + i] ^= idBytes[i];
        }
        return new Guid(bytes);
    }
}

public class Element
{
    private string name;
    private readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
    private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

    public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

    public Document Document { get; internal set; }

    public Category Category { get; internal set; }

    internal ElementId TypeId { get; set; } = ElementId.InvalidElementId;

    public bool IsValidObject { get; internal set; }

    // Without a name of its own an element shows its type's name.
    public string Name
    {
        get => name ?? Document?.GetElement(TypeId)?.Name ?? string.Empty;
        set => name = value;
    }

    public ElementId GetTypeId() => TypeId;

    public Parameter LookupParameter(string name) =>
        parameters.Values.FirstOrDefault(p => p.BuiltIn && p.Definition.Name == name) ?? BoundParameter(d => d.Name == name);

    public Parameter get_Parameter(Definition definition) => BoundParameter(d => BindingMap.Same(d, definition));

    /// <summary>
    /// Every element answers with a text parameter for any built-in id, created empty on first
    /// call; Revit returns null where the element lacks that parameter.
    /// </summary>
    public Parameter get_Parameter(BuiltInParameter parameterId) =>
        Slot(new InternalDefinition { Name = parameterId.ToString(), DataType = SpecTypeId.String.Text }, true);

    // A project parameter is on the element when the document binds it to the element's category (instance binding
    // for instances, type binding for types). Its value starts unset.
    private Parameter BoundParameter(Func<Definition, bool> match)
    {
        var entry = (Document?.ParameterBindings.Entries ?? Enumerable.Empty<(Definition Key, Binding Value)>())
            .FirstOrDefault(e => match(e.Key) && (this is ElementType ? e.Value is TypeBinding : e.Value is InstanceBinding)
                && Category != null && ((ElementBinding)e.Value).Categories.Contains(Category));
        return entry.Key == null ? null : Slot(entry.Key, false);
    }

    private Parameter Slot(Definition definition, bool builtIn)
    {
        if (!parameters.TryGetValue(definition.Name, out Parameter parameter))
        {
            parameters.Add(definition.Name, parameter = new Parameter(this, definition, builtIn));
        }
        return parameter;
    }

    // The element stores and returns copies; without one GetEntity returns an invalid entity.
    public Entity GetEntity(Schema schema) => entities.TryGetValue(schema.GUID, out Entity entity) ? new Entity(entity) : new Entity();

    public void SetEntity(Entity entity) => Store((entity.IsValid() ? entity.Schema : throw new ArgumentException("Invalid entity.")).GUID, new Entity(entity));

    public bool DeleteEntity(Schema schema) => entities.ContainsKey(schema.GUID) && Store(schema.GUID, null);

    private bool Store(Guid guid, Entity entity)
    {
        entities.TryGetValue(guid, out Entity old);
        Put(guid, entity);
        Document?.Changed(() => Put(guid, old));
        return true;
    }

    private void Put(Guid guid, Entity entity)
    {
        entities.Remove(guid);
        if (entity != null)
        {
            entities[guid] = entity;
        }
    }
}

public class ElementType : Element
{
}

public class Instance : Element
{
    // Stand-in: the transform GetTransform returns.
    public Transform Transform { get; set; } = Transform.Identity;

    public Transform GetTransform() => Transform;
}

public class WallType : ElementType
{
}

public class FloorType : ElementType
{
}

public class RoofType : ElementType
{
}

public class CeilingType : ElementType
{
}

public class FamilySymbol : ElementType
{
}

public class Wall : Element
{
}

public class Floor : Element
{
}

public class RoofBase : Element
{
}

public class Ceiling : Element
{
}

public class FamilyInstance : Instance
{
}

public class Level : Element
{
}

public class DirectShape : Element
{
}

public class ProjectInfo : Element
{
}

public class RevitLinkInstance : Instance
{
    // Stand-in: the linked document (null: the link is unloaded).
    public Document LinkDocument { get; set; }

    public Document GetLinkDocument() => LinkDocument;
}

public class Parameter
{
    private string value;

    internal Parameter(Element element, Definition definition, bool builtIn)
    {
        Element = element;
        Definition = definition;
        BuiltIn = builtIn;
        // Any type other than text is stored as Double, so an integer parameter reports Double
        // here, where Revit reports Integer or ElementId as fitting.
        StorageType = definition.GetDataType() == SpecTypeId.String.Text ? StorageType.String : StorageType.Double;
    }

    internal bool BuiltIn { get; }

    public Element Element { get; }

    public Definition Definition { get; }

    public StorageType StorageType { get; }

    /// <summary>
    /// Always false here; in Revit some parameters, such as many built-in ones, are read-only.
    /// </summary>
    public bool IsReadOnly => false;

    public bool HasValue => value != null;

    public string AsString() => value;

    /// <summary>
    /// Only the string overload exists, refusing non-text parameters; Revit also has double, int
    /// and ElementId overloads. Outside a transaction the value is kept with no undo, whereas Revit
    /// throws on a document change made outside one.
    /// </summary>
    public bool Set(string value)
    {
        if (StorageType != StorageType.String)
        {
            return false;
        }
        string old = this.value;
        this.value = value;
        Element.Document?.Changed(() => this.value = old);
        return true;
    }
}

public class FailureHandlingOptions
{
    /// <summary>
    /// The flag is ignored and nothing is stored.
    /// </summary>
    public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) => this;
}

// One transaction at a time. RollBack (and Dispose of a started transaction) undoes the changes made since Start;
// RollBack of a finished transaction does nothing.
public class Transaction : IDisposable
{
    private readonly Document document;
    private string name;
    private TransactionStatus status = TransactionStatus.Uninitialized;
    private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();
    internal readonly List<Action> UndoLog = new List<Action>();

    public Transaction(Document document, string name = null)
    {
        this.document = document;
        this.name = name;
    }

    public TransactionStatus GetStatus() => status;

    public TransactionStatus Start(string transactionName)
    {
        name = transactionName;
        return Start();
    }

    public TransactionStatus Start()
    {
        if (document.OpenTransaction != null || string.IsNullOrEmpty(name))
        {
            throw new InvalidOperationException("Another transaction is open, or the transaction has no name.");
        }
        UndoLog.Clear();
        document.OpenTransaction = this;
        return status = TransactionStatus.Started;
    }

    /// <summary>
    /// Commit only ends the transaction: no failure processing or regeneration runs and
    /// FailuresProcessing is not raised, unlike in Revit.
    /// </summary>
    public TransactionStatus Commit()
    {
        if (status != TransactionStatus.Started)
        {
            throw new InvalidOperationException("The transaction has not been started.");
        }
        document.OpenTransaction = null;
        return status = TransactionStatus.Committed;
    }

    public TransactionStatus RollBack()
    {
        if (status != TransactionStatus.Started)
        {
            return status;
        }
        document.OpenTransaction = null;
        for (int i = UndoLog.Count - 1; i >= 0; i--)
        {
            UndoLog[i]();
        }
        return status = TransactionStatus.RolledBack;
    }

    public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;

    public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureHandlingOptions = options;

    public void Dispose() => RollBack();
}

public abstract class ElementFilter
{
    public abstract bool PassesFilter(Element element);
}

public class ElementClassFilter : ElementFilter
{
    private readonly Type type;

    public ElementClassFilter(Type type)
    {
        this.type = type;
    }

    public override bool PassesFilter(Element element) => type.IsInstanceOfType(element);
}

// Filters narrow this collector in place and return it; the elements are read when enumerated.
public class FilteredElementCollector : IEnumerable<Element>
{
    private readonly Func<IEnumerable<Element>> source;
    private readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();

    public FilteredElementCollector(Document document)
    {
        source = () => document.Elements;
    }

    public FilteredElementCollector(Document document, ElementId viewId)
    {
        source = (document.GetElement(viewId) as View ?? throw new ArgumentException("viewId is not a view.")).VisibleElements;
    }

    private FilteredElementCollector Where(Func<Element, bool> filter)
    {
        filters.Add(filter);
        return this;
    }

    public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

    public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(e => e.Category?.Id.IntegerValue == (int)category);

    public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));

    public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);

    /// <summary>
    /// With no filter every element is returned, where Revit throws when a collector with no filter
    /// applied is enumerated; each call reads the document afresh.
    /// </summary>
    public IList<Element> ToElements() => source().Where(e => filters.All(f => f(e))).ToList();

    public ICollection<ElementId> ToElementIds() => ToElements().Select(e => e.Id).ToList();

    public IEnumerator<Element> GetEnumerator() => ToElements().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public static class WorksharingUtils
{
    public static CheckoutStatus GetCheckoutStatus(Document document, ElementId elementId) =>
        document.Checkouts.TryGetValue(elementId, out CheckoutStatus status) ? status : CheckoutStatus.NotOwned;

    // Elements owned by another user stay theirs; the others become the current user's.
    public static ICollection<ElementId> CheckoutElements(Document document, ICollection<ElementId> elementIds)
    {
        List<ElementId> owned = elementIds.Where(id => GetCheckoutStatus(document, id) != CheckoutStatus.OwnedByOtherUser).ToList();
        owned.ForEach(id => document.Checkouts[id] = CheckoutStatus.OwnedByCurrentUser);
        return owned;
    }

    // Stand-in: the host or a test sets who owns an element.
    public static void SetCheckoutStatus(Document document, ElementId elementId, CheckoutStatus status) => document.Checkouts[elementId] = status;
}

public class XYZ
{
    public XYZ(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public double X { get; }

    public double Y { get; }

    public double Z { get; }

    public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;

    public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);

    public static XYZ operator *(XYZ left, double value) => new XYZ(left.X * value, left.Y * value, left.Z * value);
}

public class Transform
{
    public static Transform Identity => new Transform();

    public XYZ Origin { get; set; } = new XYZ(0, 0, 0);

    public XYZ BasisX { get; set; } = new XYZ(1, 0, 0);

    public XYZ BasisY { get; set; } = new XYZ(0, 1, 0);

    public XYZ BasisZ { get; set; } = new XYZ(0, 0, 1);

    public double Determinant => BasisX.DotProduct(BasisY.CrossProduct(BasisZ));

    public bool HasReflection => Determinant < 0;

    // Orthogonal axes of equal length.
    public bool IsConformal
    {
        get
        {
            double x = BasisX.DotProduct(BasisX), e = 1e-9 * x;
            return Math.Abs(BasisX.DotProduct(BasisY)) < e && Math.Abs(BasisY.DotProduct(BasisZ)) < e && Math.Abs(BasisZ.DotProduct(BasisX)) < e
                && Math.Abs(BasisY.DotProduct(BasisY) - x) < e && Math.Abs(BasisZ.DotProduct(BasisZ) - x) < e;
        }
    }
}

public class Reference
{
    public Reference(Element element)
    {
        ElementId = element.Id;
    }

    public ElementId ElementId { get; }
}

public class IFCExportOptions
{
    private readonly Dictionary<string, string> options = new Dictionary<string, string>();

    public IFCVersion FileVersion { get; set; }

    public ElementId FilterViewId { get; set; } = ElementId.InvalidElementId;

    public void AddOption(string name, string value) => options[name] = value;

    // Stand-in: reads an option back.
    public string GetOption(string name) => options.TryGetValue(name, out string value) ? value : null;
}

public static class ExportUtils
{
    public static Guid GetExportId(Document document, ElementId elementId) => document.ExportId(elementId);

    // IFC GlobalId: 22 characters of the IFC base-64 alphabet.
    internal static string ToIfcGuid(Guid guid)
    {
        const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
        var number = System.Numerics.BigInteger.Parse("0" + guid.ToString("N"), System.Globalization.NumberStyles.HexNumber);
        var result = new char[22];
        for (int i = 21; i >= 0; i--, number /= 64)
        {
            result[i] = chars[(int)(number % 64)];
        }
        return new string(result);
    }
}

public class AddInId
{
    /// <summary>
    /// The GUID is dropped, here and in UpdaterId; Revit's classes keep it and return it from
    /// GetGUID.
    /// </summary>
    public AddInId(Guid val)
    {
    }
}

public class UpdaterId
{
    public UpdaterId(AddInId addInId, Guid updaterGuid)
    {
    }
}

public class UpdaterData
{
    private readonly Document document;

    internal UpdaterData(Document document)
    {
        this.document = document;
    }

    public Document GetDocument() => document;

    /// <summary>
    /// Both lists are always empty here, where Revit gives the ids the update changed or added.
    /// </summary>
    public ICollection<ElementId> GetModifiedElementIds() => new List<ElementId>();

    public ICollection<ElementId> GetAddedElementIds() => new List<ElementId>();
}

public interface IUpdater
{
    void Execute(UpdaterData data);

    string GetAdditionalInformation();

    ChangePriority GetChangePriority();

    UpdaterId GetUpdaterId();

    string GetUpdaterName();
}
