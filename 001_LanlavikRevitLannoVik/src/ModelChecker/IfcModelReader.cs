/*
 * Opens an IFC file through an xBIM store and collects, for each object's GlobalId, a list of
 * named property sets plus a built "Base Attributes" set. The constructor only works out paths and
 * reads the schema version. Open or OpenWrite must run before Close or any Load method, because
 * they all use Store. LoadPropertySets indexes instance-level and type-level property set
 * definitions by entity label, merges them per object through ProcessPsets and TransformPset, and
 * adds ProcessBaseAttributes' identity, classification and material fields. Dispose releases the
 * entity cache and the store once a store has been opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanlavik.Revit.LannoVik.ModelChecker.Model;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc2x3.ExternalReferenceResource;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.MaterialResource;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc4.Interfaces;
using Xbim.IO;
using Xbim.IO.Esent;

namespace Lanlavik.Revit.LannoVik.ModelChecker
{
	/// <summary>
	/// Each Load method overwrites its own result property, so the properties reflect the most
	/// recent call.
	/// </summary>
	public class IfcModelReader : IDisposable
	{
		private EsentModelProvider Provider { get; set; }
		private IEntityCache EntityCache { get; set; }
		public XbimSchemaVersion Schema { get; private set; }
		public IfcStore Store { get; private set; }
		public string FileName { get; private set; }
		public string DatabasePath { get; private set; }

		/// <summary>
		/// Keyed by object GlobalId; each batch added for an object ends with its Base Attributes
		/// set.
		/// </summary>
		public Dictionary<string, List<GenericPropertySet>> PropertySets { get; private set; }
		public List<IfcClassification> Classifications { get; private set; }
		public List<IfcClassificationReference> ClassificationReferences { get; private set; }
		public IIfcProject Project { get; private set; }

		public IfcModelReader(string fileName)
		{
			FileName = fileName;
			PropertySets = new Dictionary<string, List<GenericPropertySet>>();
			// The database file sits beside the IFC file with only the extension changed, e.g.
			// "house.ifc" becomes "house.xbimdb".
			DatabasePath = Path.ChangeExtension(FileName, "xbimdb");
			Provider = new EsentModelProvider { DatabaseFileName = DatabasePath };
			// The schema comes from the file through the provider, so it is known even before Open
			// is called.
			Schema = Provider.GetXbimSchemaVersion(FileName);
		}

		public void Open()
		{
			Console.WriteLine($@"Model is opening {FileName}, please wait.");
			Store = IfcStore.Open(FileName);
			// The cache handle is kept so that Dispose can release it together with the store.
			EntityCache = Store.BeginEntityCaching();
		}

		public void OpenWrite()
		{
			Console.WriteLine($@"Model is opening {FileName}, please wait.");
			// Same as Open, except that the database is opened with read-write access.
			Store = IfcStore.Open(FileName, null, null, null, XbimDBAccess.ReadWrite);
			EntityCache = Store.BeginEntityCaching();
		}

		public void Close()
		{
			Store.Close();
		}

		public void LoadProjectInfo()
		{
			// Null when the model contains no project.
			Project = Store.Instances.OfType<IIfcProject>().FirstOrDefault();
		}

		public List<IfcClassification> LoadClassifications()
		{
			// Matches only the IFC2x3 entity class, not the IFC4 interface.
			Classifications = Store.Instances.OfType<IfcClassification>().ToList();
			return Classifications;
		}

		public List<IfcClassificationReference> LoadClassificationReferences()
		{
			ClassificationReferences = Store.Instances.OfType<IfcClassificationReference>().ToList();
			return ClassificationReferences;
		}

		public void LoadPropertySets()
		{
			// Cleared first so that repeated calls do not pile up entries from earlier runs.
			PropertySets.Clear();
			IEnumerable<IIfcRelDefinesByProperties> objectDefinitions = Store.Instances.OfType<IIfcRelDefinesByProperties>();
			IEnumerable<IIfcRelDefinesByType> typeDefinitions = Store.Instances.OfType<IIfcRelDefinesByType>();

			// Both maps are keyed by the entity label of the related object, not by GlobalId.
			Dictionary<int, List<IIfcPropertySetDefinition>> psetDefinitionsFromTypes = new Dictionary<int, List<IIfcPropertySetDefinition>>();
			Dictionary<int, List<IIfcPropertySetDefinition>> psetDefinitionsFromObjects = new Dictionary<int, List<IIfcPropertySetDefinition>>();

			foreach (IIfcRelDefinesByProperties objectDefinition in objectDefinitions)
			{
				// A relationship's definitions go to every related object; an object named in
				// several relationships collects all of them.
				IEnumerable<IIfcPropertySetDefinition> propertySetDefinitions = objectDefinition.RelatingPropertyDefinition.PropertySetDefinitions;
				foreach (IIfcObjectDefinition objectRef in objectDefinition.RelatedObjects)
				{
					if (psetDefinitionsFromObjects.TryGetValue(objectRef.EntityLabel, out List<IIfcPropertySetDefinition> psetDefinitionsValue))
					{
						psetDefinitionsValue.AddRange(propertySetDefinitions);
					}
					else
					{
						// The collection expression builds a new list, so later AddRange calls
						// grow this list rather than the relationship's own set.
						psetDefinitionsFromObjects.Add(objectRef.EntityLabel, [.. propertySetDefinitions]);
					}
				}
			}

			foreach (IIfcRelDefinesByType typeDefinition in typeDefinitions)
			{
				// Type relationships with no relating type add nothing.
				if (typeDefinition.RelatingType != null)
				{
					IItemSet<IIfcPropertySetDefinition> propertySetDefinitions = typeDefinition.RelatingType.HasPropertySets;
					foreach (IIfcObject objectRef in typeDefinition.RelatedObjects)
					{
						if (psetDefinitionsFromTypes.TryGetValue(objectRef.EntityLabel, out List<IIfcPropertySetDefinition> psetDefinitionsValue))
						{
							psetDefinitionsValue.AddRange(propertySetDefinitions);
						}
						else
						{
							psetDefinitionsFromTypes.Add(objectRef.EntityLabel, [.. propertySetDefinitions]);
						}
					}
				}
			}

			// Records the labels handled in the instance pass, so the type pass below only covers
			// objects whose sets come from their type alone.
			HashSet<int> processedObjects = new HashSet<int>();

			foreach (KeyValuePair<int, List<IIfcPropertySetDefinition>> psetDefinitionFromObject in psetDefinitionsFromObjects)
			{
				List<IIfcPropertySetDefinition> ifcPsetDefinitions = psetDefinitionFromObject.Value;
				int entityLabel = psetDefinitionFromObject.Key;
				processedObjects.Add(entityLabel);
				// IFC4 also relates property sets to the project (a context) and to type objects, which are no objects.
				if (Store.Instances[entityLabel] is not IIfcObject ifcObject)
				{
					continue;
				}

				GenericPropertySet baseAttributes = ProcessBaseAttributes(ifcObject, out string guid);
				// Objects with a blank GlobalId are left out of the result entirely.
				if (!string.IsNullOrWhiteSpace(guid))
				{
					// Instance sets are passed before type sets, so instance values win. Example:
					// instance Pset_WallCommon {FireRating=EI60} with type Pset_WallCommon
					// {FireRating=EI30, IsExternal=True} merges to {FireRating=EI60,
					// IsExternal=True}.
					List<GenericPropertySet> processedPsetList = psetDefinitionsFromTypes.TryGetValue(entityLabel, out List<IIfcPropertySetDefinition> ifcTypePsets)
						? ProcessPsets(ifcPsetDefinitions, ifcTypePsets)
						: ProcessPsets(ifcPsetDefinitions);
					processedPsetList.Add(baseAttributes);

					// Entity labels that share a GlobalId end up in one combined list.
					if (PropertySets.TryGetValue(guid, out List<GenericPropertySet> listValue))
					{
						listValue.AddRange(processedPsetList);
					}
					else
					{
						PropertySets.Add(guid, processedPsetList);
					}
				}
			}

			foreach (KeyValuePair<int, List<IIfcPropertySetDefinition>> psetDefinitionFromType in psetDefinitionsFromTypes)
			{
				// Reached only for objects that have type-derived sets and no instance-level sets.
				if (!processedObjects.Contains(psetDefinitionFromType.Key))
				{
					int entityLabel = psetDefinitionFromType.Key;
					IIfcObject ifcObject = (IIfcObject)Store.Instances[entityLabel];

					GenericPropertySet baseAttributes = ProcessBaseAttributes(ifcObject, out string guid);
					if (!string.IsNullOrWhiteSpace(guid))
					{
						List<GenericPropertySet> processedPsetList = ProcessPsets(psetDefinitionFromType.Value);
						processedPsetList.Add(baseAttributes);

						if (PropertySets.TryGetValue(guid, out List<GenericPropertySet> listValue))
						{
							listValue.AddRange(processedPsetList);
						}
						else
						{
							PropertySets.Add(guid, processedPsetList);
						}
					}
				}
			}

			Console.WriteLine($@"Property sets: {PropertySets.Count}");
		}

		private GenericPropertySet ProcessBaseAttributes(IIfcObject ifcObject, out string guid)
		{
			GenericPropertySet baseAttr = new GenericPropertySet("Base Attributes");
			guid = ifcObject.GlobalId;

			// Any exception inside ends the work early, and the set is returned with whatever
			// attributes were already written.
			try
			{
				// "..." stays when the object is not an IFC2x3 IfcElement or has no tag.
				string tag = "...";
				if (ifcObject is IfcElement ifcElement && ifcElement.Tag.NotNull())
				{
					tag = ifcElement.Tag.Value.Value.ToString();
				}

				baseAttr.SetAttribute("Entity Label", ifcObject.EntityLabel.ToString());
				baseAttr.SetAttribute("Global ID", ifcObject.GlobalId);
				baseAttr.SetAttribute("Tag", tag);
				baseAttr.SetAttribute("Name", ifcObject.Name.HasValue ? ifcObject.Name.Value : null);
				baseAttr.SetAttribute("Description", ifcObject.Description.HasValue ? ifcObject.Description.Value : null);
				baseAttr.SetAttribute("Object Type", ifcObject.ObjectType.HasValue ? ifcObject.ObjectType.Value : null);
				// Taken from the runtime class name, e.g. an IfcWall instance gives "IFCWALL".
				baseAttr.SetAttribute("Type", ifcObject.GetType().Name.ToUpper());

				// Keeps only classification associations that have a Name; the later name checks
				// read Name.Value on that basis.
				IEnumerable<IIfcRelAssociates> association = ifcObject.HasAssociations
					.Where(p => p.ExpressType.ExpressName.ToUpperInvariant() == "IFCRELASSOCIATESCLASSIFICATION" && (p as IIfcRoot).Name.HasValue);
				IIfcRelAssociates classification = null;
				bool foundElementClassification = false;

				if (association.Any())
				{
					// First choice is a relationship whose name starts with "EBKP", compared
					// case-insensitively through ToUpper.
					classification = association.FirstOrDefault(p => (p as IIfcRoot).Name.Value.ToString().ToUpper().StartsWith("EBKP"));

					// VIA EBKP NAME
					if (ReferenceEquals(classification, null))
					{
						// Fallback: a name that EbkpCodeHelper accepts, taken only if its
						// reference's classification source name starts with "EBKP". Any cast or
						// lookup exception in this block is caught and leaves the flag false.
						classification = association.FirstOrDefault(p =>
							EbkpCodeHelper.IsValidEbkpCodeLevel4((p as IIfcRoot).Name.Value.ToString(), "UTILITY")
							|| EbkpCodeHelper.IsValidEbkpCodeLevel4((p as IIfcRoot).Name.Value.ToString(), "UTILITY"));
						if (classification.NotNull())
						{
							try
							{
								IfcRelAssociatesClassification ifcRelAssociatesClassification = classification as IfcRelAssociatesClassification;
								var classificationReference = ifcRelAssociatesClassification.RelatingClassification as IfcClassificationReference;
								var classificationSystem = classificationReference.ReferencedSource;

								if (ifcRelAssociatesClassification.NotNull()
									&& classificationReference.NotNull()
									&& classificationSystem.NotNull()
									&& classificationSystem.Name.ConvertToString(true).StartsWith("EBKP"))
								{
									foundElementClassification = true;
								}
							}
							catch { }
						}
					}
					else
					{
						// The name-matched path only requires that the relating classification is
						// an IFC2x3 classification reference.
						foundElementClassification = (classification as IfcRelAssociatesClassification)?.RelatingClassification is IfcClassificationReference;
					}

					if (foundElementClassification)
					{
						IfcClassificationReference classRef = (classification as IfcRelAssociatesClassification).RelatingClassification as IfcClassificationReference;
						IfcClassification source = classRef.ReferencedSource;
						baseAttr.SetAttribute("EBKPRef-Location", classRef.Location.ConvertToString(true));
						baseAttr.SetAttribute("EBKPRef-RefName", classRef.Name.ConvertToString(true));
						// Example: a source name "EBKP-H" becomes "UTILITY-H".
						string ebkpName = source.Name.ConvertToString(true).Replace("EBKP", "UTILITY").Trim();
						baseAttr.SetAttribute("EBKP-Name", ebkpName);
						baseAttr.SetAttribute("EBKP-Source", source.Source.ConvertToString(true));
						baseAttr.SetAttribute("EBKP-Edition", source.Edition.ConvertToString(true));
						baseAttr.SetAttribute("EBKP-EditionDate", source.EditionDate.ConvertToString(true));
						baseAttr.SetAttribute("EBKP-Node", classRef.ItemReference.ConvertToString(true));
					}
				}

				// When nothing is found, all seven classification keys still get a fixed value, so
				// every Base Attributes set carries the same keys.
				if (!foundElementClassification)
				{
					baseAttr.SetAttribute("EBKPRef-Location", "UTILITY");
					baseAttr.SetAttribute("EBKPRef-RefName", "UTILITY");
					baseAttr.SetAttribute("EBKP-Name", "UTILITY");
					baseAttr.SetAttribute("EBKP-Source", "UTILITY");
					baseAttr.SetAttribute("EBKP-Edition", "UTILITY");
					baseAttr.SetAttribute("EBKP-EditionDate", "UTILITY");
					baseAttr.SetAttribute("EBKP-Node", "UTILITY");
				}

				// The material is matched by its full type-name string, so only these two IFC2x3
				// classes are handled and other material kinds add no Material attribute.
				if (ifcObject.Material.NotNull())
				{
					if (ifcObject.Material.GetType().ToString() == "Xbim.Ifc2x3.MaterialResource.IfcMaterial")
					{
						IfcMaterial mat = (IfcMaterial)ifcObject.Material;
						baseAttr.SetAttribute("Material", mat.Name.Value.ToString());
					}
					if (ifcObject.Material.GetType().ToString() == "Xbim.Ifc2x3.MaterialResource.IfcMaterialLayerSetUsage")
					{
						string composedName = "UTILITY";
						foreach (IfcMaterialLayer layer in ((IfcMaterialLayerSetUsage)ifcObject.Material).ForLayerSet.MaterialLayers)
						{
							// Each layer name is followed by " - ", e.g. layers Brick and Plaster
							// give "UTILITYBrick - Plaster - ".
							composedName += layer.Material?.Name.Value.ToString() + " - ";
						}
						baseAttr.SetAttribute("Material", composedName);
					}
				}
			}
			catch
			{
			}

			return baseAttr;
		}

		private List<GenericPropertySet> ProcessPsets(List<IIfcPropertySetDefinition> instanceSets, List<IIfcPropertySetDefinition> typeSets = null)
		{
			// Instance sets come first, so their values take priority in the merge below.
			IEnumerable<IIfcPropertySetDefinition> bothSets = typeSets != null
				? instanceSets.Concat(typeSets)
				: instanceSets;
			Dictionary<string, GenericPropertySet> psetsDictionary = new Dictionary<string, GenericPropertySet>();

			foreach (IIfcPropertySetDefinition ifcPset in bothSets)
			{
				GenericPropertySet g = TransformPset(ifcPset);
				// Unnamed sets are transformed but then dropped.
				if (ifcPset.Name.HasValue)
				{
					// The first set with a given name is kept; later sets with that name only add
					// keys it does not already have.
					if (!psetsDictionary.TryGetValue(ifcPset.Name.HasValue ? ifcPset.Name.Value : null, out GenericPropertySet psetValue))
					{
						psetsDictionary.Add(g.Name, g);
					}
					else
					{
						foreach (KeyValuePair<string, string> item in g.Attributes)
						{
							if (!psetValue.Attributes.ContainsKey(item.Key))
							{
								psetValue.Attributes.Add(item.Key, item.Value);
							}
						}
					}
				}
			}

			return psetsDictionary.Values.ToList();
		}

		private GenericPropertySet TransformPset(IIfcPropertySetDefinition ifcPset)
		{
			GenericPropertySet g = new GenericPropertySet(ifcPset.Name.HasValue ? ifcPset.Name.Value : null);
			// Only single-value properties are copied; other property kinds are ignored, and other
			// definition kinds give an empty set.
			if (ifcPset is IIfcPropertySet pset)
			{
				foreach (IIfcPropertySingleValue prop in pset.HasProperties.OfType<IIfcPropertySingleValue>())
				{
					g.SetAttribute(prop.Name, prop.NominalValue?.ToString());
				}
			}
			else if (ifcPset is IIfcElementQuantity psetQuantity)
			{
				// Every quantity is tested against each supported kind, and the matching kind's
				// value is written as a string.
				foreach (IIfcPhysicalQuantity quantity in psetQuantity.Quantities)
				{
					if (quantity is IIfcQuantityArea areaQuantity)
					{
						g.SetAttribute(quantity.Name, areaQuantity.AreaValue.ToString());
					}
					if (quantity is IIfcQuantityCount countQuantity)
					{
						g.SetAttribute(quantity.Name, countQuantity.CountValue.ToString());
					}
					if (quantity is IIfcQuantityLength lengthQuantity)
					{
						g.SetAttribute(quantity.Name, lengthQuantity.LengthValue.ToString());
					}
					if (quantity is IIfcQuantityVolume volumeQuantity)
					{
						g.SetAttribute(quantity.Name, volumeQuantity.VolumeValue.ToString());
					}
					if (quantity is IIfcQuantityWeight weightQuantity)
					{
						g.SetAttribute(quantity.Name, weightQuantity.WeightValue.ToString());
					}
					if (quantity is IIfcQuantityTime timeQuantity)
					{
						g.SetAttribute(quantity.Name, timeQuantity.TimeValue.ToString());
					}
				}
			}

			return g;
		}

		public void Dispose()
		{
			// Only an opened store has a cache, so both are released only in that case.
			if (Store != null)
			{
				EntityCache.Dispose();
				Store.Dispose();
			}

			return;
		}
	}
}
