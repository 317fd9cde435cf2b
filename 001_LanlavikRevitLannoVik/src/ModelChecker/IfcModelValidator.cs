/*
 * Loads an IFC model's data and runs registered validation rules. LoadIfcModel drives an
 * IfcModelReader through open, project info, property sets and close, copies the reader's results
 * into this object, and builds the instance list from the property sets. RegisterRule collects
 * rules by unique name, and Validate runs them in registration order, storing each result under
 * the rule's name; Validate reads none of the loaded data itself, since Execute takes no
 * arguments. A separate private path reads a file through xbim's Esent store. It builds a list of
 * named property sets per GlobalId, merging instance sets, type sets and basic attributes.
 */
using Lanlavik.Revit.LannoVik.ModelChecker.Model;
using Lanlavik.Revit.LannoVik.ModelChecker.Rules;
using System.Data;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc.ExchangeRequirements;
using Xbim.Ifc.TransactionExtensions;
using Xbim.Ifc2x3.ExternalReferenceResource;
using Xbim.Ifc2x3.MaterialResource;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.IO;
using Xbim.IO.Esent;
using Xbim.IO.MemoryModel;
using static System.Collections.Specialized.BitVector32;

namespace Lanlavik.Revit.LannoVik.ModelChecker
{
    public class IfcModelValidator
    {
        #region Properties

        /// <summary>
        /// Model checker options
        /// </summary>
        public IfcModelCheckerOptions Options { get; private set; }

        /// <summary>
        /// Model reader
        /// </summary>
        public IfcModelReader ModelReader { get; private set; }

        /// <summary>
        /// Project
        /// </summary>
        public Xbim.Ifc4.Interfaces.IIfcProject? Project { get; private set; }

        /// <summary>
        /// Loaded Property Sets
        /// </summary>
        public Dictionary<string, List<GenericPropertySet>> PropertySets { get; private set; }

        /// <summary>
        /// Loaded classifications
        /// </summary>
        public List<IfcClassification> Classifications { get; private set; }

        /// <summary>
        /// Loaded classification references
        /// </summary>
        public List<IfcClassificationReference> ClassificationReferences { get; private set; }

        /// <summary>
        /// Loaded entity
        /// </summary>
        public List<GenericIfcInstance> IfcInstances { get; private set; }

        public List<string> ValidCodes { get; private set; }

        public Dictionary<string, List<string>> ValidClasses { get; private set; }

        public DataTable? DataTable { get; private set; }

        /// <summary>
        /// Null until Validate runs; each Validate call replaces it with a new dictionary keyed by
        /// rule name.
        /// </summary>
        public Dictionary<string, IfcValidationResult> Results { get; private set; }

        /// <summary>
        /// Holds no repeated rule names as long as it is filled only through RegisterRule.
        /// </summary>
        public List<IIfcRule> Rules { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the reader, PropertySets and Rules are created here; Project, the classification
        /// lists and IfcInstances stay unset until LoadIfcModel copies them from the reader.
        /// </summary>
        public IfcModelValidator(IfcModelCheckerOptions options)
        {
            this.Options = options;
            this.ModelReader = new IfcModelReader(options.InputFile);
            this.PropertySets = new Dictionary<string, List<GenericPropertySet>>();
            this.Rules = new List<IIfcRule>();
        }

        #endregion

        #region Supporting Methods

        #region Property Set Loading

        /// <summary>
        /// Reads the property sets from the file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private Dictionary<string, List<GenericPropertySet>> ReadPropertySets(string fileName)
        {
            Dictionary<string, List<GenericPropertySet>> objects = new Dictionary<string, List<GenericPropertySet>>();

            Console.WriteLine($"Loading model properties from {fileName}");

            // The database path is the input path with its extension swapped, e.g. model.ifc gives
            // model.bimdb, and IfcStore.Open below opens that same path.
            string dbFileName = Path.ChangeExtension(fileName, ".bimdb");

            EsentModelProvider esentModelProvider = new EsentModelProvider();
            esentModelProvider.DatabaseFileName = dbFileName;

            // The schema version is read from the file first because the provider's Open needs it;
            // the opened model is disposed at once and nothing from it is used later.
            Xbim.Common.Step21.XbimSchemaVersion schema = esentModelProvider.GetXbimSchemaVersion(fileName);
            using (IModel memoryModel = esentModelProvider.Open(fileName, schema))
            {
                //nothing to do here, one could do validation and get data from model
            };
            // Registers the Esent provider with IfcStore's provider factory so that the
            // IfcStore.Open call below goes through it.
            Xbim.Ifc.EsentModelProviderExtensions.UseEsentModelProvider(Xbim.Ifc.IfcStore.ModelProviderFactory);

            // Step 2: Open the model with IfcStore using the created mapping file
            using (var model = Xbim.Ifc.IfcStore.Open(dbFileName))
            {
                // Begin caching session at the beginning of model operations
                using var cache = model.BeginEntityCaching();

                /* process property sets attached directly to objects */
                IEnumerable<IIfcRelDefinesByProperties> relPropsDirect = model.Instances.OfType<IIfcRelDefinesByProperties>();
                IEnumerable<IIfcRelDefinesByType> relPropsIndirect = model.Instances.OfType<IIfcRelDefinesByType>();

                // Both maps are keyed by EntityLabel, the entity's number inside this model:
                // objPsets holds sets attached to the object itself, psetDefinitionsFromTypes the
                // sets of the object's type.
                Dictionary<int, List<IIfcPropertySetDefinition>> psetDefinitionsFromTypes = new Dictionary<int, List<IIfcPropertySetDefinition>>();
                Dictionary<int, List<IIfcPropertySetDefinition>> objPsets = new Dictionary<int, List<IIfcPropertySetDefinition>>();

                foreach (IIfcRelDefinesByProperties? relProp in relPropsDirect)
                {
                    // PropertySetDefinitions yields a list, so a relationship carrying one set and
                    // one carrying several are handled the same way.
                    IEnumerable<IIfcPropertySetDefinition> props = relProp.RelatingPropertyDefinition.PropertySetDefinitions;
                    foreach (IIfcObjectDefinition ifcObject in relProp.RelatedObjects)
                    {
                        // An object named by several relationships gets all their sets appended to
                        // one list.
                        if (objPsets.TryGetValue(ifcObject.EntityLabel, out var value))
                        {
                            value.AddRange(props);
                        }
                        else
                        {
                            objPsets.Add(ifcObject.EntityLabel, props.ToList());
                        }
                    }
                }

                foreach (IIfcRelDefinesByType relPropsInd in relPropsIndirect)
                {
                    // Type relationships without a type are skipped; each related object receives
                    // the type's whole HasPropertySets list.
                    if (relPropsInd.RelatingType != null)
                    {
                        IItemSet<IIfcPropertySetDefinition> typePsets = relPropsInd.RelatingType.HasPropertySets;
                        foreach (IIfcObject ifcObject in relPropsInd.RelatedObjects)
                        {
                            if (psetDefinitionsFromTypes.TryGetValue(ifcObject.EntityLabel, out var value))
                            {
                                value.AddRange(typePsets);
                            }
                            else
                            {
                                psetDefinitionsFromTypes.Add(ifcObject.EntityLabel, typePsets.ToList());
                            }
                        }
                    }
                }

                // Labels handled in the first pass, so the type-only pass below does not emit the
                // same object twice.
                HashSet<int> added = new HashSet<int>();

                foreach (KeyValuePair<int, List<IIfcPropertySetDefinition>> prop in objPsets)
                {
                    List<IIfcPropertySetDefinition> sets = prop.Value;

                    int entityLabel = prop.Key;
                    // The label is recorded before the object check, so entities skipped here are
                    // also kept out of the second pass.
                    added.Add(entityLabel);
                    // IFC4 also relates property sets to the project (a context) and to type objects, which are no objects.
                    if (model.Instances[entityLabel] is not IIfcObject ifcObject) { continue; }

                    //process basic attributes
                    GenericPropertySet baseAtts = ProcessBaseAttributes(ifcObject, out string guid);
                    // Objects with an empty or whitespace GlobalId produce no output.
                    if (string.IsNullOrWhiteSpace(guid)) { continue; }
                    List<GenericPropertySet> psets;
                    // Instance sets are passed first, so in a set name shared with the type the
                    // instance values win (see ProcessPropertySets).
                    if (psetDefinitionsFromTypes.TryGetValue(entityLabel, out var value))
                    {
                        psets = ProcessPropertySets(sets, value);
                    }
                    else
                    {
                        psets = ProcessPropertySets(sets);
                    }

                    // The _BaseAtts set sits in the same list as the real property sets.
                    psets.Add(baseAtts);

                    // Entries are grouped by GlobalId; two entities with the same id end up in one
                    // combined list.
                    if (objects.TryGetValue(guid, out var values))
                    {
                        values.AddRange(psets);
                    }
                    else
                    {
                        objects.Add(guid, psets);
                    }
                }

                /* do the same for elements with property sets coming only from type*/
                foreach (KeyValuePair<int, List<IIfcPropertySetDefinition>> prop in psetDefinitionsFromTypes)
                {
                    // Only objects with no directly attached sets are handled here, so their type
                    // sets are the only source.
                    if (added.Contains(prop.Key)) { continue; }

                    int entityLabel = prop.Key;
                    // The cast holds because these keys came from RelatedObjects enumerated as
                    // IIfcObject.
                    IIfcObject ifcObject = (IIfcObject)model.Instances[entityLabel];
                    //process basic attributes
                    GenericPropertySet baseAtts = ProcessBaseAttributes(ifcObject, out string guid);
                    if (string.IsNullOrWhiteSpace(guid)) { continue; }
                    List<GenericPropertySet> psets = ProcessPropertySets(prop.Value);
                    psets.Add(baseAtts);

                    if (objects.TryGetValue(guid, out var values))
                    {
                        values.AddRange(psets);
                    }
                    else
                    {
                        objects.Add(guid, psets);
                    }
                }
                Console.WriteLine("Read " + objects.Count + " objects");
                return objects;
            }
        }

        /// <summary>
        /// Prepares all basic attributes (class, type, code, material, guid,...) for processing
        /// </summary>
        /// <param name="ifcObject"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        private GenericPropertySet ProcessBaseAttributes(IIfcObject ifcObject, out string guid)
        {
            // _BaseAtts is the set name under which these derived attributes are stored.
            GenericPropertySet gPset = new GenericPropertySet("_BaseAtts");

            // Assigned before the try, so the caller still gets the id when reading the other
            // attributes throws.
            guid = ifcObject.GlobalId;
            // Any exception inside is swallowed: the returned set then holds only the attributes
            // stored before the failure.
            try
            {
                //get ifc code
                var code = "";
                // Only the IFC2x3 IfcElement class is tested, so objects of any other class keep
                // an empty code.
                if (ifcObject is IfcElement ifcElement)
                {
                    if (ifcElement.Tag != null)
                    {
                        Xbim.Ifc2x3.MeasureResource.IfcIdentifier tag = (Xbim.Ifc2x3.MeasureResource.IfcIdentifier)ifcElement.Tag;
                        code = tag.Value.ToString();
                    }
                }

                gPset.SetAttribute("guid", guid);
                gPset.SetAttribute("globalid", ifcObject.GlobalId);
                gPset.SetAttribute("type:code", code);
                gPset.SetAttribute("basic:name", ifcObject.Name);
                gPset.SetAttribute("basic:description", ifcObject.Description);
                gPset.SetAttribute("type:name", ifcObject.ObjectType);
                // The runtime class name in upper case, e.g. an object of class IfcWall gives
                // IFCWALL.
                gPset.SetAttribute("type:class", ifcObject.GetType().Name.ToUpper());
                if (ifcObject.Material != null)
                {
                    // Materials are matched by full IFC2x3 class name; any other material kind
                    // sets no material:name.
                    if (ifcObject.Material.GetType().ToString() == "Xbim.Ifc2x3.MaterialResource.IfcMaterial")
                    {
                        IfcMaterial m = (IfcMaterial)ifcObject.Material;
                        gPset.SetAttribute("material:name", m.Name.Value.ToString());
                    }
                    if (ifcObject.Material.GetType().ToString() == "Xbim.Ifc2x3.MaterialResource.IfcMaterialLayerSetUsage")
                    {
                        string? matString = "";
                        String matdelimiter = " ";
                        // Each layer name is followed by a space, e.g. layers Brick and Air give
                        // "Brick Air "; a layer without a material adds only the space.
                        foreach (IfcMaterialLayer layer in ((IfcMaterialLayerSetUsage)ifcObject.Material).ForLayerSet.MaterialLayers)
                        {
                            matString += layer.Material?.Name.Value.ToString() + matdelimiter;
                        }
                        gPset.SetAttribute("material:name", matString);
                    }

                }
            }
            catch { }
            return gPset;
        }

        /// <summary>
        /// Processes Property Sets from instance and type defintion based on naming convention for Property Set names and Properties
        /// </summary>
        /// <param name="instanceSets"></param>
        /// <param name="typeSets"></param>
        /// <returns></returns>
        private List<GenericPropertySet> ProcessPropertySets(List<IIfcPropertySetDefinition> instanceSets, List<IIfcPropertySetDefinition>? typeSets = null)
        {
            IEnumerable<IIfcPropertySetDefinition> sets;
            // Instance sets go before type sets, which gives them priority in the merge below.
            if (typeSets != null)
            {
                sets = instanceSets.Concat(typeSets);
            }
            else
            {
                sets = instanceSets;
            }
            //convert all
            Dictionary<string, GenericPropertySet> outDict = new Dictionary<string, GenericPropertySet>();

            GenericPropertySet tPset;

            // Sets with the same name are merged: the first one seen is kept whole and later ones
            // only add property names it lacks, e.g. instance Pset_X {A=1} then type Pset_X {A=2,
            // B=3} gives {A=1, B=3}.
            foreach (IIfcPropertySetDefinition set in sets)
            {
                GenericPropertySet objPset = TransformPropertySet(set);
                // Definitions without a name are converted but then dropped.
                if (set.Name != null)
                {
                    if (!outDict.TryGetValue(set.Name, out tPset))
                    {
                        outDict.Add(objPset.Name, objPset);
                    }
                    else
                    {
                        foreach (KeyValuePair<string, string?> att in objPset.Attributes)
                        {
                            if (!tPset.Attributes.ContainsKey(att.Key))
                            {
                                tPset.Attributes.Add(att.Key, att.Value);
                            }
                        }
                    }
                }
            }
            return outDict.Values.ToList();
        }

        /// <summary>
        /// Converts a Property set or defined by type into a custom type
        /// </summary>
        /// <param name="ifcPset"></param>
        /// <returns></returns>
        private GenericPropertySet TransformPropertySet(IIfcPropertySetDefinition ifcPset)
        {
            // The output set takes the IFC set name; which properties fill it depends on the kind
            // of definition.
            GenericPropertySet outPSet = new GenericPropertySet(ifcPset.Name);

            if (ifcPset is IIfcPropertySet pSet)
            {
                // Only single-value properties are read, and one without a nominal value is stored
                // as null; other property kinds are ignored.
                foreach (var specificSingleValue in pSet.HasProperties.OfType<IIfcPropertySingleValue>())
                    outPSet.SetAttribute(specificSingleValue.Name, specificSingleValue.NominalValue?.ToString());
            }
            else if (ifcPset is IIfcElementQuantity element)
            {
                // Quantity values are stored as text; quantity kinds other than area, count,
                // length, volume, weight and time are skipped.
                foreach (IIfcPhysicalQuantity quantity in element.Quantities)
                {
                    if (quantity is IIfcQuantityArea areaQ)
                    {
                        outPSet.SetAttribute(quantity.Name, areaQ.AreaValue.ToString());
                    }
                    if (quantity is IIfcQuantityCount countQ)
                    {
                        outPSet.SetAttribute(quantity.Name, countQ.CountValue.ToString());
                    }
                    if (quantity is IIfcQuantityLength lengthQ)
                    {
                        outPSet.SetAttribute(quantity.Name, lengthQ.LengthValue.ToString());
                    }
                    if (quantity is IIfcQuantityVolume volumeQ)
                    {
                        outPSet.SetAttribute(quantity.Name, volumeQ.VolumeValue.ToString());
                    }
                    if (quantity is IIfcQuantityWeight weightQ)
                    {
                        outPSet.SetAttribute(quantity.Name, weightQ.WeightValue.ToString());
                    }
                    if (quantity is IIfcQuantityTime timeQ)
                    {
                        outPSet.SetAttribute(quantity.Name, timeQ.TimeValue.ToString());
                    }
                }
            }
            // A definition that is neither a property set nor an element quantity comes back as an
            // empty set carrying only its name.
            return outPSet;
        }
        #endregion

        #endregion

        #region Main Methods

        /// <summary>
        /// Loads all relevant information from the IFC model for validation
        /// </summary>
        public void LoadIfcModel()
        {
            // Open must come before the Load calls, and the results are copied out before Close.
            ModelReader.Open();

            Console.WriteLine("Loading project information");
            ModelReader.LoadProjectInfo();

            Console.WriteLine("Loading property sets");
            ModelReader.LoadPropertySets();

            this.Project = ModelReader.Project;
            this.PropertySets = ModelReader.PropertySets;
            this.Classifications = ModelReader.Classifications;
            this.ClassificationReferences = ModelReader.ClassificationReferences;
            // Derived from the property sets assigned just above, so it must stay after that
            // assignment.
            this.IfcInstances = this.PropertySets.GetIfcInstances();


            ModelReader.Close();
        }

        public void RegisterRule(IIfcRule rule)
        {
            // Names are compared exactly and case-sensitively; a rule whose name is already
            // present is ignored and the first one stays.
            if (!this.Rules.Any(p => p.RuleName == rule.RuleName))
            {
                this.Rules.Add(rule);
            }
        }

        public void Validate()
        {
            // A new dictionary on each call, so results from an earlier run are dropped.
            this.Results = new Dictionary<string, IfcValidationResult>();

            foreach (IIfcRule rule in this.Rules)
            {
                // Dictionary.Add throws on a repeated rule name, which RegisterRule prevents for
                // rules added through it.
                this.Results.Add(rule.RuleName, rule.Execute());
                Console.WriteLine($"Executing rule '{rule.RuleName}' Problematic instances: {this.Results[rule.RuleName].ProblematicInstances.Count}");
            }
        }

        #endregion
    }
}
