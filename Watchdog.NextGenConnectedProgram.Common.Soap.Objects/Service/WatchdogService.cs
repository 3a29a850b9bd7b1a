/*
 * Talks to a video-surveillance server over HTTP. Each public call formats a relative path and
 * query string, resolves it against hostUrl, and sends it as a GET through GetRequest. Success is
 * then judged from the body text: a non-empty body, a substring match, or a JSON or XML parse. GET
 * requests carry a NetworkCredential, so HttpWebRequest answers the server's authentication
 * challenge itself. The PUT helpers build a Digest Authorization header by hand: a first attempt
 * that gets 401 parses realm and nonce into instance fields, computes the MD5 response, and
 * retries once through the underscore-named counterpart. Those digest fields, the nonce counter
 * and LastRequest/LastResponse are mutable state shared by every call on one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Extensions;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.JSON.Preset;

namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service
{
    /// <summary>
    /// Client for one surveillance server at hostUrl. Every call below builds a path relative to
    /// hostUrl and sends it with the stored user name and password; port is never used when
    /// building the request.
    /// </summary>
    public class WatchdogService : Service
    {
        /// <summary>
        /// Shape of the module information reply. The lowercase property names are the JSON keys
        /// themselves, because DataContractJsonSerializer maps a type without data-contract
        /// attributes by its public property names. A key that is missing from the body leaves its
        /// property null.
        /// </summary>
        public class ModuleInfo
        {
            public string id { get; set; }
            public string localSystemId { get; set; }
            public string name { get; set; }
            public string version { get; set; }

            public override string ToString()
            {
                // Example: name "Server1", version "5.0" and id "abc" give "Name: Server1,
                // Version: 5.0, ID: abc"; null members print as empty text.
                return string.Format("Name: {0}, Version: {1}, ID: {2}", name, version, id);
            }
        }
        /// <summary>
        /// Json reply
        /// </summary>
        public class JsonReply
        {
            /// <summary>
            /// The body is expected to wrap the module data in an outer object, as
            /// {"reply":{"id":...,"name":...}}. This property matches that outer key.
            /// </summary>
            public ModuleInfo reply { get; set; }

            /// <summary>
            /// Load JSonReply from json string
            /// </summary>
            /// <param name="json">Json string</param>
            /// <returns>JSonReply</returns>
            public static JsonReply FromJson(string json)
            {
                // Any failure is swallowed and turns into a null result. That covers malformed
                // JSON, and also a null json, because Encoding.GetBytes throws on null.
                try
                {
                    var serializer = new DataContractJsonSerializer(typeof(JsonReply));
                    using (var stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(json)))
                    {
                        return serializer.ReadObject(stream) as JsonReply;
                    }
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        private System.Uri hostUrl;
        private int port;
        private string userName;
        private string password;
        /// <summary>
        /// WWW-Authenticate values are appended here on every 401 and never cleared. The parsing
        /// loops overwrite realm and nonce on each matching token, so the newest challenge,
        /// appended last, wins.
        /// </summary>
        private string strHeaders;

        private string[] realmArray;
        private string[] nonceArray;

        /// <summary>
        /// Realm and nonce from the latest 401 challenge. They are reused for every later PUT until
        /// another 401 replaces them.
        /// </summary>
        private string strRealm;
        private string strNonce;
        /// <summary>
        /// Client nonce, taken as the first 16 hex characters of a new GUID with its dashes
        /// removed.
        /// </summary>
        private string strCnonce;
        private string strNc;

        /// <summary>
        /// Digest nonce count. It is reset to 0 on each 401 and incremented before each header is
        /// built. strNc holds it padded to eight digits, so 1 becomes "00000001".
        /// </summary>
        private int intNc;

        private string strResponse;
        /// <summary>
        /// Stays null until the first 401 has been handled. Once it is set, each PUT helper builds
        /// a fresh header before sending instead of waiting for a challenge.
        /// </summary>
        private string strAuth;

        private string strHa1;
        private string strHa2;

        /// <summary>
        /// Set by PutRequest and PutBinaryRequest. update_auth reads strUri for the header's uri
        /// field, so these two fields must hold the current request when it runs.
        /// </summary>
        private string strMethod;
        private string strUri;
        private HttpWebResponse response;

        /// <summary>
        /// Only GetRequest writes these. PUT and file-download calls leave them unchanged.
        /// </summary>
        public string LastRequest = "";
        public string LastResponse = "";

        /// <summary>
        /// Request timeout in milliseconds. The value -1 leaves HttpWebRequest's own default in
        /// place.
        /// </summary>
        private int _timeout = -1;
        public WatchdogService(Uri hostUrl, string userName = "admin", string password = "admin", int port = 80, int timeout = -1)
        {
            // Only hostUrl is checked. A null userName or password is stored as given.
            if (hostUrl == null)
            {
                throw new ArgumentNullException("hostUrl");
            }

            this.userName = userName;
            this.password = password;
            this.hostUrl = hostUrl;
            this.port = port;
            _timeout = timeout;
            // This handler goes on the process-wide ServicePointManager callback, so it applies to
            // every HTTPS request in the process, and each new instance adds one more handler. It
            // accepts a certificate only when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback +=
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

        }

        public ModuleInfo GetServerInfo()
        {
            // The query asks for json, which the body is parsed as below; if the text does not
            // parse, the method returns null.
            string command = string.Format("/api/moduleInformation?format=json");

            // A connection failure or an HTTP error status throws out of GetRequest rather than
            // producing the null return.
            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response))
            {
                var reply = JsonReply.FromJson(response);

                if (reply != null)
                {
                    return reply.reply;
                }
            }
            return null;
        }
 
        public override reply GetCameras()
        {
            // The body is read as XML into the reply type through the FromXml extension.
            string cameraList = string.Format("/ec2/getCamerasEx?format=xml");

            string response = this.GetRequest(
                new Uri(hostUrl, cameraList).AbsoluteUri, userName, password, "");

            reply result = null;

            // The two failure modes differ: an empty body returns null, while a body that fails to
            // parse rethrows the parse exception.
            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    result = response.FromXml<reply>();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
                return null;

            return result;
        }

        /// <summary>
        /// Any non-empty body counts as reachable. An unreachable host or an error status throws
        /// from GetRequest instead of returning false.
        /// </summary>
        public override bool Ping()
        {
            string pingCommand = string.Format("/api/pingSystem");

            var response = this.GetRequest(
                new Uri(hostUrl, pingCommand).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response))
            {
                return true;
            }

            return false;
        }

        public override bool IsCameraRecording(string cameraID)
        {
            // cameraID is inserted without escaping or validation. A null or empty id simply
            // leaves the id query value empty.
            string statusCommand = string.Format("/ec2/getStatusList?id={0}", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, statusCommand).AbsoluteUri, userName, password, "");

            // Case-insensitive substring search over the whole body, so "recording" appearing in
            // any field of the status reply yields true.
            if (!string.IsNullOrEmpty(response) && response.ToLower().Contains("recording"))
            {
                return true;
            }

            return false;
        }

        public override bool IsCameraOnline(string cameraID)
        {
            string statusCommand = string.Format("/ec2/getStatusList?id={0}", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, statusCommand).AbsoluteUri, userName, password, "");

            // Any non-empty body that does not mention "offline", in any letter case, is treated
            // as online. An empty body gives false.
            if (!string.IsNullOrEmpty(response) && !response.ToLower().Contains("offline"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the arguments up front, so bad input throws before any network work starts.
        /// format becomes the file extension after the camera id, and startTime is passed through
        /// as the pos value without escaping.
        /// </summary>
        public async override Task GetVideoFromFileAsync(string FileName, string cameraID, string format, string startTime, double durationSec)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            if (string.IsNullOrEmpty(startTime))
            {
                throw new ArgumentNullException("startTime");
            }

            if (durationSec <= 0)
            {
                throw new ArgumentOutOfRangeException("durationSec");
            }

            // /hls/{f293c25e-6acd-e6d1-7d8c-e79f28f39e72}.hlv?pos=2020-03-10T18:39:09.180.000Z&duration=0.7
            string command = string.Format("/hls/{0}.{1}?pos={2}&duration={3}", cameraID, format, startTime, durationSec);

            // Task.Run moves the blocking download onto the thread pool. Exceptions from it
            // surface when the returned task is awaited. The file at FileName is created or
            // overwritten.
            await Task.Run(() =>
            {
                this.GetRequestBytesFromFile(
                    FileName, new Uri(hostUrl, command).AbsoluteUri, userName, password, "");
            });
        }
        /// <summary>
        /// All PTZ moves send ContinuousMovePtzCommand with one speed set to ±1: x pans right (+)
        /// or left (−), y tilts up (+) or down (−), z zooms in (+) or out (−). The camera keeps
        /// moving until a call with all zeros.
        /// </summary>
        public override bool PTZCameraContinuesMoveRight(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            string command = string.Format("/api/ptz?cameraId={0}&command=ContinuousMovePtzCommand&xSpeed=1&ySpeed=0&zSpeed=0", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            // Success requires the literal text "error":"0", with the zero quoted as a string. Any
            // other body, such as an error code, gives false.
            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// All three speeds at 0 end a continuous move started by any of the directional calls.
        /// </summary>
        public override bool PTZCameraContinuesMoveStop(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            string command = string.Format("/api/ptz?cameraId={0}&command=ContinuousMovePtzCommand&xSpeed=0&ySpeed=0&zSpeed=0", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;

        }
        /// <summary>
        /// xSpeed -1 pans left; the same success test is applied to the body.
        /// </summary>
        public override bool PTZCameraContinuesMoveLeft(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            string command = string.Format("/api/ptz?cameraId={0}&command=ContinuousMovePtzCommand&xSpeed=-1&ySpeed=0&zSpeed=0", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// ySpeed 1 tilts up.
        /// </summary>
        public override bool PTZCameraContinuesMoveUp(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            string command = string.Format("/api/ptz?cameraId={0}&command=ContinuousMovePtzCommand&xSpeed=0&ySpeed=1&zSpeed=0", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ySpeed -1 tilts down.
        /// </summary>
        public override bool PTZCameraContinuesMoveDown(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            string command = string.Format("/api/ptz?cameraId={0}&command=ContinuousMovePtzCommand&xSpeed=0&ySpeed=-1&zSpeed=0", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// zSpeed 1 zooms in.
        /// </summary>
        public override bool PTZCameraContinuesZoomIn(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            string command = string.Format("/api/ptz?cameraId={0}&command=ContinuousMovePtzCommand&xSpeed=0&ySpeed=0&zSpeed=1", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// zSpeed -1 zooms out.
        /// </summary>
        public override bool PTZCameraContinuesZoomOut(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            string command = string.Format("/api/ptz?cameraId={0}&command=ContinuousMovePtzCommand&xSpeed=0&ySpeed=0&zSpeed=-1", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }

        public override Presets PTZCameraGetPresets(string cameraID)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            //api/ptz?cameraId=1a5fb290-79b9-4b5b-8c1c-6cc26f606ad6&command=GetPresetsPtzCommand
            string command = string.Format("/api/ptz?cameraId={0}&command=GetPresetsPtzCommand", cameraID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            // The body is parsed as Presets JSON only after the success marker is found. Otherwise
            // the method returns null without parsing.
            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return response.FromJSON<Presets>();
            }

            return null;
        }

        /// <summary>
        /// presetID is validated before cameraID, so when both are empty the reported parameter is
        /// presetID. The preset is requested with a fixed speed of 1.
        /// </summary>
        public override bool PTZCameraGotoPreset(string cameraID, string presetID)
        {
            if (string.IsNullOrEmpty(presetID))
            {
                throw new ArgumentNullException("presetID");
            }

            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            //api/ptz?cameraId=1a5fb290-79b9-4b5b-8c1c-6cc26f606ad6&command=ActivatePresetPtzCommand&presetId=1&speed=1
            string command = string.Format(
                "/api/ptz?cameraId={0}&command=ActivatePresetPtzCommand&presetId={1}&speed=1",
                cameraID, presetID);

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }

        public override bool AddBookmark(string cameraID, string name, DateTime startDateTime, int durationMilliseconds, string description)
        {
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrEmpty(description))
            {
                throw new ArgumentNullException("description");
            }

            // DateTime subtraction ignores Kind, so the count is taken on whatever clock
            // startDateTime uses. Example: 1970-01-01 00:00:01.5 gives 1500 ms, which Math.Round
            // leaves at 1500.
            var startOfEpoch = new DateTime(1970, 1, 1);
            var timer = startDateTime - startOfEpoch;

            // The placeholders are out of order on purpose to match the argument list: {3} is
            // start, {4} duration, {5} description, {6} the timeout 0, {7} the tag. name and
            // description are URL-escaped, so '&' or '#' in them stays part of their value.
            string command = string.Format(
                "/ec2/bookmarks/add?guid={0}&cameraId={1}&name={2}&description={5}&timeout={6}&startTime={3}&duration={4}&tag={7}",
                Guid.NewGuid().ToString(), cameraID, Uri.EscapeDataString(name), Math.Round(timer.TotalMilliseconds),
                durationMilliseconds, Uri.EscapeDataString(description), 0, "DW Spectrum");

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            // Each call sends a new GUID, so repeating a call creates a second bookmark rather
            // than updating the first. The result uses the same quoted-zero success test as the
            // PTZ calls.
            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Timestamp, source, caption, description and the camera reference reach the server;
        /// source, caption and description are URL-escaped.
        /// </summary>
        public override bool SendGenericEvent(string cameraID, string source, string caption, string description, DateTime startTime)
        {
            // source may be null and is sent as an empty value. cameraID, caption and description
            // are required.
            if (string.IsNullOrEmpty(cameraID))
            {
                throw new ArgumentNullException("cameraID");
            }

            if (string.IsNullOrEmpty(caption))
            {
                throw new ArgumentNullException("caption");
            }

            if (string.IsNullOrEmpty(description))
            {
                throw new ArgumentNullException("description");
            }

            //hostUrl/api/createEvent?source=mySource& caption=myCaption& description=myDescription& timestamp=2015-08-25T05%3A45%3A00.450& metadata={"cameraRefs":["{3439e417-a725-7904-4cca-e294b1cf2312} "]}
            string command = string.Format("/api/createEvent?timestamp={0}&source={1}&caption={2}&description={5}&metadata={{\"cameraRefs\":[\"{3}\",\"{4}\"]}}",
                startTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"), Uri.EscapeDataString(source ?? ""), Uri.EscapeDataString(caption), cameraID, cameraID, Uri.EscapeDataString(description));

            var response = this.GetRequest(
                new Uri(hostUrl, command).AbsoluteUri, userName, password, "");

            // The timestamp is sent without a time-zone offset. Example: 2015-08-25 05:45:00.450
            // is written as 2015-08-25T05:45:00.450, and the {{ }} in the format become the
            // literal JSON braces of metadata.
            if (!string.IsNullOrEmpty(response) && response.Contains("\"error\":\"0\""))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every request creates and releases its own objects, and this override adds nothing to
        /// release.
        /// </summary>
        public override void CleanUp()
        {

        }
        /// <summary>
        /// Sends one authenticated GET and returns the whole body as text, recording the URL and
        /// outcome in LastRequest and LastResponse.
        /// </summary>
        private string GetRequest(string url, string userName, string password, string param)
        {
            // Only the empty string is rejected here.
            if (url == string.Empty)
            {
                throw new ArgumentNullException("url");
            }

            try
            {
                LastRequest = url;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.ContentType = "text/html, application/xhtml+xml, image/jxr, */*";
                // With credentials attached, HttpWebRequest answers a Basic or Digest challenge
                // itself, unlike the PUT helpers that build the header by hand.
                request.Credentials = new NetworkCredential(userName, password);

                if (_timeout != -1)
                {
                    request.Timeout = _timeout;
                }

                // GetResponse throws WebException for a non-success status, so callers see an
                // exception rather than an empty string.
                HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();

                using (System.IO.Stream responseStream = httpResponse.GetResponseStream())
                {
                    // The body is buffered in memory and then decoded as UTF-8, whatever charset
                    // the response declares.
                    System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                    responseStream.CopyTo(memoryStream);
                    memoryStream.Flush();
                    responseStream.Close();

                    memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

                    string bodyData = "";

                    using (System.IO.StreamReader reader = new System.IO.StreamReader(memoryStream, Encoding.UTF8))
                    {
                        bodyData = reader.ReadToEnd();
                        reader.Close();
                    }

                    memoryStream.Close();

                    LastResponse = bodyData;
                    return bodyData;

                }
            }
            catch (Exception ex)
            {
                // The exception text is kept in LastResponse before rethrowing, so the last
                // failure can be inspected afterwards.
                LastResponse = "EXception: " + ex.ToString();
                throw ex;
            }
        }

        /// <summary>
        /// Downloads the body of url straight into fileName in 4 KB chunks, so a large clip never
        /// sits whole in memory. No timeout is applied here, and LastRequest is not updated.
        /// </summary>
        private void GetRequestBytesFromFile(string fileName, string url, string userName, string password, string param)
        {
            if (url == string.Empty)
            {
                throw new ArgumentNullException("url");
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = "text/html;charset=gb2312";
            request.Credentials = new NetworkCredential(userName, password);

            HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();

            using (System.IO.Stream responseStream = httpResponse.GetResponseStream())
            {
                using (System.IO.FileStream outFile = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                {
                    byte[] buffer = new byte[4096];
                    int bytesRead;

                    // Read returns 0 only at the end of the stream, which ends the copy.
                    while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        outFile.Write(buffer, 0, bytesRead);
                    }
                }
            }
        }
        /// <summary>
        /// PutRequest
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <param name="param">param</param>
        /// <param name="commandType">commandType</param>
        /// <returns></returns>
        private string PutRequest(string url, string userName, string password, string param, string commandType)
        {
            if (url == string.Empty)
            {
                throw new ArgumentNullException("url");
            }

            // Flow: send with a precomputed Digest header if one exists. On a 401, parse the
            // challenge, compute digest values, and retry once through Put_Request.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = commandType;
            // ContentLength counts characters. ASCII encoding later writes one byte per character,
            // so the two lengths agree.
            request.ContentLength = param.Length;
            request.ContentType = "gzip, deflate";
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";


            strMethod = commandType;
            strUri = request.Address.AbsolutePath + request.Address.Query;


            // A nonce from an earlier 401 is reused with an incremented nc. That lets the request
            // carry credentials on the first try.
            if (strAuth != null)
            {
                strHa1 = update_ha1(userName, strRealm, password);
                strHa2 = update_ha2(strMethod, strUri);
                strCnonce = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16);
                intNc++;
                strNc = intNc.ToString().PadLeft(8, '0');
                strResponse = update_response(strHa1, strNonce, strNc, strCnonce, strHa2);
                update_auth(userName);
                // Headers.Add(string) splits "Authorization:Digest ..." at the first colon into
                // the header name and value.
                request.Headers.Add(strAuth);
            }
            try
            {

                if (param != string.Empty)
                {
                    byte[] MyData = Encoding.ASCII.GetBytes(param.ToString());
                    using (System.IO.Stream requestStream = request.GetRequestStream())
                        requestStream.Write(MyData, 0, MyData.Length);
                }

                response = (HttpWebResponse)request.GetResponse();

                StreamReader ResponseStream = new StreamReader(response.GetResponseStream(), Encoding.Default);
                string result = ResponseStream.ReadToEnd();

                ResponseStream.Close();

                return result;


            }
            catch (WebException webException)
            {
                // The 401 status is recognised from the exception message text. Any other
                // WebException goes to the rethrow below.
                if (webException.Message.Contains("401"))
                {
                    for (int i = 0; i < webException.Response.Headers.Count; i++)
                    {
                        if (webException.Response.Headers.Keys[i].CompareTo("WWW-Authenticate") == 0)
                            strHeaders += webException.Response.Headers[i];
                    }

                    webException.Response.Close();

                    // The challenge is split on spaces into tokens such as realm="abc",. Splitting
                    // that on '"' gives ["realm=", "abc", ","], so index 1 is the value.
                    string[] keyValues = strHeaders.Split(' ');

                    for (int i = 0; i < keyValues.Length; i++)
                    {
                        if (keyValues[i].Contains("realm"))
                        {
                            realmArray = keyValues[i].Split('\"');
                            strRealm = realmArray[1];
                        }

                        if (keyValues[i].Contains("nonce"))
                        {
                            nonceArray = keyValues[i].Split('\"');
                            strNonce = nonceArray[1];
                        }
                    }

                    // A new nonce restarts the count. intNc is incremented to 1 just below.
                    intNc = 0;

                    strHa1 = update_ha1(userName, strRealm, password);
                    strHa2 = update_ha2(strMethod, strUri);
                    strCnonce = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16);
                    intNc++;
                    strNc = intNc.ToString().PadLeft(8, '0');
                    strResponse = update_response(strHa1, strNonce, strNc, strCnonce, strHa2);
                    // These values are not sent. Put_Request recomputes them because strAuth is
                    // now set, and increments intNc again, so the retry goes out with nc 00000002
                    // and a fresh cnonce.
                    update_auth(userName);


                    // Put_Request has no 401 handling, so a second rejection propagates to the
                    // caller as a WebException.
                    return Put_Request(url, userName, password, param, commandType);

                }
                else
                {
                    throw;
                }

            }
        }

        /// <summary>
        /// Put_Request
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <param name="param">param</param>
        /// <param name="commandType">commandType</param>
        /// <returns>string</returns>
        private string Put_Request(string url, string userName, string password, string param, string commandType)
        {
            if (url == string.Empty)
            {
                throw new ArgumentNullException("url");
            }

            // Besides the hand-built header, Credentials are attached here, so HttpWebRequest can
            // also answer a challenge itself.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = commandType;
            request.Credentials = new NetworkCredential(userName, password);
            request.ContentLength = param.Length;

            request.ContentType = "gzip, deflate";
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

            // The local uri is hashed into HA2, while update_auth writes the strUri field into the
            // header. Both come from the same URL when this is called from PutRequest.
            string uri = request.Address.AbsolutePath + request.Address.Query;

            if (strAuth != null)
            {
                strHa1 = update_ha1(userName, strRealm, password);
                strHa2 = update_ha2(commandType, uri);
                strCnonce = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16);
                intNc++;
                strNc = intNc.ToString().PadLeft(8, '0');
                strResponse = update_response(strHa1, strNonce, strNc, strCnonce, strHa2);
                update_auth(userName);
                request.Headers.Add(strAuth);
            }

            if (param != string.Empty)
            {
                byte[] MyData = Encoding.ASCII.GetBytes(param.ToString());

                using (System.IO.Stream requestStream = request.GetRequestStream())
                    requestStream.Write(MyData, 0, MyData.Length);
            }

            response = (HttpWebResponse)request.GetResponse();

            StreamReader ResponseStream = new StreamReader(response.GetResponseStream(), Encoding.Default);
            string result = ResponseStream.ReadToEnd();
            ResponseStream.Close();

            return result;
        }

        /// <summary>
        /// Reads the whole file into memory and PUTs it. With an empty fileName the body is null
        /// and a zero-length PUT is sent.
        /// </summary>
        public string UploadFile(string url, string userName, string password, string fileName, int timeout = -1)
        {
            // content stays null for a null or empty fileName. A missing file throws from the
            // FileStream constructor before any request is made.
            byte[] content = null;
            if (!string.IsNullOrEmpty(fileName))
            {
                using (System.IO.FileStream fsSource = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    // The buffer is sized to the whole file length, so the entire upload is held
                    // in memory.
                    content = new byte[fsSource.Length];

                    int numBytesToRead = (int)fsSource.Length;
                    int n = fsSource.Read(content, 0, numBytesToRead);

                    while (n > 0)
                    {
                        n = fsSource.Read(content, 0, content.Length);
                    }
                }
            }

            // timeout is forwarded in milliseconds; -1 keeps the HttpWebRequest default.
            return this.PutBinaryRequest(url, userName, password, content, "PUT", timeout);
        }


        /// <summary>
        /// PutBinaryRequest
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <param name="body">body</param>
        /// <param name="commandType">commandType</param>
        /// <param name="timeout">timeout</param>
        /// <returns>string</returns>
        private string PutBinaryRequest(string url, string userName, string password, byte[] body, string commandType, int timeout = -1)
        {
            if (url == string.Empty)
            {
                throw new ArgumentNullException("url");
            }

            // Follows the same digest flow as PutRequest, but with a byte body and an optional
            // timeout. On a 401 it retries once through PutBinary_Request.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = commandType;
            // A null body sends ContentLength 0 and skips opening the request stream below.
            request.ContentLength = body != null ? body.Length : 0;
            request.ContentType = "application/binary";
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

            request.KeepAlive = true;

            if (timeout != -1)
            {
                request.Timeout = timeout;
            }

            strMethod = commandType;
            strUri = request.Address.AbsolutePath + request.Address.Query;


            // The header is precomputed from the previous challenge exactly as in PutRequest.
            if (strAuth != null)
            {
                strHa1 = update_ha1(userName, strRealm, password);
                strHa2 = update_ha2(strMethod, strUri);
                strCnonce = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16);
                intNc++;
                strNc = intNc.ToString().PadLeft(8, '0');
                strResponse = update_response(strHa1, strNonce, strNc, strCnonce, strHa2);
                update_auth(userName);
                request.Headers.Add(strAuth);
            }
            try
            {

                if (body != null)
                {
                    using (System.IO.Stream requestStream = request.GetRequestStream())
                        requestStream.Write(body, 0, body.Length);//PUT Data
                }

                response = (HttpWebResponse)request.GetResponse();

                StreamReader ResponseStream = new StreamReader(response.GetResponseStream(), Encoding.Default);
                string result = ResponseStream.ReadToEnd();

                ResponseStream.Close();

                return result;
            }
            catch (WebException webException)
            {
                // Same challenge parsing as PutRequest: tokens are split on spaces, and the last
                // realm and nonce values found win.
                if (webException.Message.Contains("401"))
                {
                    for (int i = 0; i < webException.Response.Headers.Count; i++)
                    {
                        if (webException.Response.Headers.Keys[i].CompareTo("WWW-Authenticate") == 0)
                        {
                            strHeaders += webException.Response.Headers[i];
                        }
                    }

                    webException.Response.Close();

                    string[] keyValues = strHeaders.Split(' ');

                    for (int i = 0; i < keyValues.Length; i++)
                    {
                        if (keyValues[i].Contains("realm"))
                        {
                            realmArray = keyValues[i].Split('\"');
                            strRealm = realmArray[1];
                        }

                        if (keyValues[i].Contains("nonce"))
                        {
                            nonceArray = keyValues[i].Split('\"');
                            strNonce = nonceArray[1];
                        }
                    }

                    intNc = 0;

                    strHa1 = update_ha1(userName, strRealm, password);
                    strHa2 = update_ha2(strMethod, strUri);
                    strCnonce = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16);
                    intNc++;
                    strNc = intNc.ToString().PadLeft(8, '0');
                    strResponse = update_response(strHa1, strNonce, strNc, strCnonce, strHa2);
                    update_auth(userName);

                    // One retry only. A second 401 from PutBinary_Request propagates as a
                    // WebException.
                    return this.PutBinary_Request(url, userName, password, body, commandType, timeout);
                }
                else
                {
                    throw;
                }
            }
        }
        /// <summary>
        ///  PutBinary_Request
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <param name="body">body</param>
        /// <param name="commandType">commandType</param>
        /// <param name="timeout">timeout</param>
        /// <returns>string</returns>
        private string PutBinary_Request(string url, string userName, string password, byte[] body, string commandType, int timeout = -1)
        {
            if (url == string.Empty)
            {
                throw new ArgumentNullException("url");
            }

            // Retry half of PutBinaryRequest: it builds a new request with the digest fields
            // already set and sends the same body.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = commandType;
            request.Credentials = new NetworkCredential(userName, password);
            request.ContentLength = body != null ? body.Length : 0;
            request.ContentType = "application/binary";
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

            request.KeepAlive = true;

            string uri = request.Address.AbsolutePath + request.Address.Query;

            // strAuth was set just before this call, so this branch always runs on the retry path,
            // with intNc now 2.
            if (strAuth != null)
            {
                strHa1 = update_ha1(userName, strRealm, password);
                strHa2 = update_ha2(commandType, uri);
                strCnonce = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16);
                intNc++;
                strNc = intNc.ToString().PadLeft(8, '0');
                strResponse = update_response(strHa1, strNonce, strNc, strCnonce, strHa2);
                update_auth(userName);
                request.Headers.Add(strAuth);
            }

            if (timeout != -1)
            {
                request.Timeout = timeout;// timeout session
            }

            if (body != null)
            {
                using (System.IO.Stream requestStream = request.GetRequestStream())
                    requestStream.Write(body, 0, body.Length);//PUT Data
            }

            response = (HttpWebResponse)request.GetResponse();

            StreamReader ResponseStream = new StreamReader(response.GetResponseStream(), Encoding.Default);
            string result = ResponseStream.ReadToEnd();
            ResponseStream.Close();

            return result;
        }

        #region Update
        /// <summary>
        /// update_ha1
        /// </summary>
        /// <param name="userName">userName</param>
        /// <param name="realm">realm</param>
        /// <param name="pwd">pwd</param>
        /// <returns>string</returns>
        private string update_ha1(string userName, string realm, string pwd)
        {
            // HA1 is the MD5 of "user:realm:password". Encoding.Default is used for the bytes, so
            // non-ASCII credentials hash according to the platform's default encoding.
            MD5 md5 = new MD5CryptoServiceProvider();
            string current = userName + ":" + realm + ":" + pwd;
            byte[] str = Encoding.Default.GetBytes(current);
            byte[] enstr1 = md5.ComputeHash(str);
            md5.Clear();

            string enstr2 = "";
            for (int i = 0; i < enstr1.Length; i++)
            {
                // Each byte becomes two lowercase hex characters; 0x0a gives "a", which is padded
                // to "0a". The 16 MD5 bytes therefore yield 32 characters.
                enstr2 += enstr1[i].ToString("x").PadLeft(2, '0');
            }

            return enstr2;
        }
        /// <summary>
        /// update_ha2
        /// </summary>
        /// <param name="method">method</param>
        /// <param name="uri">uri</param>
        /// <returns>string</returns>
        private string update_ha2(string method, string uri)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // HA2 is the MD5 of "method:uri", for example "PUT:/a/b?x=1".
            string current = method + ":" + uri;
            byte[] str = Encoding.Default.GetBytes(current);
            byte[] enstr1 = md5.ComputeHash(str);
            md5.Clear();
            string enstr2 = "";

            for (int i = 0; i < enstr1.Length; i++)
            {
                enstr2 += enstr1[i].ToString("x").PadLeft(2, '0');
            }

            return enstr2;
        }
        /// <summary>
        /// update_response
        /// </summary>
        /// <param name="ha1">ha1</param>
        /// <param name="nonce">nonce</param>
        /// <param name="nc">nc</param>
        /// <param name="cnonce">cnonce</param>
        /// <param name="ha2">ha2</param>
        /// <returns>string</returns>
        private string update_response(string ha1, string nonce, string nc, string cnonce, string ha2)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // Combines the parts as HA1:nonce:nc:cnonce:auth:HA2, with qop fixed to auth. Example:
            // nc "00000001" and cnonce "0123456789abcdef" sit between the nonce and "auth".
            string current = ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":auth:" + ha2;
            byte[] str = Encoding.Default.GetBytes(current);
            byte[] enstr1 = md5.ComputeHash(str);
            md5.Clear();
            string enstr2 = "";

            for (int i = 0; i < enstr1.Length; i++)
            {
                enstr2 += enstr1[i].ToString("x").PadLeft(2, '0');
            }

            return enstr2;
        }
        /// <summary>
        /// update_auth
        /// </summary>
        /// <param name="userName">userName</param>
        private void update_auth(string userName)
        {
            // Builds the complete header line from the current field values: username, realm,
            // nonce, uri, algorithm MD5, response, qop, nc and cnonce. strResponse, strNc and
            // strCnonce must already be updated before this runs.
            strAuth = "Authorization:";
            strAuth += "Digest ";
            strAuth += "username=" + "\"" + userName + "\"" + ", ";
            strAuth += "realm=" + "\"" + strRealm + "\"" + ", ";
            strAuth += "nonce=" + "\"" + strNonce + "\"" + ", ";
            strAuth += "uri=" + "\"" + strUri + "\"" + ", ";
            strAuth += "algorithm=MD5" + ", ";
            strAuth += "response=" + "\"" + strResponse + "\"" + ", ";
            strAuth += "qop=auth" + ", ";
            strAuth += "nc=" + "\"" + strNc + "\"" + ", ";
            strAuth += "cnonce=" + "\"" + strCnonce + "\"";
        }
        #endregion
    }
}
