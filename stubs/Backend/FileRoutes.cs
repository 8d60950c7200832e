using System.Net;
using System.Text;

namespace Backend;

/// <summary>
/// The message file store of the domain's "download" template: download/{msgimage|msgvoice|msgfile|msgvideo}/{user}/{file}.
/// A multipart POST (file part "myfile") stores the raw bytes, a GET returns them; both need a token, and an
/// account uploads only under its own id. Served by a listener of its own on longer prefixes of the same port.
/// </summary>
public static class FileRoutes
{
    private static readonly Dictionary<string, byte[]> files = new();

    public static void Add(RestServer rest, Store store)
    {
        var listener = new HttpListener();
        int port = new Uri(store.BaseUrl).Port;
        foreach (var kind in new[] { "msgimage", "msgvoice", "msgfile", "msgvideo" })
            listener.Prefixes.Add($"http://127.0.0.1:{port}/download/{kind}/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                var ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(store, ctx));
            }
        }) { IsBackground = true }.Start();
    }

    private static void Serve(Store store, HttpListenerContext ctx)
    {
        string path = Uri.UnescapeDataString(ctx.Request.Url!.AbsolutePath), auth = ctx.Request.Headers["Authorization"] ?? "";
        string user = store.Check(auth.StartsWith("Bearer ") ? auth.Substring(7) : null);
        string[] parts = path.Split('/');
        int status = 403;
        byte[] data = null;
        if (user != null && parts.Length == 5 && ctx.Request.HttpMethod == "GET")
            lock (files) (status, data) = files.TryGetValue(path, out var stored) ? (200, stored) : (404, null);
        else if (user != null && parts.Length == 5 && ctx.Request.HttpMethod == "POST" && parts[3] == user)
        {
            // Latin-1 maps each byte to one char, so the file part comes back byte for byte.
            var body = new MemoryStream();
            ctx.Request.InputStream.CopyTo(body);
            string text = Encoding.Latin1.GetString(body.ToArray());
            string boundary = text.Substring(0, text.IndexOf("\r\n"));
            int part = text.IndexOf("name=\"myfile\""), start = part < 0 ? -1 : text.IndexOf("\r\n\r\n", part) + 4;
            int end = start < 4 ? -1 : text.IndexOf("\r\n" + boundary, start);
            status = end < 0 ? 400 : 200;
            if (end >= 0) lock (files) files[path] = Encoding.Latin1.GetBytes(text.Substring(start, end - start));
            data = Encoding.UTF8.GetBytes(end < 0 ? "{\"status\":\"error\"}" : "{\"status\":\"ok\"}");
        }
        Console.WriteLine($"{ctx.Request.HttpMethod} {path} -> {status}");
        ctx.Response.StatusCode = status;
        ctx.Response.ContentLength64 = data?.Length ?? 0;
        if (data != null) ctx.Response.OutputStream.Write(data);
        ctx.Response.Close();
    }
}
