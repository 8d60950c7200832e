using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend;

/// <summary>Power dialer customers and CDRs, the CRM's contacts and tickets, server call recordings, voicemail,
/// call-centre agents ("agent_queues": queue numbers, "cc_queues": the org's queue names) and queues ("cc_queue_info"),
/// the NAT type of a callee's client ("nat_type") and the incoming-call page ("bomb_screen_baseurl").
/// As no call reaches the stand-in, a recording or voicemail file is silence of its length.</summary>
public static class CallRoutes
{
    private const string Dialer = "newphp/rest/app/token/powerDialer/";
    // Dialer customers per account (from "customers"), each with "assigned" and "already_call_times".
    private static readonly ConcurrentDictionary<string, List<JsonObject>> customers = new();
    private static readonly ConcurrentDictionary<string, List<JsonObject>> cdrs = new();
    // CRM contacts and tickets by phone number.
    private static readonly ConcurrentDictionary<string, JsonObject> crmContacts = new();
    private static readonly ConcurrentDictionary<string, List<JsonObject>> crmTickets = new();
    private static int nextTicket = 100;
    // Recordings by call id; a recording without "record_ms" is still running.
    private static readonly ConcurrentDictionary<string, List<JsonObject>> recordings = new();
    // Call-centre agent status per account as its client set it (1 available, 2 break, 3 logged out).
    private static readonly ConcurrentDictionary<string, int> agentStatus = new();

    private static (int, JsonNode) Status(string status, string message = null) =>
        (200, new JsonObject { ["status"] = status, ["message"] = message });

    private static List<JsonObject> Customers(Store store, string user) => customers.GetOrAdd(user, id =>
        (store.ById(id)?["customers"]?.AsArray() ?? new JsonArray()).Select(c => c!.DeepClone().AsObject()).ToList());

    private static JsonObject Task(Store store, JsonObject account, List<JsonObject> list, JsonObject c) => new()
    {
        ["id"] = list.IndexOf(c) + 1,
        ["org_id"] = int.Parse(Store.Str(account, "org_id", "1")),
        ["group_id"] = int.Parse(store.GroupId(account)),
        ["user_id"] = int.Parse(store.ContactId(account)),
        ["company_name"] = Store.Str(c, "company_name"),
        ["name"] = Store.Str(c, "name"),
        ["position"] = Store.Str(c, "position"),
        ["phone_number"] = Store.Str(c, "phone_number"),
        ["user_level"] = int.Parse(Store.Str(c, "user_level", "0")),
        ["already_call_times"] = int.Parse(Store.Str(c, "already_call_times", "0")),
    };

    private static JsonObject Json(Request r) => JsonNode.Parse(r.Body)!.AsObject();

    /// <summary>A WAV file (8 kHz, 16-bit mono PCM) of silence lasting the given milliseconds.</summary>
    private static RawReply Wav(long ms)
    {
        int size = (int)(ms * 16);
        var wav = new MemoryStream();
        var w = new BinaryWriter(wav);
        w.Write("RIFF"u8); w.Write(36 + size); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(size); w.Write(new byte[size]);
        return new RawReply(wav.ToArray(), "audio/wav");
    }

    /// <summary>The account's own calls and those placed to it, each with its caller as from_user.</summary>
    private static IEnumerable<(string From, JsonObject Call)> Calls(Store store, string user) =>
        store.Accounts.SelectMany(a => (a["calls"]?.AsArray() ?? new JsonArray())
            .Select(c => (Store.Str(a, "cylanex_id"), c!.AsObject())))
            .Where(x => x.Item1 == user || Store.Str(x.Item2, "to_user") == user);

    public static void Add(RestServer rest, Store store)
    {
        rest.Route("POST", Dialer + "getCallTaskList", true, r =>
        {
            var account = store.ById(r.User);
            var list = Customers(store, r.User);
            lock (list)
                return (200, new JsonObject { ["status"] = "ok", ["results"] = new JsonArray(
                    list.Where(c => Store.Str(c, "assigned") == "true").Select(c => (JsonNode)Task(store, account, list, c)).ToArray()) });
        });

        rest.Route("POST", Dialer + "ObtainCustomer", true, r =>
        {
            int count = int.Parse(Store.Str(Json(r), "obtain_count", "0"));
            var account = store.ById(r.User);
            var list = Customers(store, r.User);
            lock (list)
            {
                var taken = list.Where(c => Store.Str(c, "assigned") != "true").Take(count).ToList();
                if (taken.Count == 0) return Status("error", "no customers left");
                taken.ForEach(c => c["assigned"] = "true");
                return (200, new JsonObject { ["status"] = "ok", ["message"] = "", ["results"] = new JsonArray(
                    taken.Select(c => (JsonNode)Task(store, account, list, c)).ToArray()) });
            }
        });

        rest.Route("POST", Dialer + "freeCustomer", true, r =>
        {
            string phone = Store.Str(Json(r), "phone_number");
            var list = Customers(store, r.User);
            lock (list)
            {
                var c = list.FirstOrDefault(x => Store.Str(x, "phone_number") == phone && Store.Str(x, "assigned") == "true");
                if (c == null) return Status("error", "not assigned");
                c["assigned"] = "false";
            }
            return Status("ok");
        });

        rest.Route("POST", Dialer + "uploadCallCdr", true, r =>
        {
            var cdr = Json(r);
            cdrs.GetOrAdd(r.User, _ => new List<JsonObject>()).Add(cdr);
            var list = Customers(store, r.User);
            lock (list)
                foreach (var c in list.Where(x => Store.Str(x, "phone_number") == Store.Str(cdr, "called_number")))
                    c["already_call_times"] = int.Parse(Store.Str(c, "already_call_times", "0")) + 1;
            return Status("ok");
        });

        rest.Route("POST", "newphp/rest/app/token/hubspot/getContactAndTickets", true, r =>
        {
            string phone = Store.Str(Json(r), "phone");
            var contact = new JsonArray();
            if (crmContacts.TryGetValue(phone, out var c))
                contact.Add(new JsonObject { ["properties"] = c.DeepClone() });
            var tickets = crmTickets.GetValueOrDefault(phone) ?? new List<JsonObject>();
            lock (tickets)
                return (200, new JsonObject { ["status"] = "ok", ["results"] = new JsonObject
                {
                    ["contact"] = contact,
                    ["tickets"] = new JsonArray(tickets.Select(t => t.DeepClone()).ToArray()),
                } });
        });

        rest.Route("POST", "newphp/rest/app/token/hubspot/createContact", true, r =>
        {
            var body = Json(r);
            string phone = Store.Str(body, "phone");
            if (phone == "") return Status("error", "phone required");
            crmContacts[phone] = new JsonObject
            {
                ["firstname"] = Store.Str(body, "firstname"),
                ["lastname"] = Store.Str(body, "lastname"),
                ["email"] = Store.Str(body, "email"),
                ["company"] = Store.Str(body, "company"),
                ["website"] = Store.Str(body, "website"),
            };
            return Status("ok");
        });

        rest.Route("POST", "newphp/rest/app/token/crm/createTickets", true, r =>
        {
            var body = Json(r);
            string phone = Store.Str(body, "phone");
            if (phone == "") return Status("error", "phone required");
            var tickets = crmTickets.GetOrAdd(phone, _ => new List<JsonObject>());
            lock (tickets)
                tickets.Add(new JsonObject
                {
                    ["id"] = Interlocked.Increment(ref nextTicket),
                    ["properties"] = new JsonObject
                    {
                        ["subject"] = Store.Str(body, "company") + " / " + Store.Str(body, "name"),
                        ["content"] = Store.Str(body, "message"),
                        ["createdate"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        ["hs_ticket_priority"] = Store.Str(body, "priority"),
                    },
                });
            return Status("ok");
        });

        rest.Route("POST", "rest/call/toggle/", true, r =>
        {
            string callId = r.Form.GetValueOrDefault("callid", "");
            if (!Calls(store, r.User).Any(x => Store.Str(x.Call, "call_id") == callId))
                return (404, new JsonObject { ["status"] = "error", ["message"] = "no such call" });
            var list = recordings.GetOrAdd(callId, _ => new List<JsonObject>());
            lock (list)
            {
                var running = list.FirstOrDefault(x => x["record_ms"] == null);
                switch (r.Form.GetValueOrDefault("action"))
                {
                    case "record_start" when running == null:
                        list.Add(new JsonObject { ["uuid"] = Guid.NewGuid().ToString(), ["insert_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            ["started"] = DateTime.UtcNow.Ticks });
                        break;
                    case "record_stop" when running != null:
                        running["record_ms"] = (DateTime.UtcNow.Ticks - (long)running["started"]!) / TimeSpan.TicksPerMillisecond;
                        running["uri"] = store.BaseUrl + "recordings/" + running["uuid"] + ".wav";
                        break;
                    default:
                        return (400, new JsonObject { ["status"] = "error", ["message"] = "bad action" });
                }
            }
            return Status("ok");
        });

        rest.Route("GET", "rest/call/all/recording/", true, r =>
            (200, new JsonArray(Calls(store, r.User).Select(x => (JsonNode)new JsonObject
            {
                ["from_user"] = x.From,
                ["call_id"] = Store.Str(x.Call, "call_id"),
                ["record_count"] = recordings.GetValueOrDefault(Store.Str(x.Call, "call_id"))?.Count(x => x["record_ms"] != null) ?? 0,
                ["direction"] = Store.Str(x.Call, "direction"),
                ["to_user"] = Store.Str(x.Call, "to_user"),
                ["answer_time"] = Store.Str(x.Call, "answer_time"),
            }).ToArray())));

        rest.Route("GET", @"rest/call/([\w-]+)/recording/", true, r =>
        {
            var call = Calls(store, r.User).FirstOrDefault(x => Store.Str(x.Call, "call_id") == r.Path.Groups[1].Value).Call;
            if (call == null) return (404, new JsonObject { ["status"] = "error", ["message"] = "no such call" });
            var list = recordings.GetValueOrDefault(Store.Str(call, "call_id")) ?? new List<JsonObject>();
            lock (list)
                return (200, new JsonArray(list.Where(x => x["record_ms"] != null).Select(x => (JsonNode)new JsonObject
                {
                    ["insert_time"] = x["insert_time"]!.ToString(),
                    ["uri"] = x["uri"]!.ToString(),
                    ["record_ms"] = x["record_ms"]!.ToString(),
                    ["uuid"] = x["uuid"]!.ToString(),
                    ["answer_time"] = Store.Str(call, "answer_time"),
                }).ToArray()));
        });

        rest.Route("GET", "rest/voicemail/", true, r =>
        {
            var account = store.ById(r.User);
            var all = (account["voicemails"]?.AsArray() ?? new JsonArray()).Select(v => v!.AsObject()).ToList();
            // The query string is not part of the matched path; the client always asks for the first page.
            var items = all.Select(v => (JsonNode)new JsonObject
            {
                ["duration"] = long.Parse(Store.Str(v, "duration", "0")),
                ["id"] = long.Parse(Store.Str(v, "id")),
                ["mark_read"] = Store.Str(v, "mark_read") == "true",
                ["caller"] = Store.Str(v, "caller"),
                ["org_id"] = long.Parse(Store.Str(account, "org_id", "1")),
                ["vm_file"] = Store.Str(v, "vm_file"),
                ["called"] = r.User,
                ["cylanex_id"] = r.User,
                ["user_id"] = long.Parse(store.ContactId(account)),
                ["create_time"] = Store.Str(v, "create_time"),
            }).ToArray();
            return (200, new JsonObject { ["status"] = "ok", ["response"] = new JsonObject { ["data"] = new JsonObject
            {
                ["paging"] = new JsonObject { ["count"] = items.Length, ["offset"] = 0, ["pagesize"] = 1000, ["total"] = items.Length },
                ["items"] = new JsonArray(items),
            } } });
        });

        // A recording's uri, fetched without a token.
        rest.Raw("GET", @"recordings/([\w-]+)\.wav", false, r =>
        {
            var done = recordings.Values.SelectMany(list => { lock (list) return list.ToList(); })
                .FirstOrDefault(x => Store.Str(x, "uuid") == r.Path.Groups[1].Value && x["record_ms"] != null);
            return done == null ? (404, null) : (200, Wav((long)done["record_ms"]!));
        });

        rest.Raw("GET", @"rest/voicemail/(\d+)/", true, r =>
        {
            var vm = (store.ById(r.User)["voicemails"]?.AsArray() ?? new JsonArray()).FirstOrDefault(v => Store.Str(v!.AsObject(), "id") == r.Path.Groups[1].Value);
            return vm == null ? (404, null) : (200, Wav(long.Parse(Store.Str(vm.AsObject(), "duration", "0")) * 1000));
        });

        rest.Route("GET", @"rest/useragent/([^/]+)/nat/", true, r =>
        {
            var callee = store.ByAnyIdentifier(r.Path.Groups[1].Value);
            return callee?["nat_type"] == null ? (404, new JsonObject { ["status"] = "error", ["message"] = "no NAT type known" })
                : (200, new JsonObject { ["nat_type"] = int.Parse(Store.Str(callee, "nat_type")) });
        });

        // The incoming-call page: "url" is base64 of the account's bomb_screen_baseurl and the caller's number; the token
        // comes in the query, as a browser opens it. Shows the caller from the directory or the CRM.
        rest.Raw("GET", "newphp/+site/loginForApp", false, r =>
        {
            var account = store.ById(store.Check(r.Form.GetValueOrDefault("token")) ?? "");
            string url = Encoding.UTF8.GetString(Convert.FromBase64String(r.Form.GetValueOrDefault("url", "").Replace(' ', '+')));
            string baseUrl = account == null ? "" : Store.Str(account, "bomb_screen_baseurl");
            if (baseUrl == "" || !url.StartsWith(baseUrl)) return (403, null);
            string number = url.Substring(baseUrl.Length);
            var colleague = store.Colleagues(account).FirstOrDefault(a => new[] { "cylanex_id", "phone", "ext" }.Any(k => Store.Str(a, k) == number));
            var crm = crmContacts.GetValueOrDefault(number);
            string name = colleague != null ? (Store.Str(colleague, "firstname") + " " + Store.Str(colleague, "lastname")).Trim()
                : crm != null ? (Store.Str(crm, "firstname") + " " + Store.Str(crm, "lastname")).Trim() : "";
            string company = colleague != null ? Store.Str(colleague, "org_name") : crm != null ? Store.Str(crm, "company") : "";
            string page = $"<html><body><h1>{WebUtility.HtmlEncode(number)}</h1><p>{WebUtility.HtmlEncode(name)}</p><p>{WebUtility.HtmlEncode(company)}</p></body></html>";
            return (200, new RawReply(Encoding.UTF8.GetBytes(page), "text/html; charset=utf-8"));
        });

        rest.Route("GET", "rest/weeecc/", true, r =>
            (200, new JsonObject { ["status"] = agentStatus.GetValueOrDefault(r.User, 3).ToString() }));

        // status 1-4 sets the caller's agent status; 9 lists the org's agents (queue n is queuenames[n-1]).
        rest.Route("POST", "rest/weeecc/", true, r =>
        {
            var account = store.ById(r.User);
            int status = int.Parse(r.Form.GetValueOrDefault("status", "0"));
            if (status == 9)
                return (200, new JsonObject
                {
                    ["agents"] = new JsonArray(store.Colleagues(account).Where(a => a["agent_queues"] != null).Select(a => (JsonNode)new JsonObject
                    {
                        ["name"] = (Store.Str(a, "firstname") + " " + Store.Str(a, "lastname")).Trim(),
                        ["status"] = agentStatus.GetValueOrDefault(Store.Str(a, "cylanex_id"), 3),
                        ["state"] = 1,
                        ["easiioid"] = Store.Str(a, "cylanex_id"),
                        ["ext"] = Store.Str(a, "ext"),
                        ["queues"] = a["agent_queues"]!.DeepClone(),
                    }).ToArray()),
                    ["queuenames"] = account["cc_queues"]?.DeepClone() ?? new JsonArray(),
                });
            if (status < 1 || status > 4) return (400, new JsonObject { ["status"] = "error", ["message"] = "bad status" });
            agentStatus[r.User] = status;
            return Status("ok");
        });

        // A queue's waiting callers and agents, asked by the incoming-call screen without a token.
        rest.Route("GET", @"rest/eccc/q/(\w+)", false, r =>
        {
            string name = r.Path.Groups[1].Value;
            var owner = store.Accounts.FirstOrDefault(a => a["cc_queue_info"]?[name] != null);
            if (owner == null) return (404, new JsonObject { ["status"] = "error", ["message"] = "no such queue" });
            var q = owner["cc_queue_info"]![name]!.AsObject();
            var waiting = q["members"]?.AsArray() ?? new JsonArray();
            return (200, new JsonObject
            {
                ["members"] = waiting.Count == 0 ? new JsonObject() : waiting.DeepClone(),
                ["agents"] = new JsonArray(store.Colleagues(owner)
                    .Where(a => a["agent_queues"]?.AsArray().Any(n => n!.ToString() == Store.Str(q, "qnum")) == true)
                    .Select(a => (JsonNode)new JsonObject
                    {
                        ["status"] = agentStatus.GetValueOrDefault(Store.Str(a, "cylanex_id"), 3).ToString(),
                        ["cylanex_id"] = Store.Str(a, "cylanex_id"),
                        ["state"] = "1",
                        ["name"] = (Store.Str(a, "firstname") + " " + Store.Str(a, "lastname")).Trim(),
                        ["type"] = "agent",
                    }).ToArray()),
                ["org_id"] = Store.Str(owner, "org_id", "1"),
                ["qnum"] = Store.Str(q, "qnum"),
                ["display"] = Store.Str(q, "display"),
                ["strategy"] = Store.Str(q, "strategy"),
                ["max_wait_time"] = Store.Str(q, "max_wait_time"),
            });
        });
    }
}
