using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace Tests
{
    /// <summary>
    /// The servers the code talks to (CDN, video API, time server), served from 127.0.0.1: path -> file,
    /// 404 otherwise; every request's path and query is kept. The web stand-in is pointed at it while it lives.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        readonly HttpListener m_listener = new HttpListener();
        public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
        public readonly ConcurrentQueue<string> Hits = new ConcurrentQueue<string>();
        /// <summary>Answers held halfway: the first half of the body is sent, the rest once the path's event is set.</summary>
        public readonly ConcurrentDictionary<string, ManualResetEventSlim> Held = new ConcurrentDictionary<string, ManualResetEventSlim>();
        public readonly string Url;

        public LocalServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://" + IPAddress.Loopback + ":" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            Task.Run(Serve);
            Environment.SetEnvironmentVariable(UnityWebRequest.RedirectVariable, Url);
        }

        /// <summary>How many requests asked for a path ending so.</summary>
        public int Count(string end)
        {
            return Hits.Count(h => h.Split('?')[0].EndsWith(end));
        }

        async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext c;
                try
                {
                    c = await m_listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Hits.Enqueue(c.Request.Url.PathAndQuery);
                byte[] body;
                c.Response.StatusCode = Files.TryGetValue(c.Request.Url.AbsolutePath, out body) ? 200 : 404;
                body = body ?? new byte[0];
                c.Response.ContentLength64 = body.Length;
                ManualResetEventSlim held;
                if (Held.TryGetValue(c.Request.Url.AbsolutePath, out held))
                {
                    c.Response.OutputStream.Write(body, 0, body.Length / 2);
                    c.Response.OutputStream.Flush();
                    _ = Task.Run(() =>
                    {
                        held.Wait();
                        c.Response.OutputStream.Write(body, body.Length / 2, body.Length - body.Length / 2);
                        c.Response.Close();
                    });
                    continue;
                }
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(UnityWebRequest.RedirectVariable, null);
            foreach (ManualResetEventSlim held in Held.Values)
            {
                held.Set();
            }
            m_listener.Close();
        }
    }
}
