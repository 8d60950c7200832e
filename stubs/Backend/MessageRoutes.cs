using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace Backend;

/// <summary>Offline messages (kept by the push server for accounts with no channel open) and the web-chat visitors.</summary>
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
            (200, new JsonObject { ["status"] = "ok", ["results"] = store.ById(r.User)?["web_visitors"]?.DeepClone() ?? new JsonArray() }));
    }
}
