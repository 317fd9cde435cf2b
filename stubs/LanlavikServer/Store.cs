// Stand-in for the add-in's REST backend: the data read from data.json, the state kept in memory while the
// server runs (custom positions, custom mappings, created translation keys) and the eBKP code rules.
using System.Globalization;
using System.Text.Json;

namespace LanlavikServer;

public record Data(
    Dictionary<string, JsonElement> Customer,
    Dictionary<string, int> Formats,
    int MaxSearchResults,
    string MaxResultsCode,
    List<Service> Services,
    List<Language> Languages,
    Dictionary<string, Dictionary<string, Dictionary<string, string>>> Translations,
    Dictionary<string, List<Article>> Articles,
    List<PluginVersion> Versions);

public record Service(string Name, string Type, List<Release> Releases, Dictionary<string, List<string>> CategoryMappings,
    List<Dictionary<string, string>> Positions);

public record Release(int Year, string VersionYear, string ReleaseDate, List<Revision> Revisions);

public record Revision(int Number, int? NumberEN, int? NumberFR, int? NumberIT, string RevisionDate, string Format);

public record Language(string Code, string Name, string TranslationKey, bool IsActive);

public record Article(string Language, string Title, string Content);

public record PluginVersion(string VersionName, string DownloadPageUrl, Dictionary<string, string> ReleaseMinVersion);

public class Pos
{
    public string Code { get; set; }
    public Dictionary<string, string> Text { get; set; }
    public bool Custom { get; set; }
}

public class Mapping
{
    public string Key { get; set; }
    public string TypeName { get; set; }
    public int CategoryId { get; set; }
    public string Code { get; set; }
}

// The service, release and revision a catalogue call addresses; Key names its custom positions and mappings.
public record Ctx(Service S, Release R, Revision V, string Lang, string Key);

public class Store
{
    public object Gate { get; } = new object();
    public Data Data { get; }
    public List<Mapping> Mappings { get; } = new List<Mapping>();
    public Dictionary<(string Set, string Key), (string Fallback, Dictionary<string, string> Values)> Created { get; } = new();
    readonly Dictionary<string, List<Pos>> custom = new Dictionary<string, List<Pos>>();

    public Store(string path)
    {
        Data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), JsonSerializerOptions.Web);
    }

    public static string Lang(string language)
    {
        return string.IsNullOrWhiteSpace(language) ? "de" : language.Trim()[..Math.Min(2, language.Trim().Length)].ToLowerInvariant();
    }

    // "C.2.1.1", "C-2-1-1", "C 2.1.1", "C02.01.01" and "c2.1.1" all become "C.2.1.1".
    public static string Norm(string code)
    {
        var parts = (code ?? "").Split(new[] { '.', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        if (parts.Count == 0)
        {
            return "";
        }
        if (parts[0].Length > 1 && char.IsLetter(parts[0][0]) && parts[0][1..].All(char.IsDigit))
        {
            parts.Insert(1, parts[0][1..]);
            parts[0] = parts[0][..1];
        }
        return string.Join('.', parts.Select((p, i) => i == 0 ? p.ToUpperInvariant() : int.TryParse(p, out var n) ? n.ToString() : p));
    }

    public static int Level(string code) => code.Split('.').Length;

    public static string Parent(string code) => code.Contains('.') ? code[..code.LastIndexOf('.')] : null;

    static string SortKey(string code) => string.Join('.', code.Split('.').Select(s => s.PadLeft(6, '0')));

    // Level 1 is the letter alone; below it the letter is followed by the numbers, padded to the format's width.
    public string Format(string code, string format)
    {
        if (code is null)
        {
            return null;
        }
        var parts = code.Split('.');
        var width = Data.Formats.TryGetValue(format ?? "", out var w) ? w : 1;
        var numbers = parts.Skip(1).Select(p => int.TryParse(p, out var n) ? n.ToString().PadLeft(width, '0') : p);
        return parts[0] + string.Join('.', numbers);
    }

    public static (string Text, string Lang) Text(Dictionary<string, string> text, string lang)
    {
        foreach (var l in new[] { lang, "en", "de" })
        {
            if (text.TryGetValue(l, out var t))
            {
                return (t, l);
            }
        }
        var first = text.First();
        return (first.Value, first.Key);
    }

    public Service FindService(string name) => Data.Services.FirstOrDefault(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

    // Finds the addressed revision by its German number or by the number of the requested language;
    // without a revision the newest one of the release is used.
    public string Find(string svc, string year, string revision, string language, out Ctx ctx)
    {
        ctx = null;
        var s = FindService(svc);
        if (s is null)
        {
            return $"Service '{svc}' not found";
        }
        var r = s.Releases.FirstOrDefault(p => p.VersionYear == year || p.Year.ToString() == year);
        if (r is null)
        {
            return $"Year '{year}' not found for service '{s.Name}'";
        }
        var lang = Lang(language);
        Revision v;
        if (string.IsNullOrWhiteSpace(revision))
        {
            v = r.Revisions.OrderBy(p => p.Number).LastOrDefault();
        }
        else if (double.TryParse(revision, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d == Math.Floor(d))
        {
            var n = (int)d;
            v = r.Revisions.FirstOrDefault(p => p.Number == n)
                ?? r.Revisions.FirstOrDefault(p => (lang switch { "en" => p.NumberEN, "fr" => p.NumberFR, "it" => p.NumberIT, _ => p.Number }) == n);
        }
        else
        {
            v = null;
        }
        if (v is null)
        {
            return $"Revision '{revision}' not found for {s.Name} {r.VersionYear}";
        }
        ctx = new Ctx(s, r, v, lang, $"{s.Name.ToUpperInvariant()}|{r.VersionYear}");
        return null;
    }

    public List<Pos> Custom(Ctx c)
    {
        if (!custom.TryGetValue(c.Key, out var list))
        {
            custom[c.Key] = list = new List<Pos>();
        }
        return list;
    }

    public IEnumerable<Pos> All(Ctx c)
    {
        return c.S.Positions.Select(p => new Pos { Code = Norm(p["code"]), Text = p.Where(k => k.Key != "code").ToDictionary(k => k.Key, k => k.Value) })
            .Concat(Custom(c)).OrderBy(p => SortKey(p.Code));
    }

    public Pos Get(Ctx c, string code) => All(c).FirstOrDefault(p => p.Code == code);

    // A level-4 code whose last segment is a number and whose level-3 parent exists.
    public string CheckLevel4(Ctx c, string code)
    {
        if (Level(code) != 4 || !int.TryParse(code.Split('.')[3], out _))
        {
            return $"'{code}' is not a level-4 code with a numeric last segment";
        }
        return Get(c, Parent(code)) is null ? $"Parent position '{Parent(code)}' not found" : null;
    }

    public object Json(Ctx c, Pos p)
    {
        var (text, lang) = Text(p.Text, c.Lang);
        var parent = Parent(p.Code);
        return new
        {
            ebkpCode = p.Code,
            ebkpCodeFormatted = Format(p.Code, c.V.Format),
            parentEbkpCode = parent,
            parentEbkpCodeFormatted = Format(parent, c.V.Format),
            description = text,
            level = Level(p.Code),
            format = c.V.Format,
            language = lang,
            isUserDefined = p.Custom,
            isCategoryMapped = c.S.CategoryMappings.Values.Any(l => l.Select(Norm).Contains(p.Code))
        };
    }
}
