using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Web;

namespace Backend;

/// <summary>What a handler gets: the path match, the form or JSON body (and its raw bytes), and the account whose token came along.</summary>
public record Request(Match Path, Dictionary<string, string> Form, string Body, string User, byte[] Data);

/// <summary>A reply that is not JSON (a file, a page, a line of text): its bytes and content type.</summary>
public record RawReply(byte[] Data, string Type = "application/octet-stream");

/// <summary>The REST endpoints, one route each: method, path pattern, whether a token is needed, handler.</summary>
public class RestServer
{
    private readonly Store store;
    private readonly PushServer push;
    private readonly HttpListener listener = new();
    private readonly List<(string Method, Regex Path, bool Auth, Func<Request, (int, object)> Handle)> routes = new();

    public RestServer(Store store, PushServer push, int port)
    {
        this.store = store;
        this.push = push;
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        LoginRoutes.Add(this, store);
        ContactsRoutes.Add(this, store);
        CallRoutes.Add(this, store);
        MessageRoutes.Add(this, store);
        MeetingRoutes.Add(this, store);
        SettingsRoutes.Add(this, store);
        ConferenceRoutes.Add(this, store);
        FileRoutes.Add(this, store);
    }

    public void Route(string method, string pattern, bool auth, Func<Request, (int, JsonNode)> handle) =>
        routes.Add((method, new Regex("^" + pattern + "$"), auth, r => handle(r)));

    /// <summary>A route that answers with raw bytes, or with the status and a JSON error when there are none.</summary>
    public void Raw(string method, string pattern, bool auth, Func<Request, (int, RawReply)> handle) =>
        routes.Add((method, new Regex("^" + pattern + "$"), auth, r =>
        {
            var (status, file) = handle(r);
            return file != null ? (status, file) : (status, new JsonObject { ["status"] = "error", ["message"] = status == 403 ? "forbidden" : "not found" });
        }));

    /// <summary>The parts of a multipart body by name: the file name (null for a plain field) and the bytes.</summary>
    public static Dictionary<string, (string File, byte[] Data)> Parts(byte[] body)
    {
        // Latin-1 maps each byte to one char, so a part comes back byte for byte.
        string text = Encoding.Latin1.GetString(body);
        var parts = new Dictionary<string, (string, byte[])>();
        int eol = text.IndexOf("\r\n");
        if (eol <= 0) return parts;
        foreach (string part in text.Split(text.Substring(0, eol)))
        {
            int split = part.IndexOf("\r\n\r\n");
            if (split < 0 || part.Length < split + 6) continue;
            var name = Regex.Match(part.Substring(0, split), "; name=\"([^\"]*)\"(?:; filename=\"([^\"]*)\")?");
            if (name.Success)
                parts[name.Groups[1].Value] = (name.Groups[2].Success ? name.Groups[2].Value : null,
                    Encoding.Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 6)));
        }
        return parts;
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                var ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }) { IsBackground = true }.Start();
    }

    private void Serve(HttpListenerContext ctx)
    {
        int status = 404;
        object reply = new JsonObject { ["status"] = "error", ["message"] = "no such endpoint" };
        try
        {
            string path = ctx.Request.Url!.AbsolutePath.TrimStart('/');
            var data = new MemoryStream();
            ctx.Request.InputStream.CopyTo(data);
            string body = Encoding.UTF8.GetString(data.ToArray());
            foreach (var route in routes)
            {
                var m = route.Path.Match(path);
                if (!m.Success || route.Method != ctx.Request.HttpMethod) continue;
                string auth = ctx.Request.Headers["Authorization"];
                string user = store.Check(auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : null);
                if (route.Auth && user == null)
                {
                    (status, reply) = (401, new JsonObject { ["status"] = "error", ["message"] = "invalid token" });
                    break;
                }
                // A GET's query string comes as its form.
                var form = ctx.Request.HttpMethod == "GET" ? ParseForm("application/x-www-form-urlencoded", ctx.Request.Url.Query.TrimStart('?'))
                    : ParseForm(ctx.Request.ContentType, body);
                (status, reply) = route.Handle(new Request(m, form, body, user, data.ToArray()));
                break;
            }
        }
        catch (Exception e)
        {
            (status, reply) = (500, new JsonObject { ["status"] = "error", ["message"] = e.Message });
        }
        Console.WriteLine($"{ctx.Request.HttpMethod} {ctx.Request.Url!.AbsolutePath} -> {status}");
        var raw = reply as RawReply;
        byte[] bytes = raw?.Data ?? Encoding.UTF8.GetBytes(((JsonNode)reply).ToJsonString());
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = raw?.Type ?? "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes);
        ctx.Response.Close();
    }

    private static Dictionary<string, string> ParseForm(string contentType, string body)
    {
        var form = new Dictionary<string, string>();
        if (contentType == null || !contentType.StartsWith("application/x-www-form-urlencoded")) return form;
        var parsed = HttpUtility.ParseQueryString(body);
        foreach (string key in parsed.AllKeys)
            if (key != null) form[key] = parsed[key];
        return form;
    }
}
