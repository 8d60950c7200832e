using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Backend;

/// <summary>Accounts from the JSON file, and the tokens issued to them.</summary>
public class Store
{
    public readonly string BaseUrl;
    public readonly string UimBase;
    public readonly List<JsonObject> Accounts = new();
    /// <summary>Company groups (optional "groups" in the file): id, org_id, parent_group_id, name, ..., members (ids).</summary>
    public readonly List<JsonObject> Groups = new();
    /// <summary>Developer keys (optional "developers" in the file): developer_key, org_id, org_name.</summary>
    public readonly List<JsonObject> Developers = new();
    /// <summary>The file's other top-level sections, such as "echat".</summary>
    public readonly JsonObject File;
    private readonly ConcurrentDictionary<string, string> tokens = new();

    public Store(string accountsJson, string baseUrl, string uimBase)
    {
        BaseUrl = baseUrl;
        UimBase = uimBase;
        File = JsonNode.Parse(accountsJson)!.AsObject();
        foreach (var node in JsonNode.Parse(accountsJson)!["accounts"]!.AsArray())
            Accounts.Add(node!.AsObject());
        foreach (var node in JsonNode.Parse(accountsJson)!["groups"]?.AsArray() ?? new JsonArray())
            Groups.Add(node!.AsObject());
        foreach (var node in JsonNode.Parse(accountsJson)!["developers"]?.AsArray() ?? new JsonArray())
            Developers.Add(node!.AsObject());
    }

    public static string Str(JsonObject account, string key, string fallback = "") =>
        account[key] is JsonNode n ? n.ToString() : fallback;

    public JsonObject ById(string cylanexId) => Accounts.FirstOrDefault(a => Str(a, "cylanex_id") == cylanexId);

    /// <summary>The domain lookup's identifier types: 0 id, 1 e-mail, 2 phone, 3 user name.</summary>
    public JsonObject ByIdentifier(string identifier, int type)
    {
        string key = type switch { 0 => "cylanex_id", 1 => "email", 2 => "phone", _ => "username" };
        return Accounts.FirstOrDefault(a => Str(a, key) == identifier);
    }

    public JsonObject ByAnyIdentifier(string identifier) =>
        Accounts.FirstOrDefault(a => new[] { "cylanex_id", "email", "phone", "username" }.Any(k => Str(a, k) == identifier));

    /// <summary>The account's directory (contact) id: its "id", else its place in the file.</summary>
    public string ContactId(JsonObject account) => Str(account, "id", (Accounts.IndexOf(account) + 1).ToString());

    /// <summary>The accounts of the same organisation as the given one.</summary>
    public IEnumerable<JsonObject> Colleagues(JsonObject account) =>
        Accounts.Where(a => Str(a, "org_id", "1") == Str(account, "org_id", "1"));

    /// <summary>The account's company group: its "group_id", else the group listing it as a member, else -1 (in no group).</summary>
    public string GroupId(JsonObject account) => Str(account, "group_id", Groups
        .FirstOrDefault(g => g["members"]?.AsArray().Any(m => m!.ToString() == Str(account, "cylanex_id")) == true) is JsonObject g ? Str(g, "id") : "-1");

    public JsonObject Developer(string key) => Developers.FirstOrDefault(d => Str(d, "developer_key") == key);

    /// <summary>Adds an account with the next free id and a random password.</summary>
    public JsonObject Create(JsonObject fields)
    {
        lock (Accounts)
        {
            long next = Accounts.Select(a => long.TryParse(Str(a, "cylanex_id"), out var n) ? n : 0).DefaultIfEmpty(7880000000).Max() + 1;
            fields["cylanex_id"] = next.ToString();
            fields["password"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
            Accounts.Add(fields);
            return fields;
        }
    }

    public string Issue(string cylanexId)
    {
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        tokens[token] = cylanexId;
        return token;
    }

    /// <summary>The account id a token was issued to, or null.</summary>
    public string Check(string token) => token != null && tokens.TryGetValue(token, out var id) ? id : null;

    /// <summary>Whether the account holds a token, i.e. has logged in from an app.</summary>
    public bool LoggedIn(string cylanexId) => tokens.Values.Contains(cylanexId);
}
