using Autodesk.Revit.DB;

namespace Lanlavik.Revit.LannoVik.Db
{
    // One entry of a document's parameter bindings.
    public class ProjectParameter
    {
        public string Name => Definition.Name;

        public Definition Definition { get; set; }

        public Binding Binding { get; set; }

        public bool IsInstanceBound => Binding is InstanceBinding;
    }
}
