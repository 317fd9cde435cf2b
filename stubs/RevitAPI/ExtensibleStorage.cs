// Stand-in for the Revit API: extensible-storage schemas in a session-wide registry, entities and DataStorage
// elements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage;

public class Schema
{
    private static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();
    internal readonly List<Field> Fields = new List<Field>();

    internal Schema()
    {
    }

    public Guid GUID { get; internal set; }

    public string SchemaName { get; internal set; }

    public static Schema Lookup(Guid guid)
    {
        lock (registry)
        {
            return registry.TryGetValue(guid, out Schema schema) ? schema : null;
        }
    }

    // A GUID can be registered once per session.
    internal Schema Register()
    {
        lock (registry)
        {
            registry.Add(GUID, this);
        }
        return this;
    }

    public Field GetField(string fieldName) => Fields.FirstOrDefault(f => f.FieldName == fieldName);
}

public class SchemaBuilder
{
    private readonly Schema schema;

    public SchemaBuilder(Guid guid)
    {
        schema = new Schema { GUID = guid };
    }

    public SchemaBuilder SetSchemaName(string schemaName)
    {
        schema.SchemaName = schemaName;
        return this;
    }

    public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
    {
        schema.Fields.Add(schema.GetField(fieldName) == null
            ? new Field { Schema = schema, FieldName = fieldName, ValueType = fieldType }
            : throw new ArgumentException("The field already exists: " + fieldName));
        return new FieldBuilder();
    }

    public Schema Finish() => schema.Register();
}

/// <summary>
/// This stub's FieldBuilder has no members, whereas Revit's can give a field documentation and a
/// unit spec.
/// </summary>
public class FieldBuilder
{
}

public class Field
{
    internal Field()
    {
    }

    public Schema Schema { get; internal set; }

    public string FieldName { get; internal set; }

    public Type ValueType { get; internal set; }
}

// An entity is a value: elements store and return copies. Without a schema it is invalid.
public class Entity
{
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public Entity()
    {
    }

    public Entity(Schema schema)
    {
        Schema = schema;
    }

    public Entity(Entity other)
    {
        Schema = other.Schema;
        values = new Dictionary<string, object>(other.values);
    }

    public Schema Schema { get; }

    public bool IsValid() => Schema != null;

    // Invalid entities, unknown fields and wrong value types throw.
    private Field Check<FieldType>(Field field)
    {
        if (!IsValid() || field == null || field.Schema != Schema || field.ValueType != typeof(FieldType))
        {
            throw new InvalidOperationException("Invalid entity, field or field type.");
        }
        return field;
    }

    /// <summary>
    /// Fields of any type are read here without a unit argument; Revit requires the overload taking
    /// a unit for double and XYZ fields.
    /// </summary>
    public FieldType Get<FieldType>(Field field)
    {
        Check<FieldType>(field);
        if (values.TryGetValue(field.FieldName, out object value))
        {
            return (FieldType)value;
        }
        return typeof(FieldType) == typeof(string) ? (FieldType)(object)string.Empty : default(FieldType);
    }

    public FieldType Get<FieldType>(string fieldName) => Get<FieldType>(IsValid() ? Schema.GetField(fieldName) : null);

    public void Set<FieldType>(Field field, FieldType value) => values[Check<FieldType>(field).FieldName] = value;

    public void Set<FieldType>(string fieldName, FieldType value) => Set(IsValid() ? Schema.GetField(fieldName) : null, value);
}

public class DataStorage : Element
{
    public static DataStorage Create(Document document) => document.AddElement(new DataStorage());
}
