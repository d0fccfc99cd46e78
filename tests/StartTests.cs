/*
 * Covers the boot and the log uploads. A fresh game stays on Logo at 1.5 seconds and reaches
 * Levels by 3 seconds, after posting a connection record. An unreachable log address keeps it on
 * Logo with a retry button, and Debug.LogError output is posted to the log URL as a single line.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootRoutesThroughLogoToLevelsAndPostsTheConnectionRecord()
    {
        Game g = new Game().Do("wait 1.5");
        Assert.Equal("Logo", Application.loadedLevelName);
        g.Do("wait 1.5");
        Assert.Equal("Levels", Application.loadedLevelName);
        Assert.Contains("scene Logo_0\nscene Logo\n", g.Printed);
        Assert.Contains("ProductName: \"Puzzle\"", g.Printed);
        Assert.Contains("IsConn: \"1\"", g.Printed);
    }

    [Fact]
    public void NotConnectedShowsNotConnAndBRestartTriesAgain()
    {
        // With an unreachable log address the game stays on Logo; BRestart retries after
        // LogSQL.Url points at a working server.
        Game g = new Game(logUrl: "http://127.0.0.1:9/").Do("wait 3");
        Assert.Equal("Logo", Application.loadedLevelName);
        Assert.Contains("NotConn:", g.Look());
        Assert.Contains("BRestart: button", g.Look());
        LogSQL.Url = new LogServer(line => { }).Url;
        g.Do("click BRestart");
        Assert.DoesNotContain("NotConn:", g.Look());
        g.Do("wait 3");
        Assert.Equal("Levels", Application.loadedLevelName);
    }

    [Fact]
    public void LogMessagesArePostedToTheLogServer()
    {
        HttpListener listener = new HttpListener();
        // Binding to port 0 yields a free port, which is released again so HttpListener can take
        // it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        string body = null;
        // Collects POST bodies under a lock on the listener and runs until Stop makes GetContext
        // throw.
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext c = listener.GetContext();
                if (c.Request.HttpMethod == "POST") lock (listener) body += new StreamReader(c.Request.InputStream).ReadToEnd();
                c.Response.Close();
            }
        });
        Game g = new Game(logUrl: "http://127.0.0.1:" + port + "/").Do("wait 0.1");
        Debug.LogError("the \"board\" is gone");
        // Quotes in the message arrive escaped and the body holds no newline.
        lock (listener) Assert.Contains("TextLog: \"Error -  | output: the \\\"board\\\" is gone | stack: ", body);
        lock (listener) Assert.DoesNotContain("\n", body);
        Assert.Contains("error the \"board\" is gone", g.Printed);
        listener.Stop();
    }
}
