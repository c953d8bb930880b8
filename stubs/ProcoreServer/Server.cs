// Stand-in for the Procore service: one HttpListener on 127.0.0.1 with its state in memory, the
// companies and projects seeded from a JSON file. The sign-in endpoints are a plain stand-in
// (authorize redirects with a code, token by code with the PKCE verifier checked or by refresh
// token, revoke); the REST endpoints the add-in calls do their work on the state: a bearer token
// is checked, resources are listed and added, tasks are listed, created or updated by source_uid
// through tasks/sync, and deleted. Repeated slashes in a path are merged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace ProcoreServer
{
    public class Server
    {
        /// <summary>
        /// This value is sent to clients as expires_in, but tokens in this stub never expire. An
        /// access token stays valid until it is refreshed or revoked, whereas Procore's access
        /// tokens stop working once they expire.
        /// </summary>
        private const int ExpiresIn = 7200;
        private static readonly string[] DateFields = { "start_datetime", "finish_datetime", "actual_start", "actual_finish", "baseline_start", "baseline_finish" };

        private readonly HttpListener Listener = new HttpListener();
        private readonly object Lock = new object();
        private readonly JArray Companies;
        private readonly JArray Projects;
        private readonly Dictionary<long, JArray> Resources = new Dictionary<long, JArray>();
        private readonly Dictionary<long, JArray> Tasks = new Dictionary<long, JArray>();
        private readonly Dictionary<string, string[]> Codes = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string> RefreshTokens = new Dictionary<string, string>();
        private readonly HashSet<string> AccessTokens = new HashSet<string>();
        private long NextId = 500000;

        public Server(string seedPath)
        {
            JObject seed = JObject.Parse(File.ReadAllText(seedPath));
            Companies = (JArray)seed["companies"];
            Projects = (JArray)seed["projects"];
        }

        public void Start(int port)
        {
            Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() { Listener.Close(); }

        /// <summary>A new access token with its refresh token, as the token endpoint answers.</summary>
        public JObject IssueTokens()
        {
            lock (Lock)
            {
                string access = NewToken(), refresh = NewToken();
                AccessTokens.Add(access);
                RefreshTokens[refresh] = access;
                return new JObject { ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = ExpiresIn, ["refresh_token"] = refresh };
            }
        }

        private void Serve()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext c;
                try { c = Listener.GetContext(); } catch (Exception) { return; }
                try
                {
                    lock (Lock) Handle(c);
                }
                catch (Exception e)
                {
                    // the client may be gone, or the server stopping
                    try { Reply(c, 500, new JObject { ["errors"] = e.Message }); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext c)
        {
            HttpListenerRequest req = c.Request;
            string path = Regex.Replace(req.Url.AbsolutePath, "/+", "/").TrimEnd('/');
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            var q = req.QueryString;

            // In this stub the code is issued at once, with no sign-in page and no check of the
            // client's id. Procore, by contrast, has the user sign in before it redirects back
            // with a code.
            if (path == "/oauth/authorize" && req.HttpMethod == "GET")
            {
                string code = NewToken();
                Codes[code] = new[] { q["code_challenge"], q["code_challenge_method"], q["redirect_uri"] };
                c.Response.Redirect(q["redirect_uri"] + "?code=" + code + "&state=" + Uri.EscapeDataString(q["state"] ?? ""));
                c.Response.Close();
                return;
            }
            if (path == "/oauth/token" && req.HttpMethod == "POST")
            {
                JObject form = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : FormBody(body);
                string access;
                // The client's id and secret are never checked here, whereas Procore refuses a
                // token request from a client it does not know.
                if ((string)form["grant_type"] == "authorization_code" && CodeIsGenuine(form))
                    Reply(c, 200, IssueTokens());
                else if ((string)form["grant_type"] == "refresh_token" && RefreshTokens.TryGetValue((string)form["refresh_token"] ?? "", out access))
                {
                    RefreshTokens.Remove((string)form["refresh_token"]);
                    AccessTokens.Remove(access);
                    Reply(c, 200, IssueTokens());
                }
                else
                    Reply(c, 401, new JObject { ["error"] = "invalid_grant" });
                return;
            }
            if (path == "/oauth/revoke" && req.HttpMethod == "POST")
            {
                string token = (string)JObject.Parse(body)["token"];
                AccessTokens.Remove(token);
                foreach (string r in RefreshTokens.Where(p => p.Value == token).Select(p => p.Key).ToList()) RefreshTokens.Remove(r);
                Reply(c, 200, new JObject());
                return;
            }

            string auth = req.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !AccessTokens.Contains(auth.Substring(7)))
            {
                Reply(c, 401, new JObject { ["errors"] = "Unauthorized" });
                return;
            }
            string[] parts = path.Split('/');  // "", "rest", "v1.0", resource, [id]
            string resource = parts.Length > 3 && parts[1] == "rest" ? parts[3] : "";
            string route = req.HttpMethod + " " + resource + (parts.Length > 4 ? "/" + parts[4] : "");
            JObject input = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : new JObject();
            long projectId = (long?)input["project_id"] ?? (q["project_id"] != null ? long.Parse(q["project_id"]) : 0);

            if (route == "GET companies")
                Reply(c, 200, Companies);
            else if (route == "GET projects")
                Reply(c, 200, new JArray(Projects.Where(p => (string)p["company_id"] == q["company_id"])));
            else if (Project(projectId) == null)
                Reply(c, 404, new JObject { ["errors"] = "Project not found" });
            else if (route == "GET resources")
                Reply(c, 200, List(Resources, projectId));
            else if (route == "POST resources")
            {
                var r = new JObject { ["id"] = NextId++, ["name"] = input["resource"]["name"], ["source_uid"] = input["resource"]["source_uid"] };
                List(Resources, projectId).Add(r);
                Reply(c, 201, r);
            }
            else if (route == "GET tasks" && Project(projectId)["schedule_tool"]?.Value<bool>() == false)
                Reply(c, 403, new JObject { ["errors"] = "The Schedule tool is not active in this project" });
            else if (route == "GET tasks")
                Reply(c, 200, List(Tasks, projectId));
            else if (route == "PATCH tasks/sync")
                Reply(c, 200, new JObject { ["entities"] = new JArray(input["updates"].Select(u => Sync(List(Tasks, projectId), (JObject)u))) });
            else if (req.HttpMethod == "DELETE" && resource == "tasks" && parts.Length == 5)
            {
                JToken t = List(Tasks, projectId).FirstOrDefault(x => (string)x["id"] == parts[4]);
                if (t == null) Reply(c, 404, new JObject { ["errors"] = "Task not found" });
                else { t.Remove(); Reply(c, 200, new JObject()); }
            }
            else
                Reply(c, 404, new JObject { ["errors"] = "Not found" });
        }

        /// <summary>
        /// Creates or updates the task with the update's source_uid. Start and finish are kept as
        /// start_datetime and finish_datetime, the name also as task_name; empty dates and an empty
        /// parent are kept as null.
        /// </summary>
        private JObject Sync(JArray tasks, JObject update)
        {
            JObject task = tasks.Cast<JObject>().FirstOrDefault(t => (string)t["source_uid"] == (string)update["source_uid"]);
            if (task == null)
            {
                task = new JObject { ["id"] = NextId++ };
                tasks.Add(task);
            }
            foreach (JProperty p in update.Properties())
                task[p.Name == "start" ? "start_datetime" : p.Name == "finish" ? "finish_datetime" : p.Name] = p.Value;
            task["task_name"] = task["name"];
            foreach (string f in DateFields.Concat(new[] { "parent_id" }))
                if ((string)task[f] == "") task[f] = null;
            return task;
        }

        private bool CodeIsGenuine(JObject form)
        {
            string[] issued;
            string code = (string)form["code"] ?? "", verifier = (string)form["code_verifier"] ?? "";
            if (!Codes.TryGetValue(code, out issued)) return false;
            Codes.Remove(code);
            string expected = issued[1] == "S256" ? Base64Url(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(verifier))) : verifier;
            return issued[0] == expected && issued[2] == (string)form["redirect_uri"];
        }

        private JToken Project(long id) { return Projects.FirstOrDefault(p => (long)p["id"] == id); }

        private static JArray List(Dictionary<long, JArray> lists, long projectId)
        {
            JArray l;
            if (!lists.TryGetValue(projectId, out l)) lists[projectId] = l = new JArray();
            return l;
        }

        private static JObject FormBody(string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            var o = new JObject();
            foreach (string k in form.AllKeys) o[k] = form[k];
            return o;
        }

        private static string NewToken()
        {
            byte[] b = new byte[24];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
            return Base64Url(b);
        }

        private static string Base64Url(byte[] b) { return Convert.ToBase64String(b).Replace('+', '-').Replace('/', '_').TrimEnd('='); }

        private static void Reply(HttpListenerContext c, int status, JToken json)
        {
            byte[] data = Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None));
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/json";
            c.Response.ContentLength64 = data.Length;
            c.Response.OutputStream.Write(data, 0, data.Length);
            c.Response.Close();
        }
    }
}
