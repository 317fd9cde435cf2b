using Autodesk.Revit.DB;

namespace Lanlavik.Revit.LannoVik.Db
{
    public static class ProjectParameterExtensions
    {
        public static List<ProjectParameter> GetProjectParameters(this Document document)
        {
            var parameters = new List<ProjectParameter>();
            DefinitionBindingMapIterator iterator = document.ParameterBindings.ForwardIterator();
            while (iterator.MoveNext())
            {
                parameters.Add(new ProjectParameter { Definition = iterator.Key, Binding = (Binding)iterator.Current });
            }

            return parameters;
        }

        // The model categories that take bound parameters: the six classification parameters are bound to all of them.
        public static CategorySet GetLanlavikCategorySet(this Document document)
        {
            CategorySet categories = document.Application.Create.NewCategorySet();
            foreach (Category category in document.Settings.Categories)
            {
                if (category.CategoryType == CategoryType.Model && category.AllowsBoundParameters)
                {
                    categories.Insert(category);
                }
            }

            return categories;
        }

        public static bool HasAllLanlavikCategories(this Binding binding, CategorySet categories)
        {
            return binding is ElementBinding elementBinding && categories.Cast<Category>().All(p => elementBinding.Categories.Contains(p));
        }

        // Creates (or re-binds) a text parameter from the add-in's shared-parameter file, bound to the Lanlavik categories.
        // Called inside an open transaction.
        public static Definition CreateProjectParameter(this Document document, string name, ForgeTypeId groupTypeId, bool isInstance, bool visible)
        {
            var revit = document.Application;
            string userSharedParameterFile = revit.SharedParametersFilename;
            try
            {
                revit.SharedParametersFilename = Application.SharedParameterFile;
                DefinitionFile file = revit.OpenSharedParameterFile();
                DefinitionGroup group = file.Groups.get_Item(Properties.Resources.PluginName) ?? file.Groups.Create(Properties.Resources.PluginName);
                Definition definition = group.Definitions.get_Item(name)
                    ?? group.Definitions.Create(new ExternalDefinitionCreationOptions(name, SpecTypeId.String.Text) { Visible = visible });

                CategorySet categories = document.GetLanlavikCategorySet();
                Binding binding = isInstance ? revit.Create.NewInstanceBinding(categories) : revit.Create.NewTypeBinding(categories);
                if (!document.ParameterBindings.Insert(definition, binding, groupTypeId))
                {
                    document.ParameterBindings.ReInsert(definition, binding, groupTypeId);
                }

                Application.LanlavikParameterDefinitions[name] = definition;
                return definition;
            }
            finally
            {
                revit.SharedParametersFilename = userSharedParameterFile;
            }
        }
    }
}
