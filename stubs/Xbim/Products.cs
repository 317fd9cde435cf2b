// Stand-in for the IFC2x3 product classes of Xbim.Ifc2x3: the spatial structure and the element types an IFC2x3
// export holds, so that a record gets its own class (GetType().Name) and elements expose Tag. Other object records
// referenced by a rel are read as the generic IfcObject.
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.ProductExtension;

namespace Xbim.Ifc2x3.ProductExtension
{
    public class IfcSite : IfcObject { }
    public class IfcBuilding : IfcObject { }
    public class IfcBuildingStorey : IfcObject { }
    public class IfcSpace : IfcObject { }
    public class IfcBuildingElementProxy : IfcElement { }
    public class IfcFurnishingElement : IfcElement { }
    public class IfcOpeningElement : IfcElement { }
    public class IfcElementAssembly : IfcElement { }
    public class IfcTransportElement : IfcElement { }
    public class IfcVirtualElement : IfcElement { }
    public class IfcDistributionElement : IfcElement { }
}

namespace Xbim.Ifc2x3.SharedBldgElements
{
    public class IfcBeam : IfcElement { }
    public class IfcColumn : IfcElement { }
    public class IfcCovering : IfcElement { }
    public class IfcCurtainWall : IfcElement { }
    public class IfcDoor : IfcElement { }
    public class IfcMember : IfcElement { }
    public class IfcPlate : IfcElement { }
    public class IfcRailing : IfcElement { }
    public class IfcRamp : IfcElement { }
    public class IfcRampFlight : IfcElement { }
    public class IfcRoof : IfcElement { }
    public class IfcSlab : IfcElement { }
    public class IfcStair : IfcElement { }
    public class IfcStairFlight : IfcElement { }
    public class IfcWall : IfcElement { }
    public class IfcWallStandardCase : IfcWall { }
    public class IfcWindow : IfcElement { }
}

namespace Xbim.Ifc2x3.SharedBldgServiceElements
{
    public class IfcDistributionFlowElement : IfcElement { }
    public class IfcDistributionControlElement : IfcElement { }
    public class IfcEnergyConversionDevice : IfcElement { }
    public class IfcFlowController : IfcElement { }
    public class IfcFlowFitting : IfcElement { }
    public class IfcFlowMovingDevice : IfcElement { }
    public class IfcFlowSegment : IfcElement { }
    public class IfcFlowStorageDevice : IfcElement { }
    public class IfcFlowTerminal : IfcElement { }
    public class IfcFlowTreatmentDevice : IfcElement { }
}

namespace Xbim.Ifc2x3.SharedComponentElements
{
    public class IfcBuildingElementPart : IfcElement { }
    public class IfcDiscreteAccessory : IfcElement { }
}

namespace Xbim.Ifc2x3.StructuralElementsDomain
{
    public class IfcFooting : IfcElement { }
    public class IfcPile : IfcElement { }
    public class IfcReinforcingBar : IfcElement { }
    public class IfcReinforcingMesh : IfcElement { }
}
