using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend;

/// <summary>
/// The dial-in conference rooms: provisioning a bridge room (rest/conference/) and who is in it
/// (rest/conference/{name}/: nobody, as no call reaches the stand-in), the conference records with
/// their members (php/Conference, php/ConferenceMember), their host's changes (php/UpdateConference,
/// php/DeleteConferenceMember, php/DeleteConference) and messages to a conference or to one account
/// (php/ConferenceMessage), kept as offline messages for each recipient.
/// </summary>
public static class ConferenceRoutes
{
    private const string DialIn = "+15550100";
    private static readonly Dictionary<string, bool> rooms = new();
    private static readonly Dictionary<string, JsonObject> conferences = new();

    private static (int, JsonNode) Ok() => (200, new JsonObject { ["status"] = "ok" });
    private static (int, JsonNode) Error(string message) => (400, new JsonObject { ["status"] = "error", ["message"] = message });

    private static string Digits() => RandomNumberGenerator.GetInt32(100000, 1000000).ToString();

    private static JsonObject Member(string id, string name, string phone, string email) =>
        new JsonObject { ["cylanex_id"] = id, ["display_name"] = name, ["phone_number"] = phone, ["email"] = email };

    private static bool IsMember(JsonObject conf, string user) =>
        conf["members"]!.AsArray().Any(m => Store.Str(m!.AsObject(), "cylanex_id") == user);

    // The host keeps the conference even while the edit screen removes and re-adds every member.
    private static bool IsHost(Store store, JsonObject conf, string user) => Store.Str(conf, "user_id") == store.ContactId(store.ById(user));

    private static readonly string[] Settings = { "conf_id", "conf_name", "server_conf_name", "host_access", "guest_access", "dialin_number",
        "type", "password", "recurring", "is_group_chat", "has_video" };

    /// <summary>The conference named by the form's group_uuid if the caller is its host, else null.</summary>
    private static JsonObject Hosted(Store store, Request r) =>
        conferences.TryGetValue(r.Form.GetValueOrDefault("group_uuid", ""), out var conf) && IsHost(store, conf, r.User) ? conf : null;

    /// <summary>The ids of a conference's members, or null when there is no such conference.</summary>
    public static List<string> Members(string groupUuid)
    {
        lock (conferences)
            return conferences.TryGetValue(groupUuid, out var conf)
                ? conf["members"]!.AsArray().Select(m => Store.Str(m!.AsObject(), "cylanex_id")).ToList() : null;
    }

    public static void Add(RestServer rest, Store store)
    {
        // A new bridge room; video=1 asks for a video room.
        rest.Route("GET", "rest/conference/", true, r =>
        {
            string name;
            lock (rooms)
            {
                name = "conf-" + (rooms.Count + 1);
                rooms[name] = false;
            }
            return (200, new JsonObject
            {
                ["conference"] = new JsonObject { ["name"] = name, ["dialin_number"] = DialIn, ["host_access"] = Digits(), ["guest_access"] = Digits() },
            });
        });

        // Creates the conference in a provisioned room; the creator is its host and first member.
        rest.Route("POST", "php/Conference", true, r =>
        {
            var f = r.Form;
            lock (conferences)
            {
                if (f.GetValueOrDefault("cylanex_id") != r.User) return Error("cylanex_id is not the token's account");
                if (!rooms.ContainsKey(f.GetValueOrDefault("server_conf_name", ""))) return Error("room not provisioned");
                string uuid = f.GetValueOrDefault("group_uuid", "");
                if (uuid == "" || conferences.ContainsKey(uuid)) return Error("group_uuid missing or taken");
                var host = store.ById(r.User)!;
                var conf = new JsonObject { ["user_id"] = store.ContactId(host) };
                foreach (string key in Settings.Append("group_uuid"))
                    conf[key] = f.GetValueOrDefault(key, "");
                conf["members"] = new JsonArray(Member(r.User, (Store.Str(host, "firstname") + " " + Store.Str(host, "lastname")).Trim(),
                    Store.Str(host, "phone"), Store.Str(host, "email")));
                conferences[uuid] = conf;
                return Ok();
            }
        });

        // The conference with its members, for a member.
        rest.Route("GET", "php/Conference", true, r =>
        {
            lock (conferences)
            {
                if (!conferences.TryGetValue(r.Form.GetValueOrDefault("group_uuid", ""), out var conf) || !IsMember(conf, r.User) && !IsHost(store, conf, r.User))
                    return (404, new JsonObject { ["status"] = "error", ["message"] = "no such conference" });
                return (200, new JsonObject { ["status"] = "ok", ["conference"] = conf.DeepClone() });
            }
        });

        // A member adds an account to the conference.
        rest.Route("POST", "php/ConferenceMember", true, r =>
        {
            var f = r.Form;
            lock (conferences)
            {
                if (!conferences.TryGetValue(f.GetValueOrDefault("group_uuid", ""), out var conf) || !IsMember(conf, r.User) && !IsHost(store, conf, r.User))
                    return Error("no such conference");
                string id = f.GetValueOrDefault("cylanex_id", "");
                if (store.ById(id) == null) return Error("no such account");
                if (!IsMember(conf, id))
                    conf["members"]!.AsArray().Add(Member(id, f.GetValueOrDefault("display_name", ""), f.GetValueOrDefault("phone_number", ""), f.GetValueOrDefault("email", "")));
                return Ok();
            }
        });

        // Who is in a provisioned room now.
        rest.Route("GET", @"rest/conference/([\w-]+)/", true, r =>
        {
            string name = r.Path.Groups[1].Value;
            lock (rooms)
                if (!rooms.ContainsKey(name)) return (404, new JsonObject { ["errno"] = 1, ["error"] = "no such room" });
            return (200, new JsonObject { ["errno"] = 0, ["conference"] = new JsonArray(new JsonObject { ["name"] = name, ["members"] = new JsonArray() }) });
        });

        // The host changes the settings, moving the conference to a newly provisioned room.
        rest.Route("POST", "php/UpdateConference", true, r =>
        {
            lock (conferences)
            {
                var conf = Hosted(store, r);
                if (conf == null) return Error("not the host of such a conference");
                if (!rooms.ContainsKey(r.Form.GetValueOrDefault("server_conf_name", ""))) return Error("room not provisioned");
                foreach (string key in Settings) conf[key] = r.Form.GetValueOrDefault(key, "");
                return Ok();
            }
        });

        rest.Route("POST", "php/DeleteConferenceMember", true, r =>
        {
            lock (conferences)
            {
                var conf = Hosted(store, r);
                var member = conf?["members"]!.AsArray().FirstOrDefault(m => Store.Str(m!.AsObject(), "cylanex_id") == r.Form.GetValueOrDefault("cylanex_id"));
                if (member == null) return Error("no such member");
                conf["members"]!.AsArray().Remove(member);
                return Ok();
            }
        });

        rest.Route("POST", "php/DeleteConference", true, r =>
        {
            lock (conferences)
            {
                if (Hosted(store, r) == null) return Error("not the host of such a conference");
                conferences.Remove(r.Form["group_uuid"]);
                return Ok();
            }
        });

        // A base64 message to every other member of a conference the sender is in, or to one account.
        rest.Route("POST", "php/ConferenceMessage", true, r =>
        {
            var f = r.Form;
            string to = f.GetValueOrDefault("group_uuid", "");
            string frame = Encoding.UTF8.GetString(Convert.FromBase64String(f.GetValueOrDefault("message", "")));
            IEnumerable<string> recipients;
            lock (conferences)
            {
                if (conferences.TryGetValue(to, out var conf))
                    recipients = IsMember(conf, r.User)
                        ? conf["members"]!.AsArray().Select(m => Store.Str(m!.AsObject(), "cylanex_id")).Where(id => id != r.User).ToList()
                        : null;
                else
                    recipients = store.ById(to) != null ? new List<string> { to } : null;
            }
            if (recipients == null)
                return (403, new JsonObject { ["response"] = new JsonObject { ["status"] = "error", ["message"] = "not a member or account" } });
            foreach (string id in recipients) MessageRoutes.Keep(id, r.User, frame);
            return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "ok" } });
        });
    }
}
