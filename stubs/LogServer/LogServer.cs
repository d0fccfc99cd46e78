// Stand-in for the game's log server: listens on 127.0.0.1, answers every request with 200 and
// prints each POST body as `log BODY`.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class LogServer
{
    readonly HttpListener listener = new HttpListener();
    public string Url { get; private set; }

    public LogServer(Action<string> print)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(() => Serve(print)) { IsBackground = true }.Start();
    }

    void Serve(Action<string> print)
    {
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            if (context.Request.HttpMethod == "POST")
                print("log " + new StreamReader(context.Request.InputStream).ReadToEnd());
            context.Response.StatusCode = 200;
            context.Response.Close();
        }
    }
}
