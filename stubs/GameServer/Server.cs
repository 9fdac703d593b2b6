// The game server stand-in: stands in for the game's real server. HTTP on 127.0.0.1 answers the
// endpoints request, serves the asset bundle listings and answers the game's messages from its own
// state, seeded from the data folder next to this assembly.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server
    {
        private readonly HttpListener m_Listener;
        private readonly GameData m_Data;
        private readonly Accounts m_Accounts;

        public string BaseUrl { get; private set; }

        private Server(HttpListener listener, string baseUrl, GameData data, string stateFile)
        {
            m_Listener = listener;
            BaseUrl = baseUrl;
            m_Data = data;
            m_Accounts = new Accounts(data, stateFile);
        }

        /// <summary>
        /// Starts listening on http://127.0.0.1:port/ (port 0 = a free port) and serves requests on
        /// background threads until Stop. With a state file, the accounts are read from it and saved
        /// to it after every message.
        /// </summary>
        public static Server Start(int port = 0, string stateFile = null)
        {
            string dataFolder = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "data");
            GameData data = new GameData(dataFolder);
            for (int attempt = 0; ; attempt++)
            {
                int usedPort = port != 0 ? port : FreePort();
                HttpListener listener = new HttpListener();
                string baseUrl = "http://127.0.0.1:" + usedPort + "/";
                listener.Prefixes.Add(baseUrl);
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    // A free port can be taken between the probe and the bind; try another.
                    if (port != 0 || attempt >= 10)
                    {
                        throw;
                    }
                    continue;
                }
                Server server = new Server(listener, baseUrl, data, stateFile);
                Task.Run(server.Listen);
                return server;
            }
        }

        public void Stop()
        {
            if (m_Listener.IsListening)
            {
                m_Listener.Stop();
            }
            m_Listener.Close();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Listen()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int status = 200;
            string reply;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path == "/endpoints")
                {
                    reply = Endpoints();
                }
                else if (path.StartsWith("/bundles/") && path.Length > "/bundles/".Length)
                {
                    // The last segment names the bundle, so /bundles/<directory>/<name> works too.
                    reply = m_Data.Bundle(Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1)));
                }
                else if (path == "/game" && context.Request.HttpMethod == "POST")
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    reply = m_Accounts.Handle(body);
                }
                else
                {
                    status = 404;
                    reply = Accounts.Error("not found").ToString(Formatting.None);
                }
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is InvalidCastException)
            {
                status = 400;
                reply = Accounts.Error("bad request: " + e.Message).ToString(Formatting.None);
            }
            catch (Exception e)
            {
                status = 500;
                reply = Accounts.Error(e.Message).ToString(Formatting.None);
                Console.Error.WriteLine("GameServer: " + e);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to answer.
            }
        }

        private string Endpoints()
        {
            JObject endpoints = new JObject();
            endpoints["gameServer"] = BaseUrl + "game";
            endpoints["assetBundleLocation"] = BaseUrl + "bundles/";
            endpoints["jsonLocation"] = BaseUrl + "json/";
            endpoints["enviroment"] = "release";
            endpoints["analyticsServer"] = "";
            return endpoints.ToString(Formatting.None);
        }
    }
}
