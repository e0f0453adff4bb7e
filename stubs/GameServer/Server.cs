// Stand-in for the game's server: HTTP on 127.0.0.1. A POST to <base>/<API> carries the request
// JSON in the form field "json", encrypted with the game's own cipher (DBCommandBase); the answer
// goes back encrypted the same way. GETs under <base>/resource/ are the resource server (asset
// bundles and pictures).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using LitJson;

namespace GameServer
{
    public static class Server
    {
        public const string resourcePath = "resource/";
        const string bundlePath = "AssetBundle/";
        // The announcements' pictures (data/pictures).
        const string picturePath = "pictures/";

        static HttpListener listener;
        // The game runs the same cipher on its own thread in process.
        static readonly object cipherLock = new object();
        // Held while a request is answered, so the members are saved between requests.
        static readonly object answering = new object();
        const string membersFile = "server-members.json";
        static bool savesAtExit;

        public static State state { get; private set; }

        static string dataDir { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

        // The port from the setting GAME_SERVER_PORT, else the one the game looks for first.
        public static string start()
        {
            string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            return start(string.IsNullOrEmpty(port) ? GlobalSettings.defaultServerPort : int.Parse(port));
        }

        // Listens on 127.0.0.1:port (0: a free port) with the members of the data folder's members
        // file (none without one); returns the base URL. They are saved there when the program ends.
        public static string start(int port)
        {
            if (port == 0) port = freePort();
            string baseUrl = "http://127.0.0.1:" + port + "/";
            state = new State(dataDir, Path.Combine(UnityEngine.Application.persistentDataPath, membersFile));
            if (!savesAtExit) AppDomain.CurrentDomain.ProcessExit += (sender, e) => save();
            savesAtExit = true;
            listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            new Thread(serve) { IsBackground = true, Name = "GameServer" }.Start(listener);
            return baseUrl;
        }

        // Writes the members file, once the request being answered is done.
        public static void save()
        {
            lock (answering) state.save();
        }

        public static void stop()
        {
            listener.Close();
            listener = null;
        }

        static int freePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // One request at a time, so the members' state needs no locking.
        static void serve(object o)
        {
            HttpListener l = (HttpListener)o;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                using (HttpListenerResponse response = context.Response)
                {
                    byte[] body = answer(context.Request);
                    if (body == null)
                    {
                        response.StatusCode = 404;
                        continue;
                    }
                    response.ContentType = "text/plain; charset=utf-8";
                    // One connection an answer: with two requests at once a kept-alive one ends unanswered.
                    response.KeepAlive = false;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }

        static byte[] answer(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            if (path.StartsWith(resourcePath))
            {
                path = path.Substring(resourcePath.Length);
                if (path.StartsWith(bundlePath)) return assetBundle(path.Substring(bundlePath.Length));
                string picture = Path.Combine(dataDir, path);
                return path.StartsWith(picturePath) && File.Exists(picture) ? File.ReadAllBytes(picture) : null;
            }

            string form;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
            string requestJson;
            try
            {
                lock (cipherLock) requestJson = DBCommandBase.decrypt(HttpUtility.ParseQueryString(form)["json"] ?? string.Empty);
            }
            catch (CryptographicException)
            {
                requestJson = string.Empty; // answered as a system error
            }
            string baseUrl = request.Url.GetLeftPart(UriPartial.Authority) + "/";

            JsonData res;
            lock (answering) res = Api.answer(path, requestJson, state, baseUrl);
            if (!(bool)res["isSuccess"]) Console.WriteLine("game server: " + path + ": " + res["responseType"]["message"]);
            string cipherText;
            lock (cipherLock) cipherText = DBCommandBase.encrypt(res.ToJson());
            return Encoding.UTF8.GetBytes(cipherText);
        }

        // AssetBundle/<platform>/<platform> is the manifest: the bundle names, one a line. Any
        // other AssetBundle/<platform>/<bundle> is a JSON object from asset name to its text. Each
        // bundle is a folder under data/bundles, each asset a file in it.
        static byte[] assetBundle(string path)
        {
            int slash = path.IndexOf('/');
            if (slash < 0) return null;
            string platform = path.Substring(0, slash);
            string name = path.Substring(slash + 1);
            string bundles = Path.Combine(dataDir, "bundles");
            JsonData json;
            if (name == platform)
            {
                StringBuilder names = new StringBuilder();
                foreach (string dir in Directory.GetDirectories(bundles, "*", SearchOption.AllDirectories))
                {
                    if (Directory.GetFiles(dir).Length > 0) names.Append(Path.GetRelativePath(bundles, dir).Replace('\\', '/')).Append('\n');
                }
                return Encoding.UTF8.GetBytes(names.ToString());
            }
            else
            {
                string dir = Path.Combine(bundles, name);
                if (!Directory.Exists(dir)) return null;
                json = new JsonData();
                json.SetJsonType(JsonType.Object);
                foreach (string file in Directory.GetFiles(dir))
                {
                    json[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
                }
            }
            return Encoding.UTF8.GetBytes(json.ToJson());
        }
    }
}
