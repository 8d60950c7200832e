using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace Backend;

/// <summary>
/// Offline messages (kept by the push server for accounts with no channel open) and web chat: the visitors of an
/// account's website plug-in ("web_visitors", those with a "state" are on the site now, served by "agent"), and the
/// organisation's FAQ, canned answers and files ("echat" in the accounts file) with the account's own answers ("echat_answers").
/// </summary>
public static class MessageRoutes
{
    private static readonly ConcurrentDictionary<string, ConcurrentQueue<JsonObject>> offline = new();

    public static void Keep(string to, string from, string frame) =>
        offline.GetOrAdd(to, _ => new ConcurrentQueue<JsonObject>()).Enqueue(new JsonObject { ["from"] = from, ["content"] = frame });

    public static void Add(RestServer rest, Store store)
    {
        // Hands over and forgets the account's offline messages; none is an empty object.
        rest.Route("GET", "rest/messaging/", true, r =>
        {
            var messages = new JsonArray();
            if (offline.TryGetValue(r.User, out var queue))
                while (queue.TryDequeue(out var message)) messages.Add(message);
            return (200, new JsonObject { ["messages"] = messages.Count == 0 ? new JsonObject() : messages });
        });

        // The visitors of the account's website plug-in with their chat history.
        rest.Route("GET", "newphp/rest/app/token/user/geteChatInitData", true, r =>
            (200, new JsonObject { ["status"] = "ok", ["results"] = new JsonArray(Visitors(new[] { store.ById(r.User) }).Select(v =>
                {
                    var o = v.DeepClone().AsObject();
                    o.Remove("state");
                    o.Remove("agent");
                    return (JsonNode)o;
                }).ToArray()) }));

        // The visitors on the organisation's sites now.
        rest.Route("GET", @"v1.5/org/(\w+)/webplugins", true, r =>
        {
            var me = store.ById(r.User);
            if (Store.Str(me, "org_id", "1") != r.Path.Groups[1].Value) return (403, new JsonObject { ["status"] = "error", ["message"] = "not your organisation" });
            return (200, new JsonObject { ["endpoints"] = new JsonArray(Visitors(store.Colleagues(me)).Where(v => v["state"] != null).Select(v =>
            {
                var o = new JsonObject { ["wpid"] = Store.Str(v, "id"), ["uuid"] = Store.Str(v, "uuid"), ["state"] = v["state"]!.DeepClone() };
                if (v["agent"] != null) o["agent"] = Store.Str(v, "agent");
                return (JsonNode)o;
            }).ToArray()) });
        });

        // Where a visitor of the organisation's sites comes from, by its uuid.
        rest.Route("POST", "newphp/rest/app/token/user/geteChatPersonData", true, r =>
        {
            var v = Visitors(store.Colleagues(store.ById(r.User))).FirstOrDefault(x => Store.Str(x, "uuid") == r.Form.GetValueOrDefault("uuid"));
            if (v == null) return (404, new JsonObject { ["status"] = "error", ["message"] = "no such visitor" });
            var ip = v["ip_info"] as JsonObject ?? new JsonObject();
            return (200, new JsonObject { ["status"] = "ok", ["results"] = new JsonObject
            {
                ["ip"] = Store.Str(v, "ip"), ["url"] = Store.Str(v, "url"), ["duration"] = Store.Str(v, "duration"), ["from_website"] = Store.Str(v, "from_website"),
                ["ip_info"] = new JsonObject
                {
                    ["country"] = Store.Str(ip, "country"), ["countryCode"] = Store.Str(ip, "country_code"), ["region"] = Store.Str(ip, "region"),
                    ["regionName"] = Store.Str(ip, "province"), ["city"] = Store.Str(ip, "city"),
                },
            } });
        });

        // The organisation's FAQ, canned answers and files, and the account's own answers.
        rest.Route("POST", "newphp/rest/app/token/user/geteChatCommonContent", true, r =>
        {
            var me = store.ById(r.User);
            JsonArray Org(string section) => new((store.File["echat"]?[section]?.AsArray() ?? new JsonArray())
                .Where(n => Store.Str(n!.AsObject(), "org_id") == Store.Str(me, "org_id", "1")).Select(n => n!.DeepClone()).ToArray());
            return (200, new JsonObject { ["status"] = "ok", ["results"] = new JsonObject
            {
                ["faq"] = Org("faq"),
                ["common_answer"] = new JsonObject { ["company"] = Org("answers"), ["personal"] = me["echat_answers"]?.DeepClone() ?? new JsonArray() },
                ["company_files"] = Org("files"),
            } });
        });
    }

    /// <summary>The web visitors of the given accounts.</summary>
    private static IEnumerable<JsonObject> Visitors(IEnumerable<JsonObject> accounts) =>
        accounts.SelectMany(a => (a["web_visitors"]?.AsArray() ?? new JsonArray()).Select(v => v!.AsObject()));
}
