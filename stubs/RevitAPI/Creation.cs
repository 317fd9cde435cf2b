// Stand-in for the Revit API: the factory for category sets and parameter bindings.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation;

public class Application
{
    public CategorySet NewCategorySet() => new CategorySet();

    public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);

    public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
}
