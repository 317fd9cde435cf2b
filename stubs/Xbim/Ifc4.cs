// Stand-in for Xbim.Ifc4: the IIfc* read interfaces the add-in calls (implemented by the IFC2x3 classes over the
// file's data) and the IFC4 label, text, identifier and GUID value types those interfaces return.
using System.Collections.Generic;
using Xbim.Common;

namespace Xbim.Ifc4.MeasureResource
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

    public readonly struct IfcText
    {
        public IfcText(string value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => (string)Value ?? "";

        public static implicit operator string(IfcText v) => (string)v.Value;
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

namespace Xbim.Ifc4.UtilityResource
{
    public readonly struct IfcGloballyUniqueId
    {
        public IfcGloballyUniqueId(string value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => (string)Value ?? "";

        public static implicit operator string(IfcGloballyUniqueId v) => (string)v.Value;
    }
}

namespace Xbim.Ifc4.Interfaces
{
    using Xbim.Ifc4.MeasureResource;
    using Xbim.Ifc4.UtilityResource;

    public interface IIfcValue
    {
    }

    public interface IIfcRoot : IPersistEntity
    {
        IfcGloballyUniqueId GlobalId { get; }
        IfcLabel? Name { get; }
        IfcText? Description { get; }
    }

    public interface IIfcObjectDefinition : IIfcRoot
    {
        IEnumerable<IIfcRelAssociates> HasAssociations { get; }
        IIfcMaterialSelect Material { get; }
    }

    public interface IIfcObject : IIfcObjectDefinition
    {
        IfcLabel? ObjectType { get; }
    }

    public interface IIfcProject : IIfcObject
    {
    }

    public interface IIfcTypeObject : IIfcObjectDefinition
    {
        IItemSet<IIfcPropertySetDefinition> HasPropertySets { get; }
    }

    public interface IIfcPropertySetDefinitionSelect
    {
        IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions { get; }
    }

    public interface IIfcPropertySetDefinition : IIfcRoot, IIfcPropertySetDefinitionSelect
    {
    }

    public interface IIfcPropertySet : IIfcPropertySetDefinition
    {
        IItemSet<IIfcProperty> HasProperties { get; }
    }

    public interface IIfcElementQuantity : IIfcPropertySetDefinition
    {
        IItemSet<IIfcPhysicalQuantity> Quantities { get; }
    }

    public interface IIfcProperty : IPersistEntity
    {
        IfcIdentifier Name { get; }
    }

    public interface IIfcPropertySingleValue : IIfcProperty
    {
        IIfcValue NominalValue { get; }
    }

    public interface IIfcPhysicalQuantity : IPersistEntity
    {
        IfcLabel Name { get; }
    }

    public interface IIfcQuantityArea : IIfcPhysicalQuantity
    {
        double AreaValue { get; }
    }

    public interface IIfcQuantityCount : IIfcPhysicalQuantity
    {
        double CountValue { get; }
    }

    public interface IIfcQuantityLength : IIfcPhysicalQuantity
    {
        double LengthValue { get; }
    }

    public interface IIfcQuantityVolume : IIfcPhysicalQuantity
    {
        double VolumeValue { get; }
    }

    public interface IIfcQuantityWeight : IIfcPhysicalQuantity
    {
        double WeightValue { get; }
    }

    public interface IIfcQuantityTime : IIfcPhysicalQuantity
    {
        double TimeValue { get; }
    }

    public interface IIfcRelDefinesByProperties : IIfcRoot
    {
        IEnumerable<IIfcObjectDefinition> RelatedObjects { get; }
        IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; }
    }

    public interface IIfcRelDefinesByType : IIfcRoot
    {
        IEnumerable<IIfcObject> RelatedObjects { get; }
        IIfcTypeObject RelatingType { get; }
    }

    public interface IIfcRelAssociates : IIfcRoot
    {
    }

    public interface IIfcMaterialSelect : IPersistEntity
    {
    }

    public interface IIfcExternalReference : IPersistEntity
    {
    }
}
