/*
 * Provides the extensible storage schema that holds the model's classification revision as a
 * single string field. GetSchema returns the schema already registered under the fixed GUID and
 * builds and registers a new one only when none exists, since a schema with a given GUID can be
 * built only once per session.
 */
namespace Lanlavik.Revit.LannoVik.ExtensibleStorage;

using Autodesk.Revit.DB.ExtensibleStorage;
using System;

/// <summary>
/// Schema to store the revision settings found in the model
/// </summary>
public static class EbkpRevisionSchema
{
    /// <summary>
    /// Global unique schema identifier
    /// </summary>
    private static readonly Guid schemaGuid = new("46154622-c6f8-4fbf-be00-e0b88d71418a");
    /// <summary>
    /// Value
    /// </summary>
    public static string FieldName { get; } = "EbkpRevision";
    /// <summary>
    /// Get the schema for the extensible storage
    /// </summary>
    /// <returns>returns the schema</returns>
    public static Schema GetSchema()
    {
        Schema schema = Schema.Lookup(schemaGuid);
        if (schema.NotNull())
        {
            return schema;
        }
        var schemaBuilder = new SchemaBuilder(schemaGuid);
        schemaBuilder.SetSchemaName(Constants.EbkpRevisionSchemaName);
        schemaBuilder.AddSimpleField(FieldName, typeof(string));
        return schemaBuilder.Finish();
    }
}
