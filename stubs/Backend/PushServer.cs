using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Backend;

/// <summary>
/// The uim host: wss {uim}cylanex/uc/im/sub/{id}?token=... (one channel per account, opened only
/// with a token issued to that account) and POST https {uim}v1.4/instant/messaging, whose
/// base64 "message" goes as a frame to the channel of its "group_uuid": that account (type
/// "friend"; kept as an offline message while it has no channel open), or the open channels of every
/// other member of that IM group or conference (type "group", from a member). The IM groups live here too:
/// {uim}v1.4/instant/messaging/group/0 (GET the caller's groups), group/add (POST), group/{uuid}
/// (GET, POST "todo"/"name", DELETE by the creator); a change or the deletion is announced to the
/// open channels of the members before and after it (msg_type 100 group update, 101 group deleted).
/// TLS because the client names these addresses wss/https; the certificate is made at start.
/// </summary>
public class PushServer
{
    public const string CHANNEL_PATH = "/cylanex/uc/im/sub/";
    private const string MESSAGING = "/v1.4/instant/messaging";
    private readonly Store store;
    private readonly HttpServer server;
    private readonly Dictionary<string, JsonObject> groups = new();

    public PushServer(Store store, int port)
    {
        this.store = store;
        server = new HttpServer(IPAddress.Parse("127.0.0.1"), port, true);
        server.SslConfiguration.ServerCertificate = MakeCertificate();
        server.SslConfiguration.EnabledSslProtocols = SslProtocols.None;
        foreach (var account in store.Accounts)
        {
            string id = Store.Str(account, "cylanex_id");
            server.AddWebSocketService(CHANNEL_PATH + id, () => new Channel(store, id));
        }
        server.OnGet += (s, e) => Serve(e);
        server.OnPost += (s, e) => Serve(e);
        server.OnDelete += (s, e) => Serve(e);
    }

    public void Start() => server.Start();

    /// <summary>Sends a frame to every open channel of the account; returns how many got it.</summary>
    public int Deliver(string cylanexId, string frame)
    {
        var host = server.WebSocketServices[CHANNEL_PATH + cylanexId];
        if (host == null) return 0;
        int count = host.Sessions.Count;
        host.Sessions.Broadcast(frame);
        return count;
    }

    private void Serve(HttpRequestEventArgs e)
    {
        int status;
        JsonNode reply;
        string auth = e.Request.Headers["Authorization"];
        string user = store.Check(auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : null);
        string path = e.Request.Url.AbsolutePath.TrimEnd('/');
        string body = new StreamReader(e.Request.InputStream, Encoding.UTF8).ReadToEnd();
        if (!path.StartsWith(MESSAGING))
            (status, reply) = (404, new JsonObject { ["status"] = "error", ["message"] = "no such endpoint" });
        else if (user == null)
            (status, reply) = (401, new JsonObject { ["status"] = "error", ["message"] = "invalid token" });
        else
        {
            lock (groups)
                (status, reply) = path == MESSAGING && e.Request.HttpMethod == "POST" ? Send(user, body)
                    : Group(e.Request.HttpMethod, path.Substring(MESSAGING.Length), user, body);
        }
        Console.WriteLine($"{e.Request.HttpMethod} {e.Request.Url.AbsolutePath} -> {status}");
        byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
        e.Response.StatusCode = status;
        e.Response.ContentType = "application/json; charset=utf-8";
        e.Response.ContentLength64 = bytes.Length;
        e.Response.OutputStream.Write(bytes, 0, bytes.Length);
        e.Response.Close();
    }

    private (int, JsonNode) Send(string user, string body)
    {
        var envelope = JsonNode.Parse(body)!.AsObject();
        if (Store.Str(envelope, "cylanex_id") != user)
            return (403, new JsonObject { ["status"] = "error", ["message"] = "sender is not the token's account" });
        string to = Store.Str(envelope, "group_uuid"), type = Store.Str(envelope, "type");
        string frame = Encoding.UTF8.GetString(Convert.FromBase64String(envelope["message"]!.ToString()));
        var recipients = new List<string>();
        if (type == "group")
        {
            var members = groups.TryGetValue(to, out var g) ? Members(g) : ConferenceRoutes.Members(to);
            if (members == null || !members.Contains(user))
                return (403, new JsonObject { ["status"] = "error", ["message"] = "not a member of the group" });
            recipients = members.Where(id => id != user).ToList();
        }
        else if (type == "friend" && store.ById(to) != null)
            recipients.Add(to);
        int delivered = 0;
        foreach (string id in recipients)
        {
            int count = Deliver(id, frame);
            if (count == 0 && type == "friend") MessageRoutes.Keep(id, user, frame);
            delivered += count;
        }
        return (200, new JsonObject { ["status"] = "ok", ["delivered"] = delivered });
    }

    /// <summary>The group endpoints; a group is seen and changed only by its members.</summary>
    private (int, JsonNode) Group(string method, string path, string user, string body)
    {
        var notFound = (404, (JsonNode)new JsonObject { ["result"] = "NOT_FOUND" });
        if (method == "GET" && path == "/group/0")
            return (200, new JsonArray(groups.Values.Where(g => IsMember(g, user)).Select(g => g.DeepClone()).ToArray()));
        if (method == "POST" && path == "/group/add")
        {
            var request = JsonNode.Parse(body)!.AsObject();
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var group = new JsonObject
            {
                ["uuid"] = Guid.NewGuid().ToString(),
                ["name"] = Store.Str(request, "name"),
                ["create_by"] = user,
                ["create_time"] = now,
                ["modify_by"] = user,
                ["modify_time"] = now,
                ["members"] = new JsonArray(user),
            };
            Apply(group, request["todo"] as JsonArray);
            groups[group["uuid"]!.ToString()] = group;
            return (200, Done(group, "add"));
        }
        var m = System.Text.RegularExpressions.Regex.Match(path, "^/group/([^/]+)$");
        if (!m.Success || !groups.TryGetValue(m.Groups[1].Value, out var g) || !IsMember(g, user)) return notFound;
        if (method == "GET") return (200, g.DeepClone());
        if (method == "DELETE")
        {
            if (Store.Str(g, "create_by") != user) return (403, new JsonObject { ["result"] = "FORBIDDEN" });
            groups.Remove(m.Groups[1].Value);
            Announce(Members(g), Notice(101, g, user));
            return (200, new JsonObject { ["result"] = "DONE" });
        }
        if (method != "POST") return notFound;
        var change = JsonNode.Parse(body)!.AsObject();
        var before = Members(g);
        string name = Store.Str(g, "name");
        if (change["name"] != null) g["name"] = Store.Str(change, "name");
        Apply(g, change["todo"] as JsonArray);
        g["modify_by"] = user;
        g["modify_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        List<string> after = Members(g), added = after.Except(before).ToList(), removed = before.Except(after).ToList();
        if (added.Count > 0 || removed.Count > 0 || Store.Str(g, "name") != name)
        {
            static JsonArray Ids(List<string> ids) => new(ids.Select(id => (JsonNode)id).ToArray());
            var notice = Notice(100, g, user);
            notice["members"] = Ids(after);
            if (added.Count > 0) notice["add_members"] = Ids(added);
            if (removed.Count > 0) notice["del_members"] = Ids(removed);
            if (Store.Str(g, "name") != name) notice["group_name"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(Store.Str(g, "name")));
            Announce(before.Union(after), notice);
        }
        return (200, Done(g, "update"));
    }

    private static bool IsMember(JsonObject group, string user) =>
        group["members"]!.AsArray().Any(n => n!.ToString() == user);

    private static List<string> Members(JsonObject group) => group["members"]!.AsArray().Select(n => n!.ToString()).ToList();

    /// <summary>The body of a group update (100) or group deleted (101) frame; "system" keeps it apart from group chat.</summary>
    private static JsonObject Notice(int msgType, JsonObject group, string user) => new()
    {
        ["type"] = "system",
        ["msg_type"] = msgType.ToString(),
        ["group_id"] = group["uuid"]!.ToString(),
        ["fromuserid"] = user,
        ["create_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
    };

    /// <summary>Sends the notice to the open channels of the given members (it is not kept for those offline).</summary>
    private void Announce(IEnumerable<string> members, JsonObject notice)
    {
        string frame = new JsonObject { ["message"] = notice }.ToJsonString();
        foreach (string id in members) Deliver(id, frame);
    }

    /// <summary>"+id" adds a member, "-id" removes one.</summary>
    private void Apply(JsonObject group, JsonArray todo)
    {
        var members = group["members"]!.AsArray();
        foreach (var item in todo ?? new JsonArray())
        {
            string op = item!.ToString(), id = op.Substring(1);
            var present = members.FirstOrDefault(n => n!.ToString() == id);
            if (op[0] == '+' && present == null && store.ById(id) != null) members.Add(id);
            if (op[0] == '-' && present != null) members.Remove(present);
        }
    }

    private static JsonObject Done(JsonObject group, string action) => new JsonObject
    {
        ["result"] = "DONE",
        ["group_id"] = group["uuid"]!.ToString(),
        ["action"] = action,
        ["data"] = group.DeepClone(),
    };

    private static X509Certificate2 MakeCertificate()
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(san.Build());
        using var cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
    }

    /// <summary>One account's channel: closes at once unless the token was issued to that account.</summary>
    private class Channel : WebSocketBehavior
    {
        private readonly Store store;
        private readonly string cylanexId;

        public Channel(Store store, string cylanexId)
        {
            this.store = store;
            this.cylanexId = cylanexId;
        }

        protected override void OnOpen()
        {
            if (store.Check(Context.QueryString["token"]) != cylanexId)
                Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "invalid token");
        }
    }
}
