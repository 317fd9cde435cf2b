// Stand-in for Xbim.Ifc (IfcStore), Xbim.IO and Xbim.IO.Esent: every model is the STEP file read into memory
// (no Esent database is made), edits apply at once, and SaveAs writes the file back with the edits.
using System;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.IO;
using Xbim.IO.Step21;

namespace Xbim.Ifc
{
    public class XbimEditorCredentials
    {
    }

    public class IfcStore : IModel
    {
        private StepFile _file;

        private IfcStore(StepFile file)
        {
            _file = file;
        }

        public static IModelProviderFactory ModelProviderFactory { get; } = new ModelProviderFactory();

        public IEntityCollection Instances => _file ?? throw new ObjectDisposedException(nameof(IfcStore));

        public static IfcStore Open(string path, XbimEditorCredentials editorDetails = null, double? ifcDatabaseSizeThreshHold = null,
            ReportProgressDelegate progDelegate = null, XbimDBAccess accessMode = XbimDBAccess.Read)
        {
            return new IfcStore(StepFile.Load(path));
        }

        public IEntityCache BeginEntityCaching() => new Scope();

        public ITransaction BeginTransaction(string name) => new Scope();

        public void SaveAs(string path)
        {
            ((StepFile)Instances).Save(path);
        }

        public void Close()
        {
            _file = null;
        }

        public void Dispose()
        {
            Close();
        }

        // All entities are held in memory and edits apply at once, so caching and transactions need no work.
        private sealed class Scope : IEntityCache, ITransaction
        {
            public void Commit()
            {
            }

            public void Dispose()
            {
            }
        }
    }

    public static class EsentModelProviderExtensions
    {
        // The stand-in has one provider (the file read into memory), so choosing Esent changes nothing.
        public static void UseEsentModelProvider(this IModelProviderFactory factory)
        {
        }
    }
}

namespace Xbim.IO
{
    public enum XbimDBAccess
    {
        Read,
        ReadWrite,
        Exclusive
    }

    public interface IModelProviderFactory
    {
    }

    internal sealed class ModelProviderFactory : IModelProviderFactory
    {
    }
}

namespace Xbim.IO.Esent
{
    using Xbim.Ifc;

    public class EsentModelProvider
    {
        public string DatabaseFileName { get; set; }

        public XbimSchemaVersion GetXbimSchemaVersion(string path) => StepFile.GetSchema(StepFile.ReadHeader(path));

        public IModel Open(string path, XbimSchemaVersion schema) => IfcStore.Open(path);
    }
}

// Namespaces the add-in imports without using anything from them (IfcModelValidator.cs); a namespace needs a type.
namespace Xbim.Ifc.ExchangeRequirements
{
    public static class ImportedNamespace
    {
    }
}

namespace Xbim.Ifc.TransactionExtensions
{
    public static class ImportedNamespace
    {
    }
}

namespace Xbim.IO.MemoryModel
{
    public static class ImportedNamespace
    {
    }
}
