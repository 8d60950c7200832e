using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend;

/// <summary>
/// Meeting keys and meetings, temporary meeting users, alarm videos and their object store, monitor boxes,
/// remote-control devices, documents, the client release with its installer and the footer ("client_releases", "app_footer" in the accounts file). Raw files (documents, alarm video
/// objects) are served by a listener of its own on longer prefixes of the same port.
/// </summary>
public static class MeetingRoutes
{
    private const string Meeting = "newphp/rest/app/token/meeting/";
    private const string Monitor = "newphp/rest/app/token/monitor/";
    private const string Bucket = "alarm-videos";
    private static readonly object sync = new();
    private static readonly List<JsonObject> keys = new();
    private static readonly Dictionary<string, bool> handled = new();
    private static readonly Dictionary<string, (string Secret, DateTime Expiry, string User)> ossKeys = new();
    private static readonly List<(JsonObject Doc, string Folder, string Owner, byte[] Data)> documents = new();
    private static int nextId;

    private static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    private static (int, JsonNode) Ok(JsonObject o) { o["status"] = "ok"; return (200, o); }
    private static (int, JsonNode) Error(int code) => (200, new JsonObject { ["status"] = "error", ["code"] = code });
    private static string Random(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
    private static JsonObject Key(string meetingKey) => keys.FirstOrDefault(k => Store.Str(k, "meeting_key") == meetingKey);

    // The record of a key as the client reads it, without the meeting state kept beside it.
    private static JsonObject Public(JsonObject k)
    {
        var o = new JsonObject();
        foreach (var f in new[] { "id", "user_id", "org_id", "cylanex_id", "meeting_key", "desc", "priority", "create_time" }) o[f] = k[f]!.DeepClone();
        return o;
    }

    private static JsonObject File(string name) =>
        JsonNode.Parse(System.IO.File.ReadAllText(Environment.GetCommandLineArgs()[2]))![name] as JsonObject ?? new JsonObject();

    public static void Add(RestServer rest, Store store)
    {
        rest.Route("GET", Meeting + "getMeetingKeys", true, r =>
        {
            lock (sync) return Ok(new JsonObject { ["results"] = new JsonArray(keys.Where(k => Store.Str(k, "cylanex_id") == r.User).Select(k => (JsonNode)Public(k)).ToArray()) });
        });

        rest.Route("POST", Meeting + "createMeetingKey", true, r =>
        {
            var a = store.ById(r.User);
            lock (sync)
            {
                if (string.IsNullOrEmpty(r.Form.GetValueOrDefault("desc"))) return Error(3);
                if (keys.Count(k => Store.Str(k, "cylanex_id") == r.User) >= int.Parse(Store.Str(a, "max_meeting_keys", "3"))) return Error(2);
                int id = ++nextId;
                var k = new JsonObject
                {
                    ["id"] = id, ["user_id"] = Store.Str(a, "id", (store.Accounts.IndexOf(a) + 1).ToString()), ["org_id"] = Store.Str(a, "org_id", "1"),
                    ["cylanex_id"] = r.User, ["meeting_key"] = (800000000 + id).ToString(), ["desc"] = r.Form["desc"],
                    ["priority"] = r.Form.GetValueOrDefault("priority", "5"), ["create_time"] = Now(),
                    ["started"] = false, ["participants"] = new JsonArray(),
                };
                keys.Add(k);
                return Ok(new JsonObject { ["code"] = 1, ["results"] = Public(k) });
            }
        });

        rest.Route("POST", Meeting + "(update|delete)MeetingKey", true, r =>
        {
            lock (sync)
            {
                var k = Key(r.Form.GetValueOrDefault("meeting_key"));
                if (k == null || Store.Str(k, "cylanex_id") != r.User) return Error(3);
                if (r.Path.Groups[1].Value == "delete") { keys.Remove(k); return Ok(new JsonObject { ["code"] = 1 }); }
                k["desc"] = r.Form.GetValueOrDefault("desc");
                k["priority"] = r.Form.GetValueOrDefault("priority");
                return Ok(new JsonObject { ["code"] = 1, ["results"] = Public(k) });
            }
        });

        // A key not started yet has no host to dial.
        rest.Route("POST", Meeting + "getJoinMeetingInfo", true, r =>
        {
            lock (sync)
            {
                var k = Key(r.Form.GetValueOrDefault("meeting_key"));
                if (k == null) return Error(3);
                bool started = (bool)k["started"]!;
                string key = Store.Str(k, "meeting_key");
                return Ok(new JsonObject
                {
                    ["code"] = 1,
                    ["results"] = new JsonObject
                    {
                        ["origin_host"] = Store.Str(k, "cylanex_id"), ["join_host"] = started ? Store.Str(k, "cylanex_id") : "",
                        ["resolution"] = Store.Str(k, "resolution"), ["type"] = Store.Str(k, "type"), ["group_uuid"] = Store.Str(k, "group_uuid"),
                        ["participants"] = started ? k["participants"]!.DeepClone() : new JsonArray(),
                        ["extend_info"] = new JsonObject
                        {
                            ["meeting_use"] = Store.Str(k, "desc"), ["meeting_url"] = store.BaseUrl + "meeting/" + key,
                            ["invite_info"] = Store.Str(k, "desc") + " " + key + " " + store.BaseUrl + "meeting/" + key,
                        },
                    },
                });
            }
        });

        rest.Route("POST", Meeting + "getMeetingStatus", true, r =>
        {
            lock (sync)
            {
                var k = Key(r.Form.GetValueOrDefault("meeting_key"));
                return k == null ? Error(3) : Ok(new JsonObject { ["code"] = 1, ["meeting_status"] = (bool)k["started"]! ? 1 : 0 });
            }
        });

        // Only the owner starts and stops; a meeting started from one platform is stopped from it (codes 3, 5).
        rest.Route("POST", Meeting + "(start|stop)Meeting", true, r =>
        {
            lock (sync)
            {
                var k = Key(r.Form.GetValueOrDefault("meeting_key"));
                if (k == null || Store.Str(k, "cylanex_id") != r.User) return Error(2);
                bool start = r.Path.Groups[1].Value == "start";
                string platform = r.Form.GetValueOrDefault("platform", "");
                if ((bool)k["started"]! && Store.Str(k, "platform") != platform) return Error(start ? 3 : 5);
                k["started"] = start;
                k["platform"] = platform;
                k["participants"] = start ? new JsonArray(r.User) : new JsonArray();
                foreach (var f in new[] { "resolution", "type", "group_uuid" }) k[f] = start ? r.Form.GetValueOrDefault(f, "") : "";
                return Ok(new JsonObject { ["code"] = 1 });
            }
        });

        rest.Route("POST", Meeting + "updateJoinMeetingInfo", true, r =>
        {
            lock (sync)
            {
                var k = Key(r.Form.GetValueOrDefault("meeting_key"));
                string who = r.Form.GetValueOrDefault("cylanex_id", "");
                if (k == null || Store.Str(k, "cylanex_id") != r.User || !(bool)k["started"]!) return Error(2);
                var list = k["participants"]!.AsArray().Select(n => n!.ToString()).Where(p => p != who).ToList();
                if (r.Form.GetValueOrDefault("operate") == "join") list.Add(who);
                k["participants"] = new JsonArray(list.Select(p => (JsonNode)p).ToArray());
                return Ok(new JsonObject { ["code"] = 1 });
            }
        });

        // A guest account for a started meeting, outside every organisation.
        rest.Route("POST", "rest/app/basic/user/getTemporaryUser", false, r =>
        {
            JsonObject host;
            lock (sync)
            {
                var k = Key(r.Form.GetValueOrDefault("meeting_key"));
                if (k == null || !(bool)k["started"]!) return Error(3);
                host = store.ById(Store.Str(k, "cylanex_id"));
            }
            var guest = store.Create(new JsonObject
            {
                ["firstname"] = r.Form.GetValueOrDefault("name", "Guest"), ["org_name"] = "Guests", ["org_id"] = "0", ["sip_passwd"] = Random(8),
                ["sip_proxies"] = host["sip_proxies"]?.DeepClone(), ["codecs"] = host["codecs"]?.DeepClone(),
            });
            return Ok(new JsonObject { ["results"] = new JsonObject { ["cylanex_id"] = guest["cylanex_id"]!.DeepClone(), ["password"] = guest["password"]!.DeepClone() } });
        });

        // The account's alarm videos (from its "alarm_videos"), newest first, with the handled flag set by clients.
        rest.Route("POST", Monitor + "getAlarmInfo", true, r =>
        {
            var results = new JsonArray();
            var videos = store.ById(r.User)["alarm_videos"]?.AsArray().Reverse().Take(int.Parse(r.Form.GetValueOrDefault("limit", "20"))) ?? Enumerable.Empty<JsonNode>();
            foreach (var v in videos)
            {
                var o = v!.DeepClone().AsObject();
                o["video"]!.AsObject().Remove("data");
                lock (sync) o["is_handled"] = handled.GetValueOrDefault(Store.Str(o["video"]!.AsObject(), "upload_uuid")) ? 1 : 0;
                results.Add(o);
            }
            return Ok(new JsonObject { ["results"] = results });
        });

        rest.Route("POST", Monitor + "handleAlarmInfo", true, r =>
        {
            lock (sync) handled[r.Form.GetValueOrDefault("video_upload_uuid", "")] = r.Form.GetValueOrDefault("is_handled") == "1";
            return Ok(new JsonObject { ["code"] = 1 });
        });

        rest.Route("GET", "newphp/rest/app/token/oss/getOssAuth", true, r =>
        {
            string id = Random(8), secret = Random(16);
            var expiry = DateTime.UtcNow.AddHours(1);
            lock (sync) ossKeys[id] = (secret, expiry, r.User);
            return Ok(new JsonObject
            {
                ["expiration"] = new DateTimeOffset(expiry).ToUnixTimeSeconds(),
                ["auth"] = new JsonObject { ["endpoint"] = store.BaseUrl.TrimEnd('/'), ["accessKeyId"] = id, ["accessKeySecret"] = secret, ["bucketName"] = Bucket },
            });
        });

        rest.Route("POST", Monitor + "getMonitorBoxes", true, r =>
            Ok(new JsonObject { ["results"] = store.ById(r.User)["monitor_boxes"]?.DeepClone() ?? new JsonArray() }));

        rest.Route("GET", Monitor + "getRemoteControlAccount", true, r =>
            Ok(new JsonObject { ["results"] = new JsonObject { ["cylanex_ids"] = store.ById(r.User)["remote_control_ids"]?.DeepClone() ?? new JsonArray() } }));

        // Asks one of the account's remote-control devices to restart its app or system (no device is reached here).
        rest.Route("POST", Monitor + "remoteControlWatchPlus", true, r =>
        {
            string id = r.Form.GetValueOrDefault("cylanex_id", ""), type = r.Form.GetValueOrDefault("type", "");
            if (store.ById(r.User)["remote_control_ids"]?.AsArray().Any(n => n!.ToString() == id) != true)
                return (403, new JsonObject { ["status"] = "error", ["message"] = "not a device of this account" });
            if (type != "restart_app" && type != "restart_system") return Error(2);
            return Ok(new JsonObject { ["code"] = 1 });
        });

        rest.Route("GET", "php/GetAllDocuments/(\\w+)/0", true, r =>
        {
            var a = store.ById(r.Path.Groups[1].Value);
            if (a == null) return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "error" } });
            string org = Store.Str(a, "org_id", "1");
            var groups = store.Groups.Where(g => g["members"]?.AsArray().Any(m => m!.ToString() == Store.Str(a, "cylanex_id")) == true).ToList();
            lock (sync)
            {
                JsonArray Docs(string folder, string owner) => new(documents.Where(d => d.Folder == folder && d.Owner == owner).Select(d => d.Doc.DeepClone()).ToArray());
                return (200, new JsonObject { ["response"] = new JsonObject
                {
                    ["status"] = "ok",
                    ["documents"] = new JsonObject
                    {
                        ["userDocuments"] = Docs("user", Store.Str(a, "cylanex_id")),
                        ["orgDocuments"] = Docs("org", org),
                        ["groupsDocuments"] = new JsonArray(groups.Select(g => (JsonNode)new JsonObject
                        {
                            ["group_id"] = long.Parse(Store.Str(g, "id")), ["name"] = Store.Str(g, "name"), ["documents"] = Docs("group", Store.Str(g, "id")),
                        }).ToArray()),
                    },
                } });
            }
        });

        // Multipart: a "folder" field (user, org or group) and the "file" part.
        rest.Route("POST", "newphp/rest/app/token/user/uploadFiles", true, r =>
        {
            var a = store.ById(r.User);
            string boundary = r.Body.Substring(0, r.Body.IndexOf("\r\n"));
            string folder = null, name = null, data = null;
            foreach (var part in r.Body.Split(boundary).Skip(1).Where(p => p.Contains("\r\n\r\n")))
            {
                int split = part.IndexOf("\r\n\r\n");
                string head = part.Substring(0, split), value = part.Substring(split + 4, part.Length - split - 6);
                if (head.Contains("name=\"folder\"")) folder = value;
                int f = head.IndexOf("filename=\"");
                if (head.Contains("name=\"file\"") && f >= 0) { name = head.Substring(f + 10, head.IndexOf('"', f + 10) - f - 10); data = value; }
            }
            string owner = folder switch
            {
                "user" => r.User,
                "org" => Store.Str(a, "org_id", "1"),
                "group" => store.Groups.Where(g => g["members"]?.AsArray().Any(m => m!.ToString() == r.User) == true).Select(g => Store.Str(g, "id")).FirstOrDefault(),
                _ => null,
            };
            if (owner == null || string.IsNullOrEmpty(name) || data == null) return Error(3);
            lock (sync)
            {
                int id = ++nextId;
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                var doc = new JsonObject
                {
                    ["filename"] = "files/" + id + "/" + name, ["id"] = id, ["name"] = name, ["desc"] = "",
                    ["filesize"] = (double)bytes.Length, ["create_time"] = Now(), ["update_time"] = Now(),
                };
                if (folder == "user") doc["user_id"] = long.Parse(r.User);
                if (folder == "org") doc["org_id"] = long.Parse(owner);
                documents.Add((doc, folder, owner, bytes));
            }
            return Ok(new JsonObject { ["code"] = 1 });
        });

        // The releases listed under "client_releases" in the accounts file, by os type, without the installer's content.
        rest.Route("GET", "api/GetAppVersion2/(\\d+)/0", false, r =>
        {
            var release = File("client_releases")[r.Path.Groups[1].Value]?.DeepClone().AsObject();
            release?.Remove("installer");
            return (200, new JsonObject { ["response"] = release == null ? new JsonObject { ["status"] = "error" }
                : new JsonObject { ["status"] = "ok", ["clients"] = release } });
        });

        // The installer ("installer", its content) of the release whose download_url or backup_download_url names the file.
        rest.Raw("GET", "download/([^/]+)", false, r =>
        {
            var release = File("client_releases").Select(c => c.Value as JsonObject).FirstOrDefault(c => c?["installer"] != null
                && new[] { "download_url", "backup_download_url" }.Any(u => Store.Str(c, u).EndsWith("/download/" + r.Path.Groups[1].Value)));
            return release == null ? (404, null) : (200, new RawReply(Encoding.UTF8.GetBytes(Store.Str(release, "installer"))));
        });

        rest.Route("POST", "newphp/rest/app/basic/client/getAppFooterInfo", false, r => Ok(new JsonObject { ["results"] = File("app_footer").DeepClone() }));

        StartFiles(store, new Uri(store.BaseUrl).Port);
    }

    // Document downloads (Bearer token) and alarm video objects (OSS header signature) as raw bytes.
    private static void StartFiles(Store store, int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/newphp/files/");
        listener.Prefixes.Add($"http://127.0.0.1:{port}/{Bucket}/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                var ctx = listener.GetContext();
                byte[] data = null;
                int status = 403;
                string path = ctx.Request.Url!.AbsolutePath, auth = ctx.Request.Headers["Authorization"] ?? "";
                lock (sync)
                {
                    if (path.StartsWith("/newphp/"))
                    {
                        string user = store.Check(auth.StartsWith("Bearer ") ? auth.Substring(7) : null);
                        var doc = documents.FirstOrDefault(d => "/newphp/" + Store.Str(d.Doc, "filename") == Uri.UnescapeDataString(path));
                        if (user != null) (status, data) = doc.Data == null ? (404, null) : (200, doc.Data);
                    }
                    else if (auth.StartsWith("OSS ") && ossKeys.TryGetValue(auth.Substring(4).Split(':')[0], out var key) && key.Expiry > DateTime.UtcNow)
                    {
                        string toSign = "GET\n\n\n" + ctx.Request.Headers["Date"] + "\n" + Uri.UnescapeDataString(path);
                        string signature = Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes(key.Secret)).ComputeHash(Encoding.UTF8.GetBytes(toSign)));
                        var video = store.ById(key.User)["alarm_videos"]?.AsArray().Select(v => v!["video"]!.AsObject())
                            .FirstOrDefault(v => "/" + Bucket + "/" + Store.Str(v, "upload_uuid") == Uri.UnescapeDataString(path));
                        if (auth.EndsWith(":" + signature)) (status, data) = video == null ? (404, null) : (200, Encoding.UTF8.GetBytes(Store.Str(video, "data")));
                    }
                }
                Console.WriteLine($"GET {path} -> {status}");
                ctx.Response.StatusCode = status;
                ctx.Response.ContentLength64 = data?.Length ?? 0;
                if (data != null) ctx.Response.OutputStream.Write(data);
                ctx.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }
}
