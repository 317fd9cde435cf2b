// Stand-in for Xbim.Ifc2x3: the IFC2x3 entity classes the add-in reads or edits, each reading its attributes by
// their 0-based STEP position. IfcObject, IfcTypeObject and IfcPropertySetDefinition are concrete here: they stand
// for referenced records whose exact type has no class of its own (see StepFile.UpgradeByRole).
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.MeasureResource
{
    public readonly struct IfcLabel
    {
        public IfcLabel(string value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => (string)Value ?? "";

        public static implicit operator string(IfcLabel v) => (string)v.Value;
    }

    public readonly struct IfcIdentifier
    {
        public IfcIdentifier(string value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => (string)Value ?? "";

        public static implicit operator string(IfcIdentifier v) => (string)v.Value;
    }
}

namespace Xbim.Ifc2x3.Kernel
{
    using Xbim.Ifc2x3.ProductExtension;
    using Xbim.Ifc4.MeasureResource;
    using Xbim.Ifc4.UtilityResource;

    public abstract class IfcRoot : PersistEntity, IIfcRoot
    {
        public IfcGloballyUniqueId GlobalId => new IfcGloballyUniqueId(Text(0));
        public IfcLabel? Name => Text(2, s => new IfcLabel(s));
        public IfcText? Description => Text(3, s => new IfcText(s));
    }

    public abstract class IfcObjectDefinition : IfcRoot, IIfcObjectDefinition
    {
        public IEnumerable<IIfcRelAssociates> HasAssociations => Step.AssociationsOf(EntityLabel);

        public IIfcMaterialSelect Material =>
            HasAssociations.OfType<IfcRelAssociatesMaterial>().Select(r => r.RelatingMaterial).FirstOrDefault();
    }

    public class IfcObject : IfcObjectDefinition, IIfcObject
    {
        public IfcLabel? ObjectType => Text(4, s => new IfcLabel(s));
    }

    public class IfcProject : IfcObject, IIfcProject
    {
    }

    public class IfcTypeObject : IfcObjectDefinition, IIfcTypeObject
    {
        public IItemSet<IIfcPropertySetDefinition> HasPropertySets => new ItemSet<IIfcPropertySetDefinition>(Refs<IIfcPropertySetDefinition>(5));
    }

    public class IfcPropertySetDefinition : IfcRoot, IIfcPropertySetDefinition
    {
        public IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions => new[] { this };
    }

    public class IfcPropertySet : IfcPropertySetDefinition, IIfcPropertySet
    {
        public IItemSet<IIfcProperty> HasProperties => new ItemSet<IIfcProperty>(Refs<IIfcProperty>(4));
    }

    public class IfcRelDefinesByProperties : IfcRoot, IIfcRelDefinesByProperties
    {
        public IEnumerable<IIfcObjectDefinition> RelatedObjects => Refs<IIfcObjectDefinition>(4);
        public IIfcPropertySetDefinitionSelect RelatingPropertyDefinition => Ref<IIfcPropertySetDefinitionSelect>(5);
    }

    public class IfcRelDefinesByType : IfcRoot, IIfcRelDefinesByType
    {
        public IEnumerable<IIfcObject> RelatedObjects => Refs<IIfcObject>(4);
        public IIfcTypeObject RelatingType => Ref<IIfcTypeObject>(5);
    }

    public class IfcRelAssociates : IfcRoot, IIfcRelAssociates
    {
    }

    public class IfcRelAssociatesClassification : IfcRelAssociates
    {
        public IPersistEntity RelatingClassification => Ref<IPersistEntity>(5);
    }
}

namespace Xbim.Ifc2x3.ProductExtension
{
    using Xbim.Ifc2x3.Kernel;
    using Xbim.Ifc2x3.MeasureResource;

    public abstract class IfcElement : IfcObject
    {
        public IfcIdentifier? Tag => Text(7, s => new IfcIdentifier(s));
    }

    public class IfcElementQuantity : IfcPropertySetDefinition, IIfcElementQuantity
    {
        public IItemSet<IIfcPhysicalQuantity> Quantities => new ItemSet<IIfcPhysicalQuantity>(Refs<IIfcPhysicalQuantity>(5));
    }

    public class IfcRelAssociatesMaterial : IfcRelAssociates
    {
        public IIfcMaterialSelect RelatingMaterial => Ref<IIfcMaterialSelect>(5);
    }
}

namespace Xbim.Ifc2x3.PropertyResource
{
    using Xbim.Ifc4.MeasureResource;

    public abstract class IfcProperty : PersistEntity, IIfcProperty
    {
        public IfcIdentifier Name => new IfcIdentifier(Text(0));
    }

    public class IfcPropertySingleValue : IfcProperty, IIfcPropertySingleValue
    {
        public IIfcValue NominalValue => Arg(2) as IIfcValue;
    }
}

namespace Xbim.Ifc2x3.QuantityResource
{
    using Xbim.Ifc4.MeasureResource;

    public abstract class IfcPhysicalQuantity : PersistEntity, IIfcPhysicalQuantity
    {
        public IfcLabel Name => new IfcLabel(Text(0));
    }

    public class IfcQuantityArea : IfcPhysicalQuantity, IIfcQuantityArea
    {
        public double AreaValue => Number(3);
    }

    public class IfcQuantityCount : IfcPhysicalQuantity, IIfcQuantityCount
    {
        public double CountValue => Number(3);
    }

    public class IfcQuantityLength : IfcPhysicalQuantity, IIfcQuantityLength
    {
        public double LengthValue => Number(3);
    }

    public class IfcQuantityVolume : IfcPhysicalQuantity, IIfcQuantityVolume
    {
        public double VolumeValue => Number(3);
    }

    public class IfcQuantityWeight : IfcPhysicalQuantity, IIfcQuantityWeight
    {
        public double WeightValue => Number(3);
    }

    public class IfcQuantityTime : IfcPhysicalQuantity, IIfcQuantityTime
    {
        public double TimeValue => Number(3);
    }
}

namespace Xbim.Ifc2x3.ExternalReferenceResource
{
    using Xbim.Ifc2x3.DateTimeResource;
    using Xbim.Ifc2x3.MeasureResource;

    public class IfcClassification : PersistEntity
    {
        public IfcLabel Source => new IfcLabel(Text(0));
        public IfcLabel Edition => new IfcLabel(Text(1));

        public IfcCalendarDate EditionDate
        {
            get => Ref<IfcCalendarDate>(2);
            set => SetArg(2, value == null ? null : (object)value.EntityLabel);
        }

        public IfcLabel Name => new IfcLabel(Text(3));
    }

    public class IfcClassificationReference : PersistEntity, IIfcExternalReference
    {
        public IfcLabel? Location => Text(0, s => new IfcLabel(s));
        public IfcIdentifier? ItemReference => Text(1, s => new IfcIdentifier(s));

        public IfcLabel? Name
        {
            get => Text(2, s => new IfcLabel(s));
            set => SetArg(2, value.HasValue ? (string)value.Value : null);
        }

        public IfcClassification ReferencedSource => Ref<IfcClassification>(3);
    }
}

namespace Xbim.Ifc2x3.DateTimeResource
{
    public class IfcCalendarDate : PersistEntity
    {
        public long DayComponent
        {
            get => (long)Number(0);
            set => SetArg(0, value);
        }

        public long MonthComponent
        {
            get => (long)Number(1);
            set => SetArg(1, value);
        }

        public long YearComponent
        {
            get => (long)Number(2);
            set => SetArg(2, value);
        }
    }
}

namespace Xbim.Ifc2x3.MaterialResource
{
    using Xbim.Ifc2x3.MeasureResource;

    public class IfcMaterial : PersistEntity, IIfcMaterialSelect
    {
        public IfcLabel Name => new IfcLabel(Text(0));
    }

    public class IfcMaterialLayer : PersistEntity, IIfcMaterialSelect
    {
        public IfcMaterial Material => Ref<IfcMaterial>(0);
    }

    public class IfcMaterialLayerSet : PersistEntity, IIfcMaterialSelect
    {
        public IItemSet<IfcMaterialLayer> MaterialLayers => new ItemSet<IfcMaterialLayer>(Refs<IfcMaterialLayer>(0));
    }

    public class IfcMaterialLayerSetUsage : PersistEntity, IIfcMaterialSelect
    {
        public IfcMaterialLayerSet ForLayerSet => Ref<IfcMaterialLayerSet>(0);
    }
}
