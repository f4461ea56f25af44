// Stand-in for the save-data backup server (player_saveddata_upload.php / player_saveddata_download.php) that
// Gatekeeper posts to. A small HTTP server on 127.0.0.1 answering the two form posts with the result codes that
// Gatekeeper reads. Written from Gatekeeper's calls and UIBackUpToolController's result comments.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace BackupServer
{
    public class Server
    {
        public const string UploadPath = "/player_saveddata_upload.php";
        public const string DownloadPath = "/player_saveddata_download.php";

        // "-5": savedata over 1.5 MB
        public const int MaxSaveDataBytes = 1536 * 1024;

        public class Entry
        {
            public string pass { get; set; }
            public string savedata { get; set; }
        }

        private readonly string dataFile;
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private HttpListener listener;

        public int port { get; private set; }

        // dataDir: a folder to keep the backups in (backups.json); null keeps them in memory only
        public Server(string dataDir = null)
        {
            if (dataDir != null)
            {
                Directory.CreateDirectory(dataDir);
                dataFile = Path.Combine(dataDir, "backups.json");
                if (File.Exists(dataFile))
                {
                    entries = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(dataFile));
                }
            }
        }

        // port 0 takes a free port (read it back from `port`)
        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            this.port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(serve);
        }

        public void Stop()
        {
            listener.Close();
        }

        private async Task serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                answer(context);
            }
        }

        private void answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string path = request.Url.AbsolutePath;

            if (request.HttpMethod != "POST" || (path != UploadPath && path != DownloadPath))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }

            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            NameValueCollection form = HttpUtility.ParseQueryString(body);

            string result;
            lock (entries)
            {
                result = path == UploadPath ? upload(form) : download(form);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(result);
            response.StatusCode = 200;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static bool missing(NameValueCollection form, params string[] names)
        {
            foreach (var name in names)
            {
                if (string.IsNullOrEmpty(form[name]))
                {
                    return true;
                }
            }
            return false;
        }

        private string upload(NameValueCollection form)
        {
            if (missing(form, "email", "pass", "deviceID", "savedata", "keyCode"))
            {
                return "-4";
            }
            string email = form["email"];
            string pass = form["pass"];
            string savedata = form["savedata"];

            if (Encoding.UTF8.GetByteCount(savedata) > MaxSaveDataBytes)
            {
                return "-5";
            }
            Entry entry;
            if (entries.TryGetValue(email, out entry) && entry.pass != pass)
            {
                return "-2";
            }

            entries[email] = new Entry { pass = pass, savedata = savedata };
            if (dataFile != null)
            {
                File.WriteAllText(dataFile, JsonSerializer.Serialize(entries));
            }
            return "0";
        }

        private string download(NameValueCollection form)
        {
            if (missing(form, "email", "pass", "deviceID", "keyCode"))
            {
                return "-4";
            }
            Entry entry;
            if (!entries.TryGetValue(form["email"], out entry) || entry.pass != form["pass"])
            {
                return "-1";
            }
            return entry.savedata;
        }
    }
}
