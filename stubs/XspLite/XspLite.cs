// A minimal HTTP front for an ASP.NET site under Mono, for when Debian's xsp4 (mono-xsp4 4.2)
// can't start on Mono 6.8: its Server and XSPWebSource classes hold fields of TLS types that
// Mono.Security no longer has (mono/mono#18500). Usage: mono XspLite.exe <port> <site folder>.
// The site's bin/ must hold a copy of XspLite.exe (ASP.NET loads the gateway class from there).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

[Serializable]
public sealed class Exchange
{
    public string Verb, Path, Query, RawUrl, RemoteAddress, Protocol;
    public List<KeyValuePair<string, string>> RequestHeaders = new List<KeyValuePair<string, string>>();
    public byte[] RequestBody = new byte[0];
    public int Status = 200;
    public string StatusText = "OK";
    public List<KeyValuePair<string, string>> ResponseHeaders = new List<KeyValuePair<string, string>>();
    public byte[] ResponseBody;
}

public sealed class Gateway : MarshalByRefObject
{
    public override object InitializeLifetimeService() { return null; }

    public Exchange Process(Exchange exchange)
    {
        var request = new ExchangeWorkerRequest(exchange);
        HttpRuntime.ProcessRequest(request);
        request.Done.WaitOne();
        exchange.ResponseBody = request.Body.ToArray();
        return exchange;
    }
}

sealed class ExchangeWorkerRequest : SimpleWorkerRequest
{
    readonly Exchange exchange;
    internal readonly MemoryStream Body = new MemoryStream();
    internal readonly ManualResetEvent Done = new ManualResetEvent(false);

    public ExchangeWorkerRequest(Exchange exchange) : base(exchange.Path.TrimStart('/'), exchange.Query, TextWriter.Null)
    {
        this.exchange = exchange;
    }

    public override string GetHttpVerbName() { return exchange.Verb; }
    public override string GetHttpVersion() { return exchange.Protocol; }
    public override string GetRawUrl() { return exchange.RawUrl; }
    // The file path runs to the end of the last segment with an extension (the rest is path info),
    // or over the whole path when none has one; SimpleWorkerRequest cuts it at the first slash.
    public override string GetFilePath() { int end = PathInfoStart(exchange.Path); return end < 0 ? exchange.Path : exchange.Path.Substring(0, end); }
    public override string GetPathInfo() { int end = PathInfoStart(exchange.Path); return end < 0 ? "" : exchange.Path.Substring(end); }
    static int PathInfoStart(string path) { int dot = path.LastIndexOf('.'); return dot < 0 ? -1 : path.IndexOf('/', dot); }
    public override string GetRemoteAddress() { return exchange.RemoteAddress; }
    public override string GetLocalAddress() { return "127.0.0.1"; }
    public override byte[] GetPreloadedEntityBody() { return exchange.RequestBody; }
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }

    public override string GetKnownRequestHeader(int index)
    {
        return Find(GetKnownRequestHeaderName(index));
    }

    public override string GetUnknownRequestHeader(string name) { return Find(name); }

    public override string[][] GetUnknownRequestHeaders()
    {
        var list = new List<string[]>();
        foreach (var header in exchange.RequestHeaders)
        {
            if (GetKnownRequestHeaderIndex(header.Key) < 0)
                list.Add(new[] { header.Key, header.Value });
        }
        return list.ToArray();
    }

    string Find(string name)
    {
        foreach (var header in exchange.RequestHeaders)
        {
            if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
                return header.Value;
        }
        return null;
    }

    public override void SendStatus(int statusCode, string statusDescription)
    {
        exchange.Status = statusCode;
        exchange.StatusText = statusDescription;
    }

    public override void SendKnownResponseHeader(int index, string value)
    {
        exchange.ResponseHeaders.Add(new KeyValuePair<string, string>(GetKnownResponseHeaderName(index), value));
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
        exchange.ResponseHeaders.Add(new KeyValuePair<string, string>(name, value));
    }

    public override void SendResponseFromMemory(byte[] data, int length) { Body.Write(data, 0, length); }
    public override void SendResponseFromFile(string filename, long offset, long length)
    {
        using (var file = File.OpenRead(filename)) { file.Seek(offset, SeekOrigin.Begin); var buffer = new byte[length]; file.Read(buffer, 0, buffer.Length); Body.Write(buffer, 0, buffer.Length); }
    }
    public override void FlushResponse(bool finalFlush) { }
    public override void EndOfRequest() { Done.Set(); }
    // ASP.NET ends a request that fails before the application runs (an application that can't be
    // created) by closing the connection, without EndOfRequest.
    public override void CloseConnection() { Done.Set(); }
}

static class XspLite
{
    static string root;
    static Gateway gateway;
    static readonly object gatewayLock = new object();

    // ASP.NET unloads the application's domain when web.config or bin/ change; a new one is made.
    static Exchange Process(Exchange exchange)
    {
        Gateway current = gateway;
        try
        {
            return current.Process(exchange);
        }
        catch (AppDomainUnloadedException)
        {
            lock (gatewayLock)
            {
                if (gateway == current)
                    gateway = (Gateway)ApplicationHost.CreateApplicationHost(typeof(Gateway), "/", root);
            }
            return gateway.Process(exchange);
        }
    }

    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        string root = Path.GetFullPath(args[1]);
        // The application base ends with a separator, as a web server gives it (a relative folder
        // resolved against it as a URI then lands inside the site).
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
        XspLite.root = root;
        gateway = (Gateway)ApplicationHost.CreateApplicationHost(typeof(Gateway), "/", root);

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Listening on http://127.0.0.1:" + port + "/, root " + root);

        while (true)
        {
            var context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }
    }

    static void Serve(HttpListenerContext context)
    {
        try
        {
            var request = context.Request;
            var exchange = new Exchange
            {
                Verb = request.HttpMethod,
                Path = Uri.UnescapeDataString(request.Url.AbsolutePath),
                Query = request.Url.Query.TrimStart('?'),
                RawUrl = request.RawUrl,
                RemoteAddress = request.RemoteEndPoint.Address.ToString(),
                Protocol = "HTTP/" + request.ProtocolVersion,
            };
            foreach (string name in request.Headers)
                exchange.RequestHeaders.Add(new KeyValuePair<string, string>(name, request.Headers[name]));
            using (var body = new MemoryStream()) { request.InputStream.CopyTo(body); exchange.RequestBody = body.ToArray(); }

            exchange = Process(exchange);

            var response = context.Response;
            response.StatusCode = exchange.Status;
            response.StatusDescription = exchange.StatusText ?? "";
            foreach (var header in exchange.ResponseHeaders)
            {
                if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) response.ContentType = header.Value;
                else response.AddHeader(header.Key, header.Value);
            }
            response.ContentLength64 = exchange.ResponseBody.Length;
            response.OutputStream.Write(exchange.ResponseBody, 0, exchange.ResponseBody.Length);
            response.Close();
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            try { context.Response.StatusCode = 500; context.Response.Close(); } catch { }
        }
    }
}
