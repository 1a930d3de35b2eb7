/*
 * Serves an in-memory set of files over HTTP on a free loopback port, for download tests. The
 * constructor picks the port, starts the listener and runs a background loop that answers one
 * request at a time until Dispose closes the listener. Tests fill Files before calling the code
 * under test and read Downloads afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AtualizadorVLibras.Tests
{
    /// <summary>
    /// Answers HEAD and GET on 127.0.0.1 for the files it holds, with a Last-Modified date, and 404
    /// for anything else. It records the paths that were fetched with GET.
    /// </summary>
    class LocalServer : IDisposable
    {
        /// <summary>
        /// Each key is the request's path and query without the leading slash, for example "1.zip",
        /// and its value is the body. Serve reads this under a lock on the same dictionary.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>
        /// GET paths in arrival order. HEAD requests are not recorded.
        /// </summary>
        public readonly List<string> Downloads = new List<string>();
        /// <summary>
        /// Sent with every found file. Since it defaults to the creation time, a local file stamped
        /// later counts as current.
        /// </summary>
        public DateTime LastModified = DateTime.UtcNow;
        public readonly string Url;
        readonly HttpListener listener = new HttpListener();

        public LocalServer()
        {
            // Port 0 lets the system choose a free port. The probe is then stopped so HttpListener
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string path = context.Request.Url.PathAndQuery.Substring(1);
                byte[] body;
                lock (Files)
                {
                    if (!Files.TryGetValue(path, out body))
                        body = null;
                    else if (context.Request.HttpMethod == "GET")
                        Downloads.Add(path);
                }
                if (body == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    // "R" gives the RFC 1123 date format that HTTP headers use.
                    context.Response.Headers.Set("Last-Modified", LastModified.ToString("R"));
                    // The length is also sent for HEAD, so the client learns the size without a
                    // body.
                    context.Response.ContentLength64 = body.Length;
                    if (context.Request.HttpMethod == "GET")
                        context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vlibras-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A zip holding the given entries, each with its name as text.</summary>
        public static byte[] Zip(params string[] entries)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (string entry in entries)
                        using (var writer = new StreamWriter(archive.CreateEntry(entry).Open(), Encoding.UTF8))
                            writer.Write(entry);
                }
                return stream.ToArray();
            }
        }
    }
}
