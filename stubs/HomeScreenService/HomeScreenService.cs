// Stand-in for the home-screen button service (an ad-like web service that tells an app which button to show
// and serves its image): a small HTTP server on 127.0.0.1. Plain .NET, compiled into the example (which the tests
// use), not into the game. GET <BaseURL>?bundleId=...&platform=... answers the configuration JSON that
// TBHomeScreenButton.ParseResponse reads; GET <root>/button.png answers the 64 x 64 PNG kept beside this file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class HomeScreenService : IDisposable
{
    const string ConfigPath = "/v1/button";
    const string ImagePath = "/button.png";
    public const int ImageSize = 64;

    HttpListener listener;
    readonly object gate = new object();
    readonly List<string> requests = new List<string>();

    /// <summary>The values served as the configuration JSON. Start sets "textureURL" to this server's
    /// image unless it was set before; change any value (e.g. "showParentalLock") at any time.</summary>
    public Dictionary<string, object> Configuration { get; } = new Dictionary<string, object>
    {
        ["originX"] = 0.0, ["originY"] = 0.0,
        ["textureX"] = 16.0, ["textureY"] = 16.0,
        ["textureWidth"] = (double)ImageSize, ["textureHeight"] = (double)ImageSize,
        ["targetURL"] = "http://apps.studio.example/more-apps/",
        ["targetName"] = "More Apps",
        ["browserType"] = "internal",
        ["animationType"] = "none",
        ["showParentalLock"] = false,
    };

    /// <summary>When not null, served verbatim instead of the configuration (e.g. a broken, non-JSON answer).</summary>
    public string RawResponse { get; set; }

    /// <summary>The configuration request URL to give TBHomeScreenButton.HomeScreenButtonServiceBaseURL.</summary>
    public string BaseURL { get; private set; }

    /// <summary>The root of the server, e.g. http://127.0.0.1:40123</summary>
    public string RootURL { get; private set; }

    /// <summary>Each request received so far, as path and query.</summary>
    public List<string> Requests { get { lock (gate) return new List<string>(requests); } }

    public void Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        RootURL = "http://127.0.0.1:" + port;
        BaseURL = RootURL + ConfigPath;
        lock (gate)
            if (!Configuration.ContainsKey("textureURL"))
                Configuration["textureURL"] = RootURL + ImagePath;

        listener = new HttpListener();
        listener.Prefixes.Add(RootURL + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true, Name = "HomeScreenService" }.Start(listener);
    }

    public void Stop()
    {
        if (listener == null) return;
        listener.Close();
        listener = null;
    }

    public void Dispose() => Stop();

    void Serve(object state)
    {
        HttpListener l = (HttpListener)state;
        while (l.IsListening)
        {
            HttpListenerContext context;
            try { context = l.GetContext(); }
            catch (Exception) { return; }   // closed by Stop
            try { Answer(context); }
            catch (Exception) { }           // client went away
        }
    }

    void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        byte[] body;
        string type;
        int status = 200;
        lock (gate)
        {
            requests.Add(context.Request.Url.PathAndQuery);
            if (path == ConfigPath)
            {
                body = Encoding.UTF8.GetBytes(RawResponse ?? JsonSerializer.Serialize(Configuration));
                type = RawResponse != null ? "text/plain" : "application/json";
            }
            else if (path == ImagePath)
            {
                body = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "button.png"));
                type = "image/png";
            }
            else
            {
                status = 404;
                body = Encoding.UTF8.GetBytes("not found");
                type = "text/plain";
            }
        }
        HttpListenerResponse response = context.Response;
        response.StatusCode = status;
        response.ContentType = type;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }
}
