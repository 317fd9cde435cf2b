/*
 * Stores IFC classification settings in a Revit document as extensible-storage entities on
 * DataStorage elements, and reads them back. GetSchema looks up the current schema by its id and
 * builds and registers it with eight fields when it is not yet known, while GetSchemaV1 only looks
 * up the older schema. DeleteObsoleteSchemas copies each entity of the older schema into a new
 * DataStorage under the current schema and deletes the old elements. UpdateClassification replaces
 * every stored classification with a single one, and GetSavedClassifications turns stored entities
 * into IFCClassification objects. All three find their storage elements through
 * GetClassificationInStorage.
 */
using Resources.Strings;

namespace Lanlavik.Revit.LannoVik.Export.Extension
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;

    public class IFCClassificationMgr
    {
        /// <summary>
        /// Two schema ids: the current one is built here if missing, while the V1 one is only ever
        /// looked up.
        /// </summary>
        private static Guid schemaIdV1 = new Guid(StringTable.Eee());
        private static Guid schemaId = new Guid(StringTable.Efi());
        /// <summary>
        /// These names are used both to define the current schema's fields and to read and write
        /// them, so a change here must appear in both places.
        /// </summary>
        private const string ClassificationName = "ClassificationName";

        private const string ClassificationSource = "ClassificationSource";

        private const string ClassificationEdition = "ClassificationEdition";

        private const string ClassificationEditionDate_Day = "ClassificationEditionDate_Day";

        private const string ClassificationEditionDate_Month = "ClassificationEditionDate_Month";

        private const string ClassificationEditionDate_Year = "ClassificationEditionDate_Year";

        private const string ClassificationLocation = "ClassificationLocation";

        private const string ClassificationFieldName = "ClassificationFieldName";

        /// <summary>
        /// Schema.Lookup returns null when the schema is not registered in the session; Finish then
        /// registers it, so later calls find it without rebuilding.
        /// </summary>
        static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(schemaId);

            if (schema == null)
            {
                SchemaBuilder sb = new SchemaBuilder(schemaId);
                sb.SetSchemaName(StringTable.Ejn());
                sb.AddSimpleField(ClassificationName, typeof(string));
                sb.AddSimpleField(ClassificationSource, typeof(string));
                sb.AddSimpleField(ClassificationEdition, typeof(string));
                sb.AddSimpleField(ClassificationEditionDate_Day, typeof(int));
                sb.AddSimpleField(ClassificationEditionDate_Month, typeof(int));
                sb.AddSimpleField(ClassificationEditionDate_Year, typeof(int));
                sb.AddSimpleField(ClassificationLocation, typeof(string));
                sb.AddSimpleField(ClassificationFieldName, typeof(string));
                schema = sb.Finish();
            }

            return schema;
        }

        /// <summary>
        /// Returns null when the older schema is not registered; nothing is created here.
        /// </summary>
        static Schema GetSchemaV1()
        {
            return Schema.Lookup(schemaIdV1);
        }

        /// <summary>
        /// Migration runs only when the V1 schema is registered and GetSavedClassifications finds
        /// at least one V1 storage element. The classification list it fills is not used further.
        /// </summary>
        public static void DeleteObsoleteSchemas(Document document)
        {
            var schemaObsolete = GetSchemaV1();
            if (schemaObsolete != null)
            {
                Schema currentSchema = GetSchema();
                IList<IFCClassification> classifications;
                if (GetSavedClassifications(document, schemaObsolete, out classifications))
                {
                    try
                    {
                        // Copying and deleting share one transaction, so the new storage and the
                        // removal of the old are committed together.
                        Transaction t = new Transaction(document, StringTable.Egy());
                        t.Start();

                        IList<DataStorage> dataStorages = GetClassificationInStorage(document, schemaObsolete);
                        IList<ElementId> idsToDelete = new List<ElementId>();

                        foreach (DataStorage ds in dataStorages)
                        {
                            Entity ent = ds.GetEntity(schemaObsolete);
                            // One new DataStorage is created for each old one: three V1 elements
                            // give three new elements, and all three old ids are queued for
                            // deletion.
                            DataStorage ds2 = DataStorage.Create(document);
                            Entity ent2 = new Entity(currentSchema);

                            string name = ent.Get<System.String>(StringTable.Ejo());
                            if (name != null)
                            {
                                ent2.Set<System.String>(ClassificationName, name);
                            }

                            string source = ent.Get<System.String>(StringTable.Ejp());
                            if (source != null)
                            {
                                ent2.Set<System.String>(ClassificationSource, source);
                            }

                            string edition = ent.Get<System.String>(StringTable.Ejq());
                            if (edition != null)
                            {
                                ent2.Set<System.String>(ClassificationEdition, edition);
                            }

                            // The date parts are integers, so they are copied without null checks,
                            // under keys taken from the string table for both reading and writing.
                            int day = ent.Get<System.Int32>(StringTable.Ejg());
                            int month = ent.Get<System.Int32>(StringTable.Ejj());
                            int year = ent.Get<System.Int32>(StringTable.Ejk());
                            ent2.Set<System.Int32>(StringTable.Ejg(), day);
                            ent2.Set<System.Int32>(StringTable.Ejj(), month);
                            ent2.Set<System.Int32>(StringTable.Ejk(), year);

                            // No field name is copied, so the new entity leaves
                            // ClassificationFieldName unset.
                            string location = ent.Get<System.String>(StringTable.Ekp());
                            if (location != null)
                            {
                                ent2.Set<System.String>(ClassificationLocation, location);
                            }

                            ds2.SetEntity(ent2);
                            idsToDelete.Add(ds.Id);
                        }

                        // Deleting only when ids were collected skips an empty Delete call before
                        // the commit.
                        if (idsToDelete.Count > 0)
                        {
                            document.Delete(idsToDelete);
                        }

                        t.Commit();
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// GetEntity returns an entity object even for an element without data in the schema, and
        /// IsValid is false then; the filter keeps only DataStorage elements that hold an entity of
        /// the given schema.
        /// </summary>
        static IList<DataStorage> GetClassificationInStorage(Document document, Schema schema)
        {
            var collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(DataStorage));

            return collector
                .Cast<DataStorage>()
                .Where(ds => ds.GetEntity(schema) != null && ds.GetEntity(schema).IsValid())
                .ToList();
        }

        /// <summary>
        /// First deletes every storage element holding the current schema, then creates one new
        /// element in a second transaction, leaving exactly one stored classification under that
        /// schema.
        /// </summary>
        public static void UpdateClassification(Document document, IFCClassification classification)
        {
            Schema schema = GetSchema();

            if (schema != null)
            {
                IList<DataStorage> classificationStorage = GetClassificationInStorage(document, schema);
                if (classificationStorage.Count > 0)
                {
                    Transaction openTransaction = new Transaction(document, StringTable.Egz());
                    openTransaction.Start();

                    List<ElementId> elementIdsToDelete = new List<ElementId>();
                    foreach (DataStorage currentStored in classificationStorage)
                    {
                        elementIdsToDelete.Add(currentStored.Id);
                    }

                    document.Delete(elementIdsToDelete);
                    openTransaction.Commit();
                }
            }

            if (schema != null)
            {
                Transaction t = new Transaction(document, StringTable.Ejh());
                t.Start();

                DataStorage ds = DataStorage.Create(document);

                Entity ent = new Entity(schema);
                // The string fields are written only when set; a null property leaves that field
                // at its default.
                if (classification.ClassificationName != null)
                {
                    ent.Set<System.String>(ClassificationName, classification.ClassificationName.ToString());
                }

                if (classification.ClassificationSource != null)
                {
                    ent.Set<System.String>(ClassificationSource, classification.ClassificationSource.ToString());
                }

                if (classification.ClassificationEdition != null)
                {
                    ent.Set<System.String>(ClassificationEdition, classification.ClassificationEdition.ToString());
                }

                // The date is always stored as three integers, so reading it back rebuilds the
                // same date.
                ent.Set<System.Int32>(ClassificationEditionDate_Day, classification.ClassificationEditionDate.Day);
                ent.Set<System.Int32>(ClassificationEditionDate_Month, classification.ClassificationEditionDate.Month);
                ent.Set<System.Int32>(ClassificationEditionDate_Year, classification.ClassificationEditionDate.Year);

                if (classification.ClassificationLocation != null)
                {
                    ent.Set<System.String>(ClassificationLocation, classification.ClassificationLocation.ToString());
                }

                if (classification.ClassificationFieldName != null)
                {
                    ent.Set<System.String>(ClassificationFieldName, classification.ClassificationFieldName.ToString());
                }

                ds.SetEntity(ent);
                t.Commit();
            }
        }

        /// <summary>
        /// A null schema means the current one. The return value is true only when at least one
        /// storage element was found, yet the list is never empty: with no storage it returns false
        /// together with one default IFCClassification.
        /// </summary>
        public static bool GetSavedClassifications(Document document,
                                                  Schema schema,
                                                  out IList<IFCClassification> classifications)
        {
            IList<IFCClassification> result = new List<IFCClassification>();
            var success = false;

            if (schema == null)
                schema = GetSchema();

            if (schema != null)
            {
                var schemaV1 = GetSchemaV1();

                IList<DataStorage> classificationStorage = GetClassificationInStorage(document, schema);

                // Exactly one item is added per iteration, so result[i] always matches storage
                // element i.
                for (int i = 0; i < classificationStorage.Count; i++)
                {
                    Entity ent = classificationStorage[i].GetEntity(schema);
                    result.Add(new IFCClassification());

                    result[i].ClassificationName = ent.Get<System.String>(schema.GetField(ClassificationName));
                    result[i].ClassificationSource = ent.Get<System.String>(schema.GetField(ClassificationSource));
                    result[i].ClassificationEdition = ent.Get<System.String>(schema.GetField(ClassificationEdition));

                    int day = ent.Get<System.Int32>(schema.GetField(ClassificationEditionDate_Day));
                    int month = ent.Get<System.Int32>(schema.GetField(ClassificationEditionDate_Month));
                    int year = ent.Get<System.Int32>(schema.GetField(ClassificationEditionDate_Year));
                    // An invalid stored date, such as day 0 or month 13, makes the DateTime
                    // constructor throw ArgumentOutOfRangeException, and the current local time is
                    // used instead.
                    try
                    {
                        result[i].ClassificationEditionDate = new DateTime(year, month, day);
                    }
                    catch
                    {
                        result[i].ClassificationEditionDate = DateTime.Now;
                    }

                    result[i].ClassificationLocation = ent.Get<System.String>(schema.GetField(ClassificationLocation));

                    // The field name is read only when the schema being read is not the V1 schema.
                    if (schemaV1 == null ||
                        schema.GUID != schemaV1.GUID)
                    {
                        result[i].ClassificationFieldName = ent.Get<System.String>(schema.GetField(ClassificationFieldName));
                    }

                    success = true;
                }
            }

            // Callers receive at least one classification even when nothing is stored.
            if (result.Count == 0)
            {
                result.Add(new IFCClassification());
            }

            classifications = result;
            return success;
        }
    }
}
