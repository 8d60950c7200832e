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
/// base64 "message" goes as a frame to the channel of its "group_uuid" (a friend message).
/// TLS because the client names these addresses wss/https; the certificate is made at start.
/// </summary>
public class PushServer
{
    public const string CHANNEL_PATH = "/cylanex/uc/im/sub/";
    private readonly Store store;
    private readonly HttpServer server;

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
        server.OnPost += OnPost;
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

    private void OnPost(object sender, HttpRequestEventArgs e)
    {
        int status;
        JsonObject reply;
        string auth = e.Request.Headers["Authorization"];
        string user = store.Check(auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : null);
        if (e.Request.Url.AbsolutePath.TrimEnd('/') != "/v1.4/instant/messaging")
            (status, reply) = (404, new JsonObject { ["status"] = "error", ["message"] = "no such endpoint" });
        else if (user == null)
            (status, reply) = (401, new JsonObject { ["status"] = "error", ["message"] = "invalid token" });
        else
        {
            string body = new StreamReader(e.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var envelope = JsonNode.Parse(body)!.AsObject();
            string frame = Encoding.UTF8.GetString(Convert.FromBase64String(envelope["message"]!.ToString()));
            int delivered = Store.Str(envelope, "type") == "friend" ? Deliver(Store.Str(envelope, "group_uuid"), frame) : 0;
            (status, reply) = (200, new JsonObject { ["status"] = "ok", ["delivered"] = delivered });
        }
        Console.WriteLine($"POST {e.Request.Url.AbsolutePath} -> {status}");
        byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
        e.Response.StatusCode = status;
        e.Response.ContentType = "application/json; charset=utf-8";
        e.Response.ContentLength64 = bytes.Length;
        e.Response.OutputStream.Write(bytes, 0, bytes.Length);
        e.Response.Close();
    }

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
