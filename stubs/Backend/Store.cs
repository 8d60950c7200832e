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
    private readonly ConcurrentDictionary<string, string> tokens = new();

    public Store(string accountsJson, string baseUrl, string uimBase)
    {
        BaseUrl = baseUrl;
        UimBase = uimBase;
        foreach (var node in JsonNode.Parse(accountsJson)!["accounts"]!.AsArray())
            Accounts.Add(node!.AsObject());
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

    public string Issue(string cylanexId)
    {
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        tokens[token] = cylanexId;
        return token;
    }

    /// <summary>The account id a token was issued to, or null.</summary>
    public string Check(string token) => token != null && tokens.TryGetValue(token, out var id) ? id : null;
}
