// Stand-in for Xbim.Common: the model, entity, collection and transaction contracts, the schema enum and the
// service configuration entry point. PersistEntity is the base of every entity read from a STEP file.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xbim.Common.Metadata;
using Xbim.IO.Step21;

namespace Xbim.Common
{
    public delegate void ReportProgressDelegate(int percentProgress, object userState);

    public interface IModel : IDisposable
    {
        IEntityCollection Instances { get; }
    }

    public interface IPersistEntity
    {
        int EntityLabel { get; }
        ExpressType ExpressType { get; }
    }

    public interface IEntityCollection
    {
        IPersistEntity this[int label] { get; }
        IEnumerable<T> OfType<T>();
        T New<T>(Action<T> init) where T : PersistEntity, new();
    }

    public interface IItemSet<T> : IReadOnlyList<T>
    {
    }

    public interface ITransaction : IDisposable
    {
        void Commit();
    }

    public interface IEntityCache : IDisposable
    {
    }

    internal sealed class ItemSet<T> : ReadOnlyCollection<T>, IItemSet<T>
    {
        internal ItemSet(IEnumerable<T> items) : base(items.ToList())
        {
        }
    }

    // Base of all entities. Attributes stay unparsed until first read; a write marks the entity for re-serialising.
    public abstract class PersistEntity : IPersistEntity
    {
        internal StepFile Step;
        internal string StepName;
        internal int Start = -1;
        internal int End;
        internal int ArgStart = -1;
        internal bool Dirty;
        private List<object> _args;

        public int EntityLabel { get; internal set; }

        public ExpressType ExpressType =>
            new ExpressType(string.Equals(GetType().Name, StepName, StringComparison.OrdinalIgnoreCase) ? GetType().Name : StepName);

        internal List<object> Args => _args ??= ArgStart < 0 ? new List<object>() : StepFile.ParseArgs(Step.Text, ArgStart);

        internal object Arg(int i) => i < Args.Count ? Args[i] : null;

        internal void SetArg(int i, object value)
        {
            while (Args.Count <= i)
            {
                Args.Add(null);
            }
            Args[i] = value;
            Dirty = true;
        }

        internal string Text(int i) => (Arg(i) is Typed t ? t.Value : Arg(i)) as string;

        internal T? Text<T>(int i, Func<string, T> make) where T : struct => Text(i) is string s ? make(s) : (T?)null;

        internal double Number(int i) =>
            Arg(i) is Token t ? double.Parse(t.Text, CultureInfo.InvariantCulture) : Arg(i) is long n ? n : 0;

        internal T Ref<T>(int i) where T : class => Arg(i) is int label ? Step.Get(label) as T : null;

        internal IEnumerable<T> Refs<T>(int i) where T : class =>
            (Arg(i) as List<object> ?? new List<object>()).OfType<int>().Select(Step.Get).OfType<T>().ToList();

        internal T CopyTo<T>(T e) where T : PersistEntity
        {
            e.Step = Step;
            e.EntityLabel = EntityLabel;
            e.StepName = StepName;
            e.Start = Start;
            e.End = End;
            e.ArgStart = ArgStart;
            return e;
        }
    }
}

namespace Xbim.Common.Metadata
{
    public class ExpressType
    {
        public ExpressType(string expressName)
        {
            ExpressName = expressName;
        }

        public string ExpressName { get; }
    }
}

namespace Xbim.Common.Step21
{
    public enum XbimSchemaVersion
    {
        Cobie2X4,
        Ifc2X3,
        Ifc4,
        Ifc4x1,
        Unsupported
    }
}

namespace Xbim.Common.Configuration
{
    using Xbim.Ifc;

    public class XbimServices
    {
        public static XbimServices Current { get; } = new XbimServices();

        public void ConfigureServices(Action<XbimServiceCollection> configure)
        {
            configure(new XbimServiceCollection());
        }
    }

    // Stands in for the DI service collection the real call receives (the caller's lambda never names it).
    public class XbimServiceCollection
    {
        public XbimServiceCollection AddXbimToolkit(Action<IXbimConfigurationBuilder> configure)
        {
            configure(new XbimConfigurationBuilder());
            return this;
        }
    }

    public interface IXbimConfigurationBuilder
    {
        IXbimConfigurationBuilder AddEsentModel();
    }

    internal sealed class XbimConfigurationBuilder : IXbimConfigurationBuilder
    {
        public IXbimConfigurationBuilder AddEsentModel()
        {
            IfcStore.ModelProviderFactory.UseEsentModelProvider();
            return this;
        }
    }
}
