using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend;

/// <summary>The company directory, phone presence, self-edited profile and photo, and secondary SIP accounts.</summary>
public static class ContactsRoutes
{
    private static readonly ConcurrentDictionary<string, List<JsonObject>> secondary = new();
    // Uploaded photos by their path under the web root, which becomes the account's "headimage".
    private static readonly ConcurrentDictionary<string, byte[]> photos = new();
    private static int nextAccountId, nextPhoto;

    private static JsonObject Ok(JsonObject o = null) { o ??= new JsonObject(); o["status"] = "ok"; return o; }
    private static (int, JsonNode) Error(string message) => (200, new JsonObject { ["status"] = "error", ["message"] = message });
    private static readonly string[] SecondaryFields = { "phone", "sip_authid", "sip_passwd", "sip_realm", "host", "transport", "port" };

    public static void Add(RestServer rest, Store store)
    {
        rest.Route("GET", @"php/CompanyDirectoryByCylanexId2/(\w+)/0", true, r =>
        {
            var me = store.ById(r.Path.Groups[1].Value);
            if (me == null)
                return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "error" } });
            string org = Store.Str(me, "org_id", "1");
            var users = new JsonArray();
            foreach (var a in store.Colleagues(me))
                users.Add(new JsonObject
                {
                    ["id"] = store.ContactId(a),
                    ["firstname"] = Store.Str(a, "firstname"),
                    ["lastname"] = Store.Str(a, "lastname"),
                    ["displayname"] = Store.Str(a, "displayname"),
                    ["userid"] = Store.Str(a, "cylanex_id"),
                    ["department"] = Store.Str(a, "department"),
                    ["headimage"] = Store.Str(a, "headimage"),
                    ["title"] = Store.Str(a, "title"),
                    ["group_id"] = store.GroupId(a),
                    ["contactinfo"] = new JsonObject
                    {
                        ["Email"] = new JsonArray(new JsonObject { ["emailLabel"] = "email", ["emailAddress"] = Store.Str(a, "email") }),
                        ["Phone"] = new JsonArray(
                            new JsonObject { ["phoneLabel"] = "ext", ["phoneNumber"] = Store.Str(a, "ext") },
                            new JsonObject { ["phoneLabel"] = "mobile", ["phoneNumber"] = Store.Str(a, "phone") }),
                    },
                });
            var groups = new JsonArray();
            var usergroups = new JsonArray();
            foreach (var g in store.Groups.Where(g => Store.Str(g, "org_id", "1") == org))
            {
                var group = g.DeepClone().AsObject();
                group.Remove("members");
                group.Remove("org_id");
                groups.Add(group);
                foreach (var member in g["members"]?.AsArray() ?? new JsonArray())
                    if (store.ById(member!.ToString()) is JsonObject m)
                        usergroups.Add(new JsonObject { ["user_id"] = store.ContactId(m), ["group_id"] = Store.Str(g, "id") });
            }
            return (200, new JsonObject { ["response"] = new JsonObject
            {
                ["status"] = "ok",
                ["organization"] = new JsonObject { ["id"] = org, ["name"] = Store.Str(me, "org_name") },
                ["users"] = users,
                ["groups"] = groups,
                ["devices"] = new JsonArray(),
                ["usergroups"] = usergroups,
            } });
        });

        // The app is online on an account that holds a token; desk phones are set in the account ("hardphone1_status").
        rest.Route("GET", @"php/GetOrgPhoneStatus/(\w+)/0", true, r =>
        {
            var me = store.ById(r.Path.Groups[1].Value);
            if (me == null)
                return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "error" } });
            var endpoints = new JsonArray();
            foreach (var a in store.Colleagues(me))
                endpoints.Add(new JsonObject
                {
                    ["user_id"] = store.ContactId(a),
                    ["mobile1_status"] = store.LoggedIn(Store.Str(a, "cylanex_id")) ? "online" : "offline",
                    ["hardphone1_status"] = Store.Str(a, "hardphone1_status", "offline"),
                });
            return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "ok", ["endpoints"] = endpoints } });
        });

        rest.Route("POST", "php/UpdateUserInfoBySelf", true, r =>
        {
            if (r.Form.GetValueOrDefault("cylanex_id") != r.User) return Error("not your account");
            var a = store.ById(r.User);
            foreach (var (field, key) in new[] { ("firstname", "firstname"), ("lastname", "lastname"), ("email", "email"),
                         ("mobile", "phone"), ("acfp_phone", "acfp_phone"), ("acfp_flag", "acfp_flag") })
                if (r.Form.TryGetValue(field, out var value)) a[key] = value;
            return (200, Ok());
        });

        // Multipart without a token: "cylanex_id" and the image in "myfile"; the app compares the reply text.
        rest.Raw("POST", "php/UpdateHeadImage", false, r =>
        {
            var parts = RestServer.Parts(r.Data);
            var a = parts.TryGetValue("cylanex_id", out var id) ? store.ById(Encoding.UTF8.GetString(id.Data)) : null;
            var file = parts.GetValueOrDefault("myfile");
            bool ok = a != null && file.File != null && file.Data.Length > 0;
            if (ok)
            {
                string path = "headimages/" + Store.Str(a, "cylanex_id") + "/" + Interlocked.Increment(ref nextPhoto) + Path.GetExtension(file.File);
                photos[path] = file.Data;
                a["headimage"] = path;
            }
            return (200, new RawReply(Encoding.UTF8.GetBytes(ok ? "\nfile upload successful\uFF01" : "\nfile upload failed"), "text/plain; charset=utf-8"));
        });

        rest.Raw("GET", @"headimages/\w+/\w+(\.\w+)?", false, r =>
            photos.TryGetValue(r.Path.Value, out var data) ? (200, new RawReply(data)) : (404, null));

        rest.Route("POST", "newphp/rest/app/token/user/addUserSecondary", true, r =>
        {
            var list = secondary.GetOrAdd(r.User, _ => new List<JsonObject>());
            lock (list)
            {
                if (list.Any(s => Store.Str(s, "phone") == r.Form.GetValueOrDefault("phone"))) return Error("account exists");
                string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                var item = new JsonObject { ["primary_cylanex_id"] = r.User, ["account_id"] = Interlocked.Increment(ref nextAccountId).ToString() };
                foreach (var f in SecondaryFields) item[f] = r.Form.GetValueOrDefault(f, "");
                item["create_time"] = now;
                item["update_time"] = now;
                list.Add(item);
            }
            return (200, Ok());
        });

        rest.Route("POST", "newphp/rest/app/token/user/updateUserSecondary", true, r =>
        {
            var item = Find(r);
            if (item == null) return Error("no such account");
            foreach (var f in SecondaryFields) item[f] = r.Form.GetValueOrDefault(f, "");
            item["update_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return (200, Ok());
        });

        rest.Route("POST", "newphp/rest/app/token/user/deleteUserSecondary", true, r =>
        {
            var item = Find(r);
            if (item == null) return Error("no such account");
            var list = secondary[r.User];
            lock (list) list.Remove(item);
            return (200, Ok());
        });

        rest.Route("POST", "newphp/rest/app/token/user/getUserSecondaryList", true, r =>
        {
            if (r.Form.GetValueOrDefault("primary_cylanex_id") != r.User) return Error("not your account");
            var list = secondary.GetOrAdd(r.User, _ => new List<JsonObject>());
            lock (list) return (200, Ok(new JsonObject { ["results"] = new JsonArray(list.Select(s => (JsonNode)s.DeepClone()).ToArray()) }));
        });
    }

    /// <summary>The caller's secondary account named by primary_cylanex_id and phone.</summary>
    private static JsonObject Find(Request r)
    {
        if (r.Form.GetValueOrDefault("primary_cylanex_id") != r.User || !secondary.TryGetValue(r.User, out var list)) return null;
        lock (list) return list.FirstOrDefault(s => Store.Str(s, "phone") == r.Form.GetValueOrDefault("phone"));
    }
}
