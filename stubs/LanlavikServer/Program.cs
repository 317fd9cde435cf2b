// Stand-in for the add-in's REST backend: a small ASP.NET minimal API on 127.0.0.1 (port 5080 unless --urls says
// otherwise) answering the calls LanlavikService makes, computed from data.json and the request. It is also the
// licence server and refuses every licence. Start: dotnet run --project stubs/LanlavikServer
using System.Text.Json;
using LanlavikServer;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
var app = builder.Build();
var store = new Store(Path.Combine(AppContext.BaseDirectory, "data.json"));
var data = store.Data;

static IResult Ok(object value) => Results.Json(value);

static IResult Err(int status, string message) => Results.Json(new { message }, statusCode: status);

// Request bodies: keys are matched case-insensitively (PascalCase, camelCase and the written names all arrive).
static async Task<Dictionary<string, JsonElement>> Body(HttpRequest request)
{
    var body = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);
    try
    {
        using var doc = await JsonDocument.ParseAsync(request.Body);
        if (doc.RootElement.ValueKind == JsonValueKind.Object)
        {
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                body[p.Name] = p.Value.Clone();
            }
        }
    }
    catch (JsonException)
    {
    }
    return body;
}

static string Str(Dictionary<string, JsonElement> b, string key) =>
    b.TryGetValue(key, out var v) && v.ValueKind != JsonValueKind.Null ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;

static string B64(object value) => Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(value)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

var api = app.MapGroup("/toolset/api/v1");

// Sign-in is not rebuilt: any non-empty bearer token is accepted where the client sends one.
var auth = app.MapGroup("/toolset/api/v1").AddEndpointFilter(async (context, next) =>
{
    var header = context.HttpContext.Request.Headers.Authorization.ToString();
    var ok = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && header[7..].Trim().Length > 0;
    return ok ? await next(context) : Err(401, "Authorization: Bearer <token> required");
});

// Authentication and customer
api.MapPost("/plugin/auth/refresh", async (HttpRequest request) =>
{
    var refresh = Str(await Body(request), "refreshToken");
    if (string.IsNullOrWhiteSpace(refresh))
    {
        return Err(401, "Refresh token missing");
    }
    var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    var customer = data.Customer;
    var idToken = $"{B64(new { alg = "none", typ = "JWT" })}.{B64(new { sub = customer["subjectId"], email = customer["email"], iat = now, exp = now + 3600 })}.";
    var access = "at-" + Guid.NewGuid().ToString("N");
    var newRefresh = "rt-" + Guid.NewGuid().ToString("N");
    return Ok(new
    {
        accessToken = access, refreshToken = newRefresh, idToken, accessTokenExpiresIn = 3600, refreshTokenExpiresIn = 259200,
        access_token = access, refresh_token = newRefresh, id_token = idToken, expires_in = 3600, refresh_expires_in = 259200
    });
});

auth.MapPost("/customers/me", () => Ok(data.Customer));

// Licences: there is none to have; purchase happens in the frontend's shop.
auth.MapPost("/customers/license", () => Ok(new { hasValidLicense = false, licenses = Array.Empty<object>() }));

auth.MapPost("/customers/license/use", async (HttpRequest request) =>
{
    var language = Str(await Body(request), "language");
    return Results.Json(new { accessCode = (string)null, noFreeSlots = false, message = $"No licence for language '{language}'" }, statusCode: 403);
});

auth.MapPost("/customers/license/release", () => Ok(new { }));

// Catalogue
auth.MapGet("/servicecatalogs/services", () => Ok(new
{
    services = data.Services.Select(s => new { name = s.Name, type = s.Type, releases = s.Releases })
}));

const string Years = "/servicecatalogs/services/{svc}/years/{year}";

auth.MapGet(Years, (string svc, string year, HttpRequest request) =>
{
    lock (store.Gate)
    {
        var q = request.Query;
        if (store.Find(svc, year, q["revision"], q["language"], out var c) is { } error)
        {
            return Err(404, error);
        }
        var parent = Store.Norm(q["ebkpCode"]);
        var list = store.All(c).Where(p => parent == "" ? Store.Level(p.Code) == 1 : Store.Parent(p.Code) == parent);
        return Ok(new { positions = list.Select(p => store.Json(c, p)).ToList() });
    }
});

auth.MapGet(Years + "/positions", (string svc, string year, HttpRequest request) =>
{
    lock (store.Gate)
    {
        if (store.Find(svc, year, request.Query["revision"], request.Query["language"], out var c) is { } error)
        {
            return Err(404, error);
        }
        return Ok(new { positions = store.All(c).Where(p => Store.Level(p.Code) == 4).Select(p => store.Json(c, p)).ToList() });
    }
});

auth.MapGet(Years + "/categories/mapping", (string svc, string year, HttpRequest request) =>
{
    var q = request.Query;
    if (store.Find(svc, year, q["revision"], q["language"], out var c) is { } error)
    {
        return Err(404, error);
    }
    if (!int.TryParse(q["revitCategoryId"], out var categoryId))
    {
        return Err(400, "revitCategoryId must be an integer");
    }
    var codes = c.S.CategoryMappings.TryGetValue(categoryId.ToString(), out var l) ? l.Select(Store.Norm).ToList() : new List<string>();
    lock (store.Gate)
    {
        var positions = store.All(c).Where(p => codes.Contains(p.Code)).Select(p => new
        {
            ebkpCode = p.Code,
            ebkpCodeFormatted = store.Format(p.Code, c.V.Format),
            description = Store.Text(p.Text, c.Lang).Text,
            service = c.S.Name,
            versionYear = c.R.VersionYear
        });
        return Ok(new { format = c.V.Format, positions = positions.ToList() });
    }
});

auth.MapGet(Years + "/catalogcodecustom", (string svc, string year, HttpRequest request) =>
{
    lock (store.Gate)
    {
        if (store.Find(svc, year, request.Query["revision"], request.Query["language"], out var c) is { } error)
        {
            return Err(404, error);
        }
        var mapping = store.Mappings.Where(m => m.Key == c.Key).GroupBy(m => (m.TypeName, m.CategoryId)).Select(g => new
        {
            familyName = g.Key.TypeName,
            revitID = g.Key.CategoryId,
            format = c.V.Format,
            positions = g.Select(m => store.Get(c, m.Code)).Where(p => p != null).Select(p => store.Json(c, p)).ToList()
        });
        return Ok(new { mapping = mapping.ToList() });
    }
});

// Create and delete share this path: only a create carries isGlobalMapping / isCustomPosition.
auth.MapPost(Years + "/mapping", async (string svc, string year, HttpRequest request) =>
{
    var b = await Body(request);
    lock (store.Gate)
    {
        if (store.Find(svc, year, Str(b, "revision"), Str(b, "language"), out var c) is { } error)
        {
            return Err(404, error);
        }
        var typeName = Str(b, "typeName");
        var code = Store.Norm(Str(b, "ebkpCode"));
        if (string.IsNullOrEmpty(typeName) || !int.TryParse(Str(b, "revitCategoryID"), out var categoryId))
        {
            return Err(400, "typeName and revitCategoryID are required");
        }
        var existing = store.Mappings.FirstOrDefault(m => m.Key == c.Key && m.TypeName == typeName && m.CategoryId == categoryId && m.Code == code);
        if (!b.ContainsKey("isGlobalMapping") && !b.ContainsKey("isCustomPosition"))
        {
            if (existing is null)
            {
                return Err(404, $"No mapping of '{typeName}' to '{code}'");
            }
            store.Mappings.Remove(existing);
            return Ok(new { });
        }
        if (store.Get(c, code) is not { } p || Store.Level(p.Code) != 4)
        {
            return Err(404, $"Level-4 position '{code}' not found");
        }
        if (existing is null)
        {
            store.Mappings.Add(new Mapping { Key = c.Key, TypeName = typeName, CategoryId = categoryId, Code = code });
        }
        return Ok(new { });
    }
});

// Custom positions (level 4, under an existing level-3 position)
auth.MapPost(Years + "/position", async (string svc, string year, HttpRequest request) =>
{
    var b = await Body(request);
    lock (store.Gate)
    {
        if (store.Find(svc, year, request.Query["revision"], Str(b, "language"), out var c) is { } error)
        {
            return Err(404, error);
        }
        var code = Store.Norm(Str(b, "ebkpCode"));
        var description = Str(b, "description");
        var parent = Str(b, "parentEbkpCode");
        if (store.CheckLevel4(c, code) is { } invalid)
        {
            return Err(400, invalid);
        }
        if (string.IsNullOrWhiteSpace(description) || (parent != null && Store.Norm(parent) != Store.Parent(code)))
        {
            return Err(400, "A description and a matching parentEbkpCode are required");
        }
        if (store.Get(c, code) != null)
        {
            return Err(409, $"Position '{code}' already exists");
        }
        var position = new Pos { Code = code, Text = new Dictionary<string, string> { [c.Lang] = description }, Custom = true };
        store.Custom(c).Add(position);
        return Ok(new { position = store.Json(c, position) });
    }
});

auth.MapPost(Years + "/update", async (string svc, string year, HttpRequest request) =>
{
    var b = await Body(request);
    lock (store.Gate)
    {
        if (store.Find(svc, year, request.Query["revision"], Str(b, "language"), out var c) is { } error)
        {
            return Err(404, error);
        }
        var oldCode = Store.Norm(Str(b, "oldEbkpCode"));
        var newCode = Store.Norm(Str(b, "newEbkpCode") ?? oldCode);
        var position = store.Custom(c).FirstOrDefault(p => p.Code == oldCode);
        if (position is null)
        {
            return Err(404, $"Custom position '{oldCode}' not found");
        }
        if (store.CheckLevel4(c, newCode) is { } invalid)
        {
            return Err(400, invalid);
        }
        if (newCode != oldCode && store.Get(c, newCode) != null)
        {
            return Err(409, $"Position '{newCode}' already exists");
        }
        position.Code = newCode;
        if (!string.IsNullOrWhiteSpace(Str(b, "description")))
        {
            position.Text[c.Lang] = Str(b, "description");
        }
        store.Mappings.Where(m => m.Key == c.Key && m.Code == oldCode).ToList().ForEach(m => m.Code = newCode);
        return Ok(new { position = store.Json(c, position) });
    }
});

auth.MapPost(Years + "/delete", async (string svc, string year, HttpRequest request) =>
{
    var b = await Body(request);
    lock (store.Gate)
    {
        if (store.Find(svc, year, request.Query["revision"], request.Query["language"], out var c) is { } error)
        {
            return Err(404, error);
        }
        var code = Store.Norm(Str(b, "ebkpCode"));
        var removed = store.Custom(c).RemoveAll(p => p.Code == code);
        if (removed == 0)
        {
            return Err(404, $"Custom position '{code}' not found");
        }
        store.Mappings.RemoveAll(m => m.Key == c.Key && m.Code == code);
        return Ok(new { });
    }
});

auth.MapPost(Years + "/search", async (string svc, string year, HttpRequest request) =>
{
    var b = await Body(request);
    lock (store.Gate)
    {
        if (store.Find(svc, year, request.Query["revision"], Str(b, "language") ?? request.Query["language"], out var c) is { } error)
        {
            return Err(404, error);
        }
        var phrase = (Str(b, "searchPhrase") ?? "").Trim();
        var found = phrase == "" ? new List<Pos>() : store.All(c).Where(p =>
            p.Code.Contains(phrase, StringComparison.OrdinalIgnoreCase)
            || store.Format(p.Code, c.V.Format).Contains(phrase, StringComparison.OrdinalIgnoreCase)
            || Store.Text(p.Text, c.Lang).Text.Contains(phrase, StringComparison.OrdinalIgnoreCase)).ToList();
        var positions = found.Take(data.MaxSearchResults).Select(p => store.Json(c, p)).ToList();
        if (found.Count > data.MaxSearchResults)
        {
            positions.Insert(0, new
            {
                ebkpCode = data.MaxResultsCode, ebkpCodeFormatted = data.MaxResultsCode, parentEbkpCode = (string)null,
                parentEbkpCodeFormatted = (string)null, description = $"{found.Count} results, showing {data.MaxSearchResults}",
                level = 0, format = c.V.Format, language = c.Lang, isUserDefined = false, isCategoryMapped = false
            });
        }
        return Ok(new { positions });
    }
});

// Localisation, help and versions
auth.MapGet("/localization/languages", () => Ok(new { languages = data.Languages }));

api.MapGet("/localization/translations/{language}/{setName}", (string language, string setName) =>
{
    var lang = Store.Lang(language);
    var result = new Dictionary<string, string>();
    if (data.Translations.TryGetValue(setName, out var set) && set.TryGetValue(lang, out var texts))
    {
        foreach (var t in texts)
        {
            result[t.Key] = t.Value;
        }
    }
    lock (store.Gate)
    {
        foreach (var t in store.Created.Where(t => t.Key.Set == setName))
        {
            result.TryAdd(t.Key.Key, t.Value.Values.FirstOrDefault(v => Store.Lang(v.Key) == lang).Value ?? t.Value.Fallback);
        }
    }
    return Ok(new { language, setName, translations = result });
});

auth.MapPost("/localization/translations", async (HttpRequest request) =>
{
    var b = await Body(request);
    var key = Str(b, "translationKey");
    var setName = Str(b, "setName") ?? "revit";
    if (string.IsNullOrWhiteSpace(key))
    {
        return Err(400, "translationKey is required");
    }
    var values = b.TryGetValue("languageValues", out var v) && v.ValueKind == JsonValueKind.Object
        ? v.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ToString())
        : new Dictionary<string, string>();
    lock (store.Gate)
    {
        var inData = data.Translations.TryGetValue(setName, out var set) && set.Values.Any(t => t.ContainsKey(key));
        if (inData || store.Created.ContainsKey((setName, key)))
        {
            return Err(409, $"Translation key '{key}' already exists");
        }
        store.Created[(setName, key)] = (Str(b, "fallbackText") ?? key, values);
    }
    return Ok(new { translationKey = key, setName });
});

auth.MapGet("/knowledgebase/categories/{categoryCode}/articles", (string categoryCode, HttpRequest request) =>
{
    var lang = Store.Lang(request.Query["language"]);
    var articles = data.Articles.Where(a => categoryCode.Equals(a.Key, StringComparison.OrdinalIgnoreCase)
        || categoryCode.EndsWith(a.Key, StringComparison.OrdinalIgnoreCase)).SelectMany(a => a.Value).ToList();
    var inLanguage = articles.Where(a => a.Language == lang).ToList();
    if (inLanguage.Count == 0)
    {
        inLanguage = articles.Where(a => a.Language == "en").ToList();
    }
    return Ok(new { categoryCode, articles = inLanguage.Select(a => new { title = a.Title, content = a.Content }).ToList() });
});

api.MapGet("/plugins/versions", (HttpRequest request) =>
{
    string revit = request.Query["revitVersion"];
    var versions = data.Versions
        .Where(p => string.IsNullOrEmpty(revit) || p.ReleaseMinVersion.ContainsKey(revit))
        .Select(p => (p, min: string.IsNullOrEmpty(revit) ? p.ReleaseMinVersion.OrderBy(k => k.Key).First().Value : p.ReleaseMinVersion[revit]))
        .ToList();
    var latest = versions.Select(x => Version.Parse(x.p.VersionName)).DefaultIfEmpty().Max();
    return Ok(new
    {
        versions = versions.Select(x => new
        {
            versionName = x.p.VersionName,
            releaseMinVersion = x.min,
            isLatest = Version.Parse(x.p.VersionName) == latest,
            downloadPageUrl = x.p.DownloadPageUrl
        }).ToList()
    });
});

app.MapFallback(() => Err(404, "Unknown endpoint"));

app.Run();
