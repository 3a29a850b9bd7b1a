// Small replacement of the video management server, written for this project's tests and example.
// HTTP side: Basic authentication, the handful of GET commands the client sends, and a record
// line for every bookmark, event, PTZ move and preset activation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace VmsServer
{
    public class VmsHttpServer : IDisposable
    {
        const string Ok = "{\"error\":\"0\",\"errorString\":\"\"}";

        readonly int port;
        readonly string user;
        readonly string password;
        readonly string serverId;
        readonly IList<Camera> cameras;
        readonly List<string> records = new List<string>();
        HttpListener listener;

        public VmsHttpServer(int port, string user, string password, string serverId, IList<Camera> cameras)
        {
            this.port = port;
            this.user = user;
            this.password = password;
            this.serverId = serverId;
            this.cameras = cameras;
        }

        public IList<string> Records
        {
            get
            {
                lock (records)
                {
                    return records.ToList();
                }
            }
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
            listener.Start();
            var thread = new Thread(AcceptLoop) { IsBackground = true, Name = "VmsHttpServer" };
            thread.Start();
        }

        public void Dispose()
        {
            var l = listener;
            listener = null;
            if (l != null)
            {
                l.Close();
            }
        }

        void AcceptLoop()
        {
            while (true)
            {
                var l = listener;
                if (l == null || !l.IsListening)
                {
                    return;
                }
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    return; // listener stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (!Authorized(context.Request.Headers["Authorization"]))
                {
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"VMS\"");
                    Send(response, 401, "text/plain", "unauthorized");
                    return;
                }
                var raw = context.Request.RawUrl ?? "/";
                var q = raw.IndexOf('?');
                var path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
                var query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));
                if (context.Request.HttpMethod != "GET")
                {
                    Send(response, 404, "text/plain", "not found");
                    return;
                }
                Route(response, path, query);
            }
            catch (ObjectDisposedException)
            {
                // The listener already answered and closed this request (e.g. a 411 for a body
                // without length), or it is shutting down.
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("VMS request failed: " + ex.Message);
                try
                {
                    Send(response, 500, "text/plain", "internal error");
                }
                catch (Exception)
                {
                }
            }
        }

        void Route(HttpListenerResponse response, string path, Dictionary<string, string> query)
        {
            switch (path)
            {
                case "/api/moduleInformation":
                    if (Get(query, "format") == "xml")
                    {
                        Send(response, 200, "application/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<reply><id>"
                            + SecurityElement.Escape(serverId) + "</id><name>VMS</name><version>1.0</version></reply>\n");
                        return;
                    }
                    var id = Json(serverId);
                    SendJson(response, "{\"reply\":{\"id\":" + id + ",\"localSystemId\":" + id
                        + ",\"name\":\"VMS\",\"version\":\"1.0\"}}");
                    return;
                case "/ec2/getCamerasEx":
                    Send(response, 200, "application/xml; charset=utf-8", CamerasXml());
                    return;
                case "/api/pingSystem":
                    SendJson(response, Ok);
                    return;
                case "/ec2/getStatusList":
                    var statusCamera = Find(Get(query, "id"));
                    SendJson(response, statusCamera == null
                        ? "{\"error\":\"1\",\"errorString\":\"unknown camera\",\"reply\":[]}"
                        : "{\"error\":\"0\",\"reply\":[{\"id\":" + Json(statusCamera.Id) + ",\"status\":" + Json(statusCamera.Status) + "}]}");
                    return;
                case "/api/ptz":
                    Ptz(response, query);
                    return;
                case "/ec2/bookmarks/add":
                    var bookmarkCamera = Find(Get(query, "cameraId"));
                    if (bookmarkCamera == null)
                    {
                        SendJson(response, "{\"error\":\"1\",\"errorString\":\"unknown camera\"}");
                        return;
                    }
                    Record("BOOKMARK camera=" + bookmarkCamera.Id + " name=" + Get(query, "name")
                        + " description=" + Get(query, "description") + " startTime=" + Get(query, "startTime")
                        + " duration=" + Get(query, "duration"));
                    SendJson(response, Ok);
                    return;
                case "/api/createEvent":
                    CreateEvent(response, query);
                    return;
            }
            if (path.StartsWith("/hls/", StringComparison.Ordinal))
            {
                // A clip request is answered with a short text body naming the camera, the format,
                // pos and duration, not with media data. An HLS endpoint serving recorded video
                // returns playable segments or playlists.
                var file = path.Substring("/hls/".Length);
                var dot = file.LastIndexOf('.');
                var clipCamera = dot > 0 ? Find(file.Substring(0, dot)) : null;
                if (clipCamera != null)
                {
                    Send(response, 200, "application/octet-stream", "placeholder clip: camera=" + clipCamera.Id
                        + " format=" + file.Substring(dot + 1) + " pos=" + Get(query, "pos")
                        + " duration=" + Get(query, "duration"));
                    return;
                }
            }
            Send(response, 404, "text/plain", "not found");
        }

        void Ptz(HttpListenerResponse response, Dictionary<string, string> query)
        {
            var camera = Find(Get(query, "cameraId"));
            if (camera == null || !camera.IsPtz)
            {
                Send(response, 500, "application/json", "{\"error\":\"1\",\"errorString\":\"not a PTZ camera\"}");
                return;
            }
            switch (Get(query, "command"))
            {
                case "ContinuousMovePtzCommand":
                    Record("PTZ camera=" + camera.Id + " x=" + Get(query, "xSpeed") + " y=" + Get(query, "ySpeed")
                        + " z=" + Get(query, "zSpeed"));
                    SendJson(response, Ok);
                    return;
                case "GetPresetsPtzCommand":
                    var presets = camera.Presets.Select(p => "{\"id\":" + Json(p.Key) + ",\"name\":" + Json(p.Value) + "}");
                    SendJson(response, "{\"error\":\"0\",\"errorString\":\"\",\"reply\":[" + string.Join(",", presets) + "]}");
                    return;
                case "ActivatePresetPtzCommand":
                    var presetId = Get(query, "presetId");
                    if (!camera.Presets.Any(p => p.Key == presetId))
                    {
                        SendJson(response, "{\"error\":\"1\",\"errorString\":\"unknown preset\"}");
                        return;
                    }
                    Record("PRESET camera=" + camera.Id + " preset=" + presetId);
                    SendJson(response, Ok);
                    return;
                default:
                    SendJson(response, "{\"error\":\"1\",\"errorString\":\"unsupported command\"}");
                    return;
            }
        }

        void CreateEvent(HttpListenerResponse response, Dictionary<string, string> query)
        {
            // metadata looks like {"cameraRefs":["id","id"]}; only the camera refs are read.
            var refs = new List<string>();
            var array = Regex.Match(Get(query, "metadata"), "\"cameraRefs\"\\s*:\\s*\\[(.*?)\\]");
            if (array.Success)
            {
                foreach (Match m in Regex.Matches(array.Groups[1].Value, "\"([^\"]*)\""))
                {
                    refs.Add(m.Groups[1].Value.Trim());
                }
            }
            var found = refs.Select(Find).ToList();
            if (found.Count == 0 || found.Contains(null))
            {
                SendJson(response, "{\"error\":\"1\",\"errorString\":\"unknown camera\"}");
                return;
            }
            Record("EVENT timestamp=" + Get(query, "timestamp") + " source=" + Get(query, "source")
                + " caption=" + Get(query, "caption") + " description=" + Get(query, "description")
                + " cameras=" + string.Join(",", found.Select(c => c.Id)));
            SendJson(response, Ok);
        }

        string CamerasXml()
        {
            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<reply>\n");
            foreach (var c in cameras)
            {
                xml.Append("<element><id>").Append(SecurityElement.Escape(c.Id))
                    .Append("</id><parentId>").Append(SecurityElement.Escape(c.ParentId))
                    .Append("</parentId><name>").Append(SecurityElement.Escape(c.Name))
                    .Append("</name><model>").Append(SecurityElement.Escape(c.Model))
                    .Append("</model><status>").Append(SecurityElement.Escape(c.Status))
                    .Append("</status></element>\n");
            }
            return xml.Append("</reply>\n").ToString();
        }

        bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                return pair == user + ":" + password;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        Camera Find(string id)
        {
            var wanted = Camera.NormalizeId(id);
            return wanted.Length == 0 ? null : cameras.FirstOrDefault(c => Camera.NormalizeId(c.Id) == wanted);
        }

        void Record(string line)
        {
            lock (records)
            {
                records.Add(line);
            }
            Console.WriteLine(line);
        }

        // Splits a raw query string; '+' is kept as it is, percent escapes are decoded.
        static Dictionary<string, string> ParseQuery(string raw)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in raw.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = part.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                result[key] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            return result;
        }

        static string Get(Dictionary<string, string> query, string key)
        {
            return query.TryGetValue(key, out var value) ? value : "";
        }

        static string Json(string text)
        {
            var sb = new StringBuilder("\"");
            foreach (var ch in text ?? "")
            {
                if (ch == '"' || ch == '\\')
                {
                    sb.Append('\\').Append(ch);
                }
                else if (ch < ' ')
                {
                    sb.Append("\\u").Append(((int)ch).ToString("x4"));
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.Append('"').ToString();
        }

        static void SendJson(HttpListenerResponse response, string body)
        {
            Send(response, 200, "application/json", body);
        }

        static void Send(HttpListenerResponse response, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
