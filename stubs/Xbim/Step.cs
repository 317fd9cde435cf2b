// Stand-in for xbim's STEP (ISO 10303-21) reading and writing: the whole file is read into memory, split into
// records, and only the entity types declared in this assembly become typed objects. Saving writes the read text
// back with only the edited records re-serialised and the new records added before the DATA section's ENDSEC.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc4.Interfaces;

namespace Xbim.IO.Step21
{
    // An unparsed STEP token written back as read: a number, an enumeration (.X.), a binary or '*'.
    internal sealed class Token
    {
        internal string Text;
    }

    // A typed parameter such as IFCLABEL('x').
    internal sealed class Typed : IIfcValue
    {
        internal string Name;
        internal object Value;

        public override string ToString() => StepFile.Display(Value);
    }

    // A record of a type this stand-in does not materialise; kept as text.
    internal sealed class RawEntity : PersistEntity
    {
    }

    // Parsed values: null = $, string, int = #reference, long = integer set by code, Token, Typed, List<object>.
    internal sealed class StepFile : IEntityCollection
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private static readonly Dictionary<string, Type> Types = typeof(PersistEntity).Assembly.GetTypes()
            .Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(PersistEntity)))
            .ToDictionary(t => t.Name.ToUpperInvariant());

        internal readonly Dictionary<int, PersistEntity> Entities = new Dictionary<int, PersistEntity>();
        private Dictionary<int, List<IIfcRelAssociates>> _associations;
        private int _insertAt = -1;
        private int _maxLabel;
        private string _newLine;

        internal string Text { get; private set; }

        internal static XbimSchemaVersion GetSchema(string header)
        {
            Match m = Regex.Match(header, @"FILE_SCHEMA\s*\(\s*\(\s*'([^']*)'", RegexOptions.IgnoreCase);
            string name = m.Success ? m.Groups[1].Value.ToUpperInvariant() : "";
            return name.StartsWith("IFC2X3") ? XbimSchemaVersion.Ifc2X3
                : name.StartsWith("IFC4X1") ? XbimSchemaVersion.Ifc4x1
                : name.StartsWith("IFC4") ? XbimSchemaVersion.Ifc4
                : XbimSchemaVersion.Unsupported;
        }

        internal static string ReadHeader(string path) =>
            string.Join("\n", File.ReadLines(path, Latin1).TakeWhile(l => !l.TrimStart().StartsWith("DATA")));

        internal static StepFile Load(string path)
        {
            var file = new StepFile { Text = File.ReadAllText(path, Latin1) };
            XbimSchemaVersion schema = GetSchema(file.Text);
            if (schema != XbimSchemaVersion.Ifc2X3)
            {
                throw new NotSupportedException($"The IFC stand-in reads IFC2X3 files only, not {schema}: {path}");
            }
            file._newLine = file.Text.Contains("\r\n") ? "\r\n" : "\n";
            file.Split();
            file.UpgradeByRole();
            return file;
        }

        internal PersistEntity Get(int label) => Entities.TryGetValue(label, out PersistEntity e) ? e : null;

        public IPersistEntity this[int label] => Get(label);

        public IEnumerable<T> OfType<T>() => Entities.Values.OfType<T>().ToList();

        public T New<T>(Action<T> init) where T : PersistEntity, new()
        {
            var entity = new T { Step = this, EntityLabel = ++_maxLabel, StepName = typeof(T).Name.ToUpperInvariant(), Dirty = true };
            Entities.Add(entity.EntityLabel, entity);
            init?.Invoke(entity);
            return entity;
        }

        internal IEnumerable<IIfcRelAssociates> AssociationsOf(int label)
        {
            if (_associations == null)
            {
                _associations = new Dictionary<int, List<IIfcRelAssociates>>();
                foreach (IfcRelAssociates rel in Entities.Values.OfType<IfcRelAssociates>())
                {
                    foreach (int related in (rel.Arg(4) as List<object> ?? new List<object>()).OfType<int>())
                    {
                        if (!_associations.TryGetValue(related, out List<IIfcRelAssociates> list))
                        {
                            _associations[related] = list = new List<IIfcRelAssociates>();
                        }
                        list.Add(rel);
                    }
                }
            }
            return _associations.TryGetValue(label, out List<IIfcRelAssociates> found) ? found : new List<IIfcRelAssociates>();
        }

        internal void Save(string path)
        {
            var sb = new StringBuilder(Text.Length + 4096);
            int pos = 0;
            foreach (PersistEntity e in Entities.Values.Where(e => e.Dirty && e.Start >= 0).OrderBy(e => e.Start))
            {
                sb.Append(Text, pos, e.Start - pos);
                WriteRecord(sb, e);
                pos = e.End;
            }
            int insertAt = _insertAt < 0 ? Text.Length : _insertAt;
            sb.Append(Text, pos, insertAt - pos);
            foreach (PersistEntity e in Entities.Values.Where(e => e.Start < 0))
            {
                WriteRecord(sb, e);
                sb.Append(_newLine);
            }
            sb.Append(Text, insertAt, Text.Length - insertAt);
            File.WriteAllText(path, sb.ToString(), Latin1);
        }

        private void WriteRecord(StringBuilder sb, PersistEntity e)
        {
            sb.Append(e.Start >= 0 ? Text.Substring(e.Start, e.ArgStart - e.Start) : $"#{e.EntityLabel}= {e.StepName}");
            Write(sb, e.Args);
            sb.Append(';');
        }

        // Splits the text into statements at ';' outside strings and comments, and indexes the DATA records.
        private void Split()
        {
            bool inData = false;
            bool inString = false;
            int start = 0;
            for (int i = 0; i < Text.Length; i++)
            {
                char c = Text[i];
                if (inString)
                {
                    inString = c != '\'';
                }
                else if (c == '\'')
                {
                    inString = true;
                }
                else if (c == '/' && i + 1 < Text.Length && Text[i + 1] == '*')
                {
                    i = Skip(Text, i) - 1;
                }
                else if (c == ';')
                {
                    int s = Skip(Text, start);
                    if (inData && Text[s] == '#')
                    {
                        AddRecord(s, i + 1);
                    }
                    else if (At(Text, s, "DATA"))
                    {
                        inData = true;
                    }
                    else if (inData && At(Text, s, "ENDSEC"))
                    {
                        _insertAt = s;
                        inData = false;
                    }
                    start = i + 1;
                }
            }
        }

        private void AddRecord(int start, int end)
        {
            int i = start + 1;
            int label = 0;
            while (char.IsDigit(Text[i]))
            {
                label = label * 10 + (Text[i++] - '0');
            }
            i = Skip(Text, Skip(Text, i) + 1);
            int nameStart = i;
            while (char.IsLetterOrDigit(Text[i]) || Text[i] == '_')
            {
                i++;
            }
            string name = Text.Substring(nameStart, i - nameStart).ToUpperInvariant();
            PersistEntity e = Types.TryGetValue(name, out Type type) ? (PersistEntity)Activator.CreateInstance(type) : new RawEntity();
            e.Step = this;
            e.EntityLabel = label;
            e.StepName = name;
            e.Start = start;
            e.End = end;
            e.ArgStart = name.Length == 0 ? -1 : Skip(Text, i);
            Entities[label] = e;
            _maxLabel = Math.Max(_maxLabel, label);
        }

        // Records of types without a class of their own, referenced where a rel expects an object, a type or a
        // property set definition, become the generic IfcObject, IfcTypeObject or IfcPropertySetDefinition.
        private void UpgradeByRole()
        {
            foreach (PersistEntity rel in Entities.Values.Where(e => e is IfcRelDefinesByProperties || e is IfcRelDefinesByType).ToList())
            {
                Upgrade<IfcObject>(rel.Arg(4));
                if (rel is IfcRelDefinesByType)
                {
                    Upgrade<IfcTypeObject>(rel.Arg(5));
                }
                else
                {
                    Upgrade<IfcPropertySetDefinition>(rel.Arg(5));
                }
            }
            foreach (IfcTypeObject type in Entities.Values.OfType<IfcTypeObject>().ToList())
            {
                Upgrade<IfcPropertySetDefinition>(type.Arg(5));
            }
        }

        private void Upgrade<T>(object arg) where T : PersistEntity, new()
        {
            IEnumerable<int> labels = arg is List<object> list ? list.OfType<int>() : arg is int one ? new[] { one } : new int[0];
            foreach (int label in labels)
            {
                if (Get(label) is RawEntity raw && raw.ArgStart >= 0)
                {
                    Entities[label] = raw.CopyTo(new T());
                }
            }
        }

        private static int Skip(string t, int i)
        {
            while (i < t.Length)
            {
                if (char.IsWhiteSpace(t[i]))
                {
                    i++;
                }
                else if (t[i] == '/' && i + 1 < t.Length && t[i + 1] == '*')
                {
                    int close = t.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = close < 0 ? t.Length : close + 2;
                }
                else
                {
                    break;
                }
            }
            return i;
        }

        internal static List<object> ParseArgs(string t, int i) => (List<object>)Parse(t, ref i);

        private static object Parse(string t, ref int i)
        {
            i = Skip(t, i);
            char c = t[i];
            if (c == '$')
            {
                i++;
                return null;
            }
            if (c == '\'')
            {
                return ReadString(t, ref i);
            }
            if (c == '#')
            {
                int label = 0;
                while (char.IsDigit(t[++i]))
                {
                    label = label * 10 + (t[i] - '0');
                }
                return label;
            }
            if (c == '(')
            {
                var list = new List<object>();
                i = Skip(t, i + 1);
                while (t[i] != ')')
                {
                    list.Add(Parse(t, ref i));
                    i = Skip(t, i);
                    if (t[i] == ',')
                    {
                        i++;
                    }
                }
                i++;
                return list;
            }
            int start = i;
            if (char.IsLetter(c))
            {
                while (char.IsLetterOrDigit(t[i]) || t[i] == '_')
                {
                    i++;
                }
                string name = t.Substring(start, i - start);
                return new Typed { Name = name, Value = ((List<object>)Parse(t, ref i))[0] };
            }
            if (c == '.' && char.IsLetter(t[i + 1]) || c == '"')
            {
                i = t.IndexOf(c, i + 1) + 1;
            }
            else
            {
                do
                {
                    i++;
                }
                while (i < t.Length && "0123456789.+-Ee".IndexOf(t[i]) >= 0);
            }
            return new Token { Text = t.Substring(start, i - start) };
        }

        private static string ReadString(string t, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (true)
            {
                char c = t[i++];
                if (c == '\'')
                {
                    if (i < t.Length && t[i] == '\'')
                    {
                        i++;
                    }
                    else
                    {
                        break;
                    }
                }
                sb.Append(c);
            }
            return Decode(sb.ToString());
        }

        private static bool At(string s, int i, string p) => string.CompareOrdinal(s, i, p, 0, p.Length) == 0;

        // Decodes \\, \X2\...\X0\ (UTF-16), \X4\...\X0\ (UTF-32), \X\hh (ISO 8859-1), \S\c and drops \P?\.
        internal static string Decode(string s)
        {
            if (s.IndexOf('\\') < 0)
            {
                return s;
            }
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\')
                {
                    sb.Append(s[i]);
                }
                else if (At(s, i, "\\\\"))
                {
                    sb.Append('\\');
                    i++;
                }
                else if (At(s, i, "\\X2\\") || At(s, i, "\\X4\\"))
                {
                    int width = s[i + 2] == '2' ? 4 : 8;
                    for (i += 4; !At(s, i, "\\X0\\"); i += width)
                    {
                        int code = Convert.ToInt32(s.Substring(i, width), 16);
                        sb.Append(width == 4 ? ((char)code).ToString() : char.ConvertFromUtf32(code));
                    }
                    i += 3;
                }
                else if (At(s, i, "\\X\\"))
                {
                    sb.Append((char)Convert.ToInt32(s.Substring(i + 3, 2), 16));
                    i += 4;
                }
                else if (At(s, i, "\\S\\"))
                {
                    sb.Append((char)(s[i + 3] + 128));
                    i += 3;
                }
                else if (At(s, i, "\\P") && s[i + 3] == '\\')
                {
                    i += 3;
                }
                else
                {
                    sb.Append('\\');
                }
            }
            return sb.ToString();
        }

        internal static string Encode(string s)
        {
            var sb = new StringBuilder("'");
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'' || c == '\\')
                {
                    sb.Append(c).Append(c);
                }
                else if (c >= 32 && c < 127)
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("\\X2\\");
                    for (; i < s.Length && (s[i] < 32 || s[i] >= 127); i++)
                    {
                        sb.Append(((int)s[i]).ToString("X4"));
                    }
                    sb.Append("\\X0\\");
                    i--;
                }
            }
            return sb.Append('\'').ToString();
        }

        private static void Write(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null:
                    sb.Append('$');
                    break;
                case string s:
                    sb.Append(Encode(s));
                    break;
                case int label:
                    sb.Append('#').Append(label);
                    break;
                case long n:
                    sb.Append(n.ToString(CultureInfo.InvariantCulture));
                    break;
                case Token token:
                    sb.Append(token.Text);
                    break;
                case Typed typed:
                    sb.Append(typed.Name).Append('(');
                    Write(sb, typed.Value);
                    sb.Append(')');
                    break;
                case List<object> list:
                    sb.Append('(');
                    for (int i = 0; i < list.Count; i++)
                    {
                        sb.Append(i > 0 ? "," : "");
                        Write(sb, list[i]);
                    }
                    sb.Append(')');
                    break;
            }
        }

        // The text a typed value shows: strings as they are, numbers in invariant form, .T./.F. as true/false.
        internal static string Display(object value)
        {
            switch (value)
            {
                case Token t when t.Text.StartsWith("."):
                    return t.Text == ".T." ? "true" : t.Text == ".F." ? "false" : t.Text.Trim('.');
                case Token t:
                    return double.TryParse(t.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)
                        ? d.ToString(CultureInfo.InvariantCulture) : t.Text;
                case Typed typed:
                    return Display(typed.Value);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
