// Stand-in for the Revit API: parameter definitions, the shared-parameter file (Revit's tab-separated text format) and
// the document's parameter bindings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB;

public abstract class Definition
{
    internal Guid Guid;
    internal ForgeTypeId DataType;
    internal ForgeTypeId GroupTypeId = new ForgeTypeId();

    public string Name { get; internal set; }

    public ForgeTypeId GetDataType() => DataType;

    public ForgeTypeId GetGroupTypeId() => GroupTypeId;
}

// The definition a document's binding map holds: the bound name, data type and parameter group.
public class InternalDefinition : Definition
{
}

/// <summary>
/// Revit's ExternalDefinition also has Description and UserModifiable properties; this one keeps
/// neither, so Read drops those columns.
/// </summary>
public class ExternalDefinition : Definition
{
    public Guid GUID => Guid;

    public bool Visible { get; internal set; }
}

public class ExternalDefinitionCreationOptions
{
    public ExternalDefinitionCreationOptions(string name, ForgeTypeId specType)
    {
        Name = name;
        Type = specType;
    }

    public string Name { get; set; }

    public ForgeTypeId Type { get; set; }

    public Guid GUID { get; set; }

    public bool Visible { get; set; } = true;

    public bool UserModifiable { get; set; } = true;
}

public class DefinitionFile
{
    private Encoding encoding = Encoding.UTF8;
    private bool endsWithNewLine = true;

    private DefinitionFile(string filename)
    {
        Filename = filename;
        Groups = new DefinitionGroups(this);
    }

    public string Filename { get; }

    public DefinitionGroups Groups { get; }

    // Lines: "GROUP\tID\tNAME" and "PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE".
    internal static DefinitionFile Read(string filename)
    {
        var file = new DefinitionFile(filename);
        string text;
        using (var reader = new StreamReader(filename, Encoding.UTF8, true))
        {
            text = reader.ReadToEnd();
            file.encoding = reader.CurrentEncoding;
        }
        file.endsWithNewLine = text.Length == 0 || text.EndsWith("\n");
        string[][] rows = text.Split('\n').Select(l => l.TrimEnd('\r').Split('\t')).ToArray();
        foreach (string[] row in rows.Where(r => r[0] == "GROUP" && r.Length >= 3))
        {
            file.Groups.Items.Add(new DefinitionGroup(file, int.Parse(row[1]), row[2]));
        }
        foreach (string[] row in rows.Where(r => r[0] == "PARAM" && r.Length >= 7))
        {
            file.Groups.Items.FirstOrDefault(g => g.Id.ToString() == row[5])?.Definitions.Items
                .Add(new ExternalDefinition { Guid = new Guid(row[1]), Name = row[2], DataType = DataType(row[3]), Visible = row[6] == "1" });
        }
        return file;
    }

    internal void AppendLine(string line)
    {
        File.AppendAllText(Filename, (endsWithNewLine ? string.Empty : "\r\n") + line + "\r\n", encoding);
        endsWithNewLine = true;
    }

    /// <summary>
    /// Only TEXT and LENGTH map to spec ids; any other name, such as INTEGER, becomes a ForgeTypeId
    /// holding that raw name, and DataTypeName writes it back unchanged, where Revit maps every
    /// shared-parameter data type to its own spec id.
    /// </summary>
    internal static ForgeTypeId DataType(string name) =>
        name == "TEXT" ? SpecTypeId.String.Text : name == "LENGTH" ? SpecTypeId.Length : new ForgeTypeId(name);

    internal static string DataTypeName(ForgeTypeId type) =>
        type == SpecTypeId.String.Text ? "TEXT" : type == SpecTypeId.Length ? "LENGTH" : type.TypeId;
}

public class DefinitionGroups
{
    private readonly DefinitionFile file;
    internal readonly List<DefinitionGroup> Items = new List<DefinitionGroup>();

    internal DefinitionGroups(DefinitionFile file)
    {
        this.file = file;
    }

    public DefinitionGroup get_Item(string name) => Items.FirstOrDefault(g => g.Name == name);

    public DefinitionGroup Create(string name)
    {
        if (get_Item(name) != null)
        {
            throw new ArgumentException("A group with this name already exists: " + name);
        }
        var group = new DefinitionGroup(file, Items.Count == 0 ? 1 : Items.Max(g => g.Id) + 1, name);
        Items.Add(group);
        file.AppendLine($"GROUP\t{group.Id}\t{name}");
        return group;
    }
}

public class DefinitionGroup
{
    internal DefinitionGroup(DefinitionFile file, int id, string name)
    {
        Id = id;
        Name = name;
        Definitions = new Definitions(file, this);
    }

    internal int Id { get; }

    public string Name { get; }

    public Definitions Definitions { get; }
}

public class Definitions : IEnumerable<Definition>
{
    private readonly DefinitionFile file;
    private readonly DefinitionGroup group;
    internal readonly List<Definition> Items = new List<Definition>();

    internal Definitions(DefinitionFile file, DefinitionGroup group)
    {
        this.file = file;
        this.group = group;
    }

    public Definition get_Item(string name) => Items.FirstOrDefault(d => d.Name == name);

    public Definition Create(ExternalDefinitionCreationOptions options)
    {
        if (get_Item(options.Name) != null)
        {
            throw new ArgumentException("A definition with this name already exists in the group: " + options.Name);
        }
        Guid guid = options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID;
        var definition = new ExternalDefinition { Guid = guid, Name = options.Name, DataType = options.Type, Visible = options.Visible };
        Items.Add(definition);
        // The description column is always left empty, since these options have no Description as
        // Revit's do.
        file.AppendLine($"PARAM\t{guid:D}\t{options.Name}\t{DefinitionFile.DataTypeName(options.Type)}\t\t{group.Id}\t"
            + $"{(options.Visible ? 1 : 0)}\t\t{(options.UserModifiable ? 1 : 0)}");
        return definition;
    }

    public IEnumerator<Definition> GetEnumerator() => Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class CategorySet : IEnumerable<Category>
{
    private readonly List<Category> items = new List<Category>();

    public int Size => items.Count;

    public bool IsEmpty => items.Count == 0;

    public bool Contains(Category category) => items.Any(c => c.Id == category.Id);

    public bool Insert(Category category)
    {
        if (Contains(category))
        {
            return false;
        }
        items.Add(category);
        return true;
    }

    public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public abstract class Binding
{
}

public abstract class ElementBinding : Binding
{
    internal ElementBinding(CategorySet categories)
    {
        Categories = categories;
    }

    public CategorySet Categories { get; set; }
}

public class InstanceBinding : ElementBinding
{
    public InstanceBinding(CategorySet categorySet) : base(categorySet)
    {
    }
}

public class TypeBinding : ElementBinding
{
    public TypeBinding(CategorySet categorySet) : base(categorySet)
    {
    }
}

// Bindings are undone by a rolled-back transaction like any other document change.
public class BindingMap
{
    private readonly Document document;
    private readonly List<(Definition Key, Binding Value)> entries = new List<(Definition Key, Binding Value)>();

    internal BindingMap(Document document)
    {
        this.document = document;
    }

    internal IEnumerable<(Definition Key, Binding Value)> Entries => entries.ToList();

    // Shared definitions match by GUID, others by the same object or name.
    internal static bool Same(Definition a, Definition b) =>
        a == b || (a.Guid != Guid.Empty || b.Guid != Guid.Empty ? a.Guid == b.Guid : a.Name == b.Name);

    private int IndexOf(Definition definition) => entries.FindIndex(e => Same(e.Key, definition));

    public bool Contains(Definition definition) => IndexOf(definition) >= 0;

    public bool Insert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
    {
        if (Contains(definition))
        {
            return false;
        }
        var entry = (Internal(definition, groupTypeId), binding);
        entries.Add(entry);
        document.Changed(() => entries.Remove(entry));
        return true;
    }

    public bool ReInsert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
    {
        int index = IndexOf(definition);
        if (index < 0)
        {
            return Insert(definition, binding, groupTypeId);
        }
        var old = entries[index];
        entries[index] = (Internal(old.Key, groupTypeId), binding);
        document.Changed(() => entries[entries.FindIndex(e => Same(e.Key, definition))] = old);
        return true;
    }

    private static Definition Internal(Definition d, ForgeTypeId groupTypeId) =>
        new InternalDefinition { Name = d.Name, DataType = d.DataType, GroupTypeId = groupTypeId, Guid = d.Guid };

    public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(entries.ToList());
}

public class DefinitionBindingMapIterator
{
    private readonly List<(Definition Key, Binding Value)> entries;
    private int index = -1;

    internal DefinitionBindingMapIterator(List<(Definition Key, Binding Value)> entries)
    {
        this.entries = entries;
    }

    public bool MoveNext() => ++index < entries.Count;

    public void Reset() => index = -1;

    public Definition Key => entries[index].Key;

    public object Current => entries[index].Value;
}
