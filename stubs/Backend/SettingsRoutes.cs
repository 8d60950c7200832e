using System.Text.Json.Nodes;

namespace Backend;

/// <summary>Call-centre projects, their queues and queue members; auto-call projects; the blacklist; the power dialer's SIP account ("power_dialer_sip").</summary>
public static class SettingsRoutes
{
    private static readonly object gate = new();
    private static readonly List<JsonObject> projects = new();
    private static readonly List<JsonObject> queues = new();
    // Queue members: queue id -> cylanex id -> { status, force_acfp }.
    private static readonly Dictionary<string, Dictionary<string, JsonObject>> members = new();
    // Auto-call switched on (1) or off (0) per "cylanex id/project id".
    private static readonly Dictionary<string, int> autoCalls = new();
    private static int nextId = 100;

    private static readonly string[] QueueFields =
        { "queue_name", "queue_strategy", "call_ring_timeout", "max_wait_users", "max_wait_time", "re_answer_response_time", "record" };

    private static (int, JsonNode) Code(int code) => (200, new JsonObject { ["status"] = code == 1 ? "ok" : "error", ["code"] = code });

    private static string Org(Store store, string id) => Store.Str(store.ById(id) ?? new JsonObject(), "org_id", "1");

    private static JsonObject Project(string id) => projects.FirstOrDefault(p => Store.Str(p, "project_id") == id);
    private static JsonObject Queue(string id) => queues.FirstOrDefault(q => Store.Str(q, "queue_id") == id);

    public static void Add(RestServer rest, Store store)
    {
        rest.Route("GET", @"php/AllCallQueueProject/(\w+)/0", true, r =>
        {
            lock (gate)
                return (200, new JsonObject { ["status"] = "ok", ["callCenterProjects"] = new JsonArray(projects
                    .Where(p => Store.Str(p, "org_id") == Org(store, r.Path.Groups[1].Value)).Select(p => p.DeepClone()).ToArray()) });
        });

        rest.Route("POST", "php/AddCallQueueProject", true, r =>
        {
            string org = Org(store, r.Form.GetValueOrDefault("cylanex_id", "")), name = r.Form.GetValueOrDefault("name", "");
            lock (gate)
            {
                if (name == "") return Code(2);
                if (projects.Any(p => Store.Str(p, "org_id") == org && Store.Str(p, "name") == name)) return Code(3);
                projects.Add(new JsonObject { ["org_id"] = org, ["name"] = name, ["desc"] = r.Form.GetValueOrDefault("desc", ""),
                    ["project_id"] = (++nextId).ToString() });
            }
            return Code(1);
        });

        rest.Route("POST", "php/UpdateCallQueueProject", true, r =>
        {
            string name = r.Form.GetValueOrDefault("name", "");
            lock (gate)
            {
                var p = Project(r.Form.GetValueOrDefault("project_id", ""));
                if (p == null) return Code(4);
                if (projects.Any(o => o != p && Store.Str(o, "org_id") == Store.Str(p, "org_id") && Store.Str(o, "name") == name)) return Code(3);
                p["name"] = name;
                p["desc"] = r.Form.GetValueOrDefault("desc", "");
            }
            return Code(1);
        });

        rest.Route("POST", "php/RemoveCallQueueProject", true, r =>
        {
            lock (gate)
            {
                var p = Project(r.Form.GetValueOrDefault("project_id", ""));
                if (p == null) return Code(2);
                projects.Remove(p);
                foreach (var q in queues.Where(q => Store.Str(q, "project_id") == Store.Str(p, "project_id")).ToList())
                {
                    queues.Remove(q);
                    members.Remove(Store.Str(q, "queue_id"));
                }
            }
            return Code(1);
        });

        rest.Route("GET", @"php/QueueListWithCylanexIDAndProjectID/(\w+)/(\w+)", true, r =>
        {
            lock (gate)
                return (200, new JsonObject { ["status"] = "ok", ["queueList"] = new JsonArray(queues
                    .Where(q => Store.Str(q, "project_id") == r.Path.Groups[2].Value).Select(q => q.DeepClone()).ToArray()) });
        });

        rest.Route("POST", "php/CreateCallQueue", true, r =>
        {
            lock (gate)
            {
                var p = Project(r.Form.GetValueOrDefault("project_id", ""));
                if (p == null || r.Form.GetValueOrDefault("queue_name", "") == "") return Code(2);
                string id = (++nextId).ToString();
                var q = new JsonObject
                {
                    ["project_id"] = Store.Str(p, "project_id"), ["org_id"] = Store.Str(p, "org_id"), ["queue_number"] = "6" + id,
                    ["prompt_tone_interval"] = "0", ["crm_project_id"] = "0", ["status"] = "ok", ["queue_id"] = id,
                };
                foreach (string f in QueueFields) q[f] = r.Form.GetValueOrDefault(f, "");
                queues.Add(q);
                members[id] = new Dictionary<string, JsonObject>();
            }
            return Code(1);
        });

        rest.Route("POST", "php/UpdateCallQueue", true, r =>
        {
            lock (gate)
            {
                var q = Queue(r.Form.GetValueOrDefault("queue_id", ""));
                if (q == null) return Code(2);
                foreach (string f in QueueFields) q[f] = r.Form.GetValueOrDefault(f, "");
            }
            return Code(1);
        });

        rest.Route("POST", "php/DeleteCallQueue", true, r =>
        {
            lock (gate)
            {
                var q = Queue(r.Form.GetValueOrDefault("queue_id", ""));
                if (q == null) return Code(2);
                queues.Remove(q);
                members.Remove(Store.Str(q, "queue_id"));
            }
            return Code(1);
        });

        rest.Route("POST", "php/GetQueueMembers", true, r =>
        {
            lock (gate)
            {
                if (!members.TryGetValue(r.Form.GetValueOrDefault("queue_id", ""), out var m))
                    return (200, new JsonObject { ["status"] = "error" });
                return (200, new JsonObject { ["status"] = "ok", ["queueMembers"] = new JsonArray(m.Select(x =>
                    (JsonNode)new JsonObject { ["cylanex_id"] = x.Key, ["status"] = Store.Str(x.Value, "status") }).ToArray()) });
            }
        });

        rest.Route("POST", "php/(Add|Delete)MembersToCallQueue", true, r =>
        {
            string[] ids = r.Form.GetValueOrDefault("add_cylanex_ids", "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            lock (gate)
            {
                if (!members.TryGetValue(r.Form.GetValueOrDefault("queue_id", ""), out var m) || ids.Length == 0 || ids.Any(id => store.ById(id) == null))
                    return Code(2);
                foreach (string id in ids)
                    if (r.Path.Groups[1].Value == "Delete") m.Remove(id);
                    else m.TryAdd(id, new JsonObject { ["status"] = "Logged Out", ["force_acfp"] = "0" });
            }
            return Code(1);
        });

        rest.Route("GET", @"php/CallQueueList/(\w+)/0", true, r =>
        {
            string user = r.Path.Groups[1].Value;
            var lists = new JsonArray();
            lock (gate)
                foreach (var p in projects)
                {
                    var mine = queues.Where(q => Store.Str(q, "project_id") == Store.Str(p, "project_id") && members[Store.Str(q, "queue_id")].ContainsKey(user)).ToList();
                    if (mine.Count == 0) continue;
                    lists.Add(new JsonObject
                    {
                        ["project_id"] = Store.Str(p, "project_id"),
                        ["project_name"] = Store.Str(p, "name"),
                        ["call_queue"] = new JsonArray(mine.Select(q => (JsonNode)new JsonObject
                        {
                            ["queue_id"] = Store.Str(q, "queue_id"), ["queue_name"] = Store.Str(q, "queue_name"), ["org_id"] = Store.Str(q, "org_id"),
                            ["queue_number"] = Store.Str(q, "queue_number"),
                            ["force_acfp"] = Store.Str(members[Store.Str(q, "queue_id")][user], "force_acfp"),
                            ["status"] = Store.Str(members[Store.Str(q, "queue_id")][user], "status"),
                        }).ToArray()),
                    });
                }
            return (200, new JsonObject { ["status"] = "ok", ["call_queue_lists"] = lists });
        });

        rest.Route("POST", "php/UpdateCallQueueStatus", true, r =>
        {
            string user = r.Form.GetValueOrDefault("cylanex_id", ""), force = r.Form.GetValueOrDefault("force_acfp", "0");
            lock (gate)
            {
                if (!members.TryGetValue(r.Form.GetValueOrDefault("queue_id", ""), out var m) || !m.TryGetValue(user, out var member))
                    return Code(2);
                // Calls are forwarded to the agent's transfer phone only if one is set.
                if (force == "1" && Store.Str(store.ById(user), "acfp_phone") == "") return Code(4);
                if (!store.LoggedIn(user)) return Code(5);
                member["status"] = r.Form.GetValueOrDefault("status", "");
                member["force_acfp"] = force;
            }
            return Code(1);
        });

        rest.Route("GET", @"php/GetAutoCallPhonesList/(\w+)/0", true, r =>
        {
            var account = store.ById(r.Path.Groups[1].Value);
            if (account == null) return Code(2);
            var datas = new JsonArray();
            lock (gate)
                foreach (var p in account["autocall_projects"]?.AsArray() ?? new JsonArray())
                {
                    var project = p!.DeepClone().AsObject();
                    var customers = project["customers_list"];
                    project.Remove("customers_list");
                    project["org_id"] = int.Parse(Store.Str(account, "org_id", "1"));
                    if (autoCalls.TryGetValue(Store.Str(account, "cylanex_id") + "/" + Store.Str(project, "id"), out int on)) project["is_auto_call"] = on;
                    datas.Add(new JsonObject { ["project"] = project, ["customers_list"] = customers?.DeepClone() ?? new JsonArray() });
                }
            return (200, new JsonObject { ["status"] = "ok", ["code"] = "1", ["datas"] = datas });
        });

        rest.Route("POST", "php/processAutoCallStatus", true, r =>
        {
            string user = r.Form.GetValueOrDefault("cylanex_id", ""), type = r.Form.GetValueOrDefault("type", "");
            var account = store.ById(user);
            if (account == null || (type != "open" && type != "close")) return Code(2);
            lock (gate)
            {
                if (r.Form.TryGetValue("phone_book_id", out var book))
                {
                    var project = (account["autocall_projects"]?.AsArray() ?? new JsonArray()).FirstOrDefault(p => Store.Str(p!.AsObject(), "id") == book);
                    if (project == null) return Code(2);
                    autoCalls[user + "/" + book] = type == "open" ? 1 : 0;
                }
                return (200, new JsonObject { ["status"] = "ok", ["auto_call_status"] = type });
            }
        });

        rest.Route("GET", @"php/GetBlackList/1/(\w+)", true, r =>
        {
            var account = store.Accounts.FirstOrDefault(a => store.ContactId(a) == r.Path.Groups[1].Value);
            if (account == null) return (200, new JsonObject { ["status"] = "error" });
            return (200, new JsonObject { ["status"] = "ok", ["results"] = new JsonArray((account["blacklist"]?.AsArray() ?? new JsonArray())
                .Select(n => (JsonNode)new JsonObject { ["phone_number"] = n!.ToString() }).ToArray()) });
        });

        rest.Route("GET", "newphp/rest/app/token/powerDialer/getUserPowerDialerPhoneConfig", true, r =>
        {
            var sip = store.ById(r.User)?["power_dialer_sip"];
            if (sip == null) return (200, new JsonObject { ["status"] = "error", ["message"] = "no power dialer account" });
            return (200, new JsonObject { ["status"] = "ok", ["results"] = sip.DeepClone() });
        });
    }
}
