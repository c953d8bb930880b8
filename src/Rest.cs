/*
 * Wraps the remote REST API behind static async helpers: OAuth token refresh and revoke, listing
 * companies, projects, tasks and resources, and creating or deleting resources and tasks. Every
 * request goes through one shared HttpClient, whose default headers SetUpRequestHeaders rebuilds
 * from Token; calls that skip that step reuse whatever headers the last setup left. Task request
 * bodies are built by hand in the shared builder m_Sb, with parent and resource ids translated
 * through TeamplanFuncs. Failures are logged through Shared.LG and turned into empty or partial
 * results or false, not thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace APPToProcore
{

    
    /// <summary>
    /// All members are static, so the HttpClient, its default headers and both string builders are
    /// shared by every caller for the life of the process.
    /// </summary>
    static class Rest
    {
        /// <summary>
        /// Bearer token that SetUpRequestHeaders puts into the Authorization header; a new value
        /// takes effect only on that method's next run.
        /// </summary>
        internal static string Token = string.Empty;
        /// <summary>
        /// The two-character JSON literal for an empty string, which FormatParentID writes when a
        /// task has no usable parent.
        /// </summary>
        private const string EmptyJSONString = "\"\"";

        /// <summary>
        /// One client serves every request, so its default headers apply to all calls until they
        /// are next rebuilt.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Shared by the task-body builders and SampleCreateTaskString: each one clears and appends
        /// into it, so a body has to be turned into a string before another is started.
        /// </summary>
        private static StringBuilder m_Sb = new StringBuilder();
        /// <summary>
        /// Scratch builder for MirilioArrayToPCString, which clears it on each call.
        /// </summary>
        private static StringBuilder sb2 = new StringBuilder();


        /// <summary>
        /// Message type defaults to eSeriousError when a caller passes none.
        /// </summary>
        private static void LogInternal(string Message, string Details = "", MessageType mType = MessageType.eSeriousError)
        {
            Shared.LG.AddMsg(Message, Details, mType);
        }
        /// <summary>
        /// SetUpRequestHeaders clears all default headers, so this has to be called after it for
        /// the header to be sent.
        /// </summary>
        internal static void SetCompanyIDinRequestHeader(string ID)
        {
            client.DefaultRequestHeaders.Add("Procore-Company-Id", ID);
        }

        /// <summary>
        /// Rebuilds the default headers from scratch, so each run drops any header added since the
        /// last one.
        /// </summary>
        private static void SetUpRequestHeaders()

        {
            try
            {
                // Sets the TLS version for the whole process through ServicePointManager, not just
                // for this client.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));

                client.DefaultRequestHeaders.Add($"Authorization", $"Bearer {Token}");

                client.DefaultRequestHeaders.Add("User-Agent", "PowerprojectIntegration/1.0.0");
            }
            catch (Exception e)
            {
                // Exceptions are logged as errors and not rethrown, so callers go on with whatever
                // headers remain.
                LogInternal("Error in procedure SetUpRequestHeaders", e.Message, MessageType.eError);
            }
        }

        /// <summary>
        /// Returns false only when there is no stored refresh token or an exception is thrown. A
        /// server refusal still returns true, after the stored tokens have been cleared.
        /// </summary>
        public static async Task<bool> RefreshToken()
        {
            // With no refresh token, no request is sent.
            if (Shared.ST.RefreshToken == string.Empty)
                return false;

            try
            {
                SetUpRequestHeaders();

                var RequestMsg = new HttpRequestMessage(HttpMethod.Post, Authentication.TokenEndPoint);


                string json = BuildRefreshRequestBodyJSON();

                RequestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");

                var httpResponse = await client.SendAsync(RequestMsg);
                // The body is read whether or not the status is a success, because the failure
                // branch logs it.
                using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                {
                    var responseText = await reader.ReadToEndAsync();

                    if (httpResponse.IsSuccessStatusCode)
                    {
                        // Newtonsoft turns numeric JSON values into strings for a string
                        // dictionary, which is why expires_in is parsed with Convert.ToInt32. A
                        // missing key throws KeyNotFoundException, and the catch below turns that
                        // into false.
                        Dictionary<string, string> TokenEndpointDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseText);



                        Shared.ST.LastToken = TokenEndpointDecoded["access_token"];

                        // Expiry is the lifetime from now minus a 15-minute margin. For example,
                        // expires_in 7200 gives now plus 2 hours, and the next line moves that to
                        // now plus 1 hour 45 minutes.
                        Shared.ST.TokenExpieryDateTime = DateTime.Now.AddSeconds( Convert.ToInt32( TokenEndpointDecoded["expires_in"]) );
                        Shared.ST.TokenExpieryDateTime = Shared.ST.TokenExpieryDateTime.AddMinutes(-15);

                        // The response's refresh token replaces the stored one.
                        Shared.ST.RefreshToken = TokenEndpointDecoded["refresh_token"];
                    }
                    else
                    {
                        // After a refusal, the access token, expiry and refresh token are all
                        // cleared, so the next call to this method returns false without sending a
                        // request.
                        LogInternal("Failed to refresh access", responseText, MessageType.eError);
                        Shared.ST.LastToken = String.Empty;
                        Shared.ST.TokenExpieryDateTime = DateTime.MinValue;
                        Shared.ST.RefreshToken = String.Empty;
                    }

                    // Settings are saved in both branches, so a success or a clearing is kept
                    // across runs.
                    Shared.ST.SaveSettings();

                }

                return true;
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure RefreshToken", ex.Message, MessageType.eError);
                return false;
            }
        }

        /// <summary>
        /// The JSON is assembled by concatenation: the stored refresh token is placed between
        /// quotes as it stands.
        /// </summary>
        private static string BuildRefreshRequestBodyJSON()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"grant_type\": \"refresh_token\"");
            sb.Append(",\"refresh_token\": \"" + Shared.ST.RefreshToken + "\"");
            sb.Append(",\"client_id\": \"YOUR_CLIENT_ID\"");
            sb.Append(",\"client_secret\": \"YOUR_CLIENT_SECRET\"");
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// Sends whatever default headers the client currently holds and does not call
        /// SetUpRequestHeaders.
        /// </summary>
        public static async Task<bool> RevokeToken()
        {
            // https://developers.procore.com/documentation/oauth-logging-in#revoke-a-token
            try
            {
                var RequestMsg = new HttpRequestMessage(HttpMethod.Post, Authentication.RevokeEndPoint);

                // The body names the stored access token, LastToken, as the token to revoke.
                string json = BuildRevokeRequestBodyJSON();

                RequestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");

                var httpResponse = await client.SendAsync(RequestMsg);
                using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                {
                    var responseText = await reader.ReadToEndAsync();

                    if (httpResponse.IsSuccessStatusCode)
                    {
                        LogInternal("Logged out", "", MessageType.eWarning);
                        // Stored tokens are cleared and saved only after a successful response.
                        Shared.ST.LastToken = String.Empty;
                        Shared.ST.TokenExpieryDateTime = DateTime.MinValue;
                        Shared.ST.RefreshToken = String.Empty;

                        Shared.ST.SaveSettings();

                        return true;
                    }

                    // On a non-success status the stored tokens are kept, and the response text is
                    // not logged.
                    LogInternal("Logout failed", "", MessageType.eError);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure RevokeToken", ex.Message, MessageType.eError);
                return false;
            }
        }
        /// <summary>
        /// Built the same way as the refresh body, with LastToken concatenated between quotes.
        /// </summary>
        private static string BuildRevokeRequestBodyJSON()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"token\": \"" + Shared.ST.LastToken + "\"");
            sb.Append(",\"client_id\": \"YOUR_CLIENT_ID\"");
            sb.Append(",\"client_secret\": \"YOUR_CLIENT_SECRET\"");
            sb.Append("}");

            return sb.ToString();
        }



        /// <summary>
        /// The only list call that rebuilds the headers itself; the other list calls rely on
        /// headers left by an earlier setup.
        /// </summary>
        internal static async Task<List<Company>> ListCompanies()
        {
            SetUpRequestHeaders();

            // Not used after the request except as a holder for the response text.
            string responseText = "not set";
            string Query = Shared.ST.URL + "/rest/v1.0/companies";
            try
            {
                var RequestMsg = new HttpRequestMessage(HttpMethod.Get, Query);

                var httpResponse = await client.SendAsync(RequestMsg);
                using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                {
                    responseText = await reader.ReadToEndAsync();
                    LogInternal("Response", responseText, MessageType.eDebug);
                    // A response that is not a JSON array, such as an error object, makes
                    // deserialization throw, and the catch returns an empty list.
                    return JsonConvert.DeserializeObject<List<Company>>(responseText);
                }

            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure ListCompanies", ex.Message, MessageType.eError);
                // A bad base URL is the case this warning points to, because a failed request also
                // ends in this catch.
                LogInternal("Please ensure you have set your company URL correctly", "e.g. https:\\Mycompany.Procore.com", MessageType.eWarning);
                return new List<Company>();
            }
        }
        /// <summary>
        /// Returns an empty list on any exception, including a body that cannot be deserialized as
        /// a list.
        /// </summary>
        internal static async Task<List<Project_pc>> ListProjects(long CompanyID)
        {
            // The base URL is concatenated directly before "rest", so the query is correct only if
            // the stored URL already ends with a slash.
            string Query = $"{Shared.ST.URL}rest/v1.0/projects?company_id={CompanyID}";
            try
            {
                var RequestMsg = new HttpRequestMessage(HttpMethod.Get, Query);

                var httpResponse = await client.SendAsync(RequestMsg);
                using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                {
                    var responseText = await reader.ReadToEndAsync();
                    LogInternal("Response", responseText, MessageType.eDebug);
                    return JsonConvert.DeserializeObject<List<Project_pc>>(responseText);
                }
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure ListProjects", ex.Message, MessageType.eError);
                return new List<Project_pc>();
            }
        }
        internal static async Task<List<Task_pc>> ListTasks(long ProjectID)
        {
            string Query = $"{Shared.ST.URL}rest/v1.0/tasks?project_id={ProjectID}";
            try
            {
                var RequestMsg = new HttpRequestMessage(HttpMethod.Get, Query);

                var httpResponse = await client.SendAsync(RequestMsg);
                using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                {
                    var responseText = await reader.ReadToEndAsync();

                    // A body beginning with an errors object is taken as an API error: it is
                    // logged with a hint about the project's Schedule tool, and an empty list is
                    // returned.
                    if ( responseText.StartsWith("{\"errors\":"))
                    {
                        LogInternal("Response text", responseText, MessageType.eError);
                        LogInternal("Error listing tasks", "Ensure you have ‘Schedule’ selected as a tool in this Procore project.", MessageType.eError);
                        return new List<Task_pc>();
                    }

                    LogInternal("Response", responseText, MessageType.eDebug);

                    List<Task_pc> Result = JsonConvert.DeserializeObject<List<Task_pc>>(responseText);
                    // When a task's activity id is the same as its source uid, the schedule
                    // activity id is used instead. For example, activity "abc" with source uid
                    // "abc" and schedule activity "A100" becomes "A100".
                    foreach (Task_pc PCTask in Result)
                        if (PCTask.activity_id_pc == PCTask.Source_uid)
                            PCTask.activity_id_pc = PCTask.Schedule_activity_id;

                    return Result;
                }
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure ListTasks", ex.Message, MessageType.eError);
                return new List<Task_pc>();
            }
        }

        /// <summary>
        /// Same pattern as ListProjects: one GET, with the body deserialized as a list and an empty
        /// list on any exception.
        /// </summary>
        internal static async Task<List<Resource_pc>> ListResources(long ProjectID)
        {
            string Query = $"{Shared.ST.URL}rest/v1.0/resources?project_id={ProjectID}";
            try
            {
                var RequestMsg = new HttpRequestMessage(HttpMethod.Get, Query);

                var httpResponse = await client.SendAsync(RequestMsg);
                using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                {
                    var responseText = await reader.ReadToEndAsync();
                    LogInternal("Response", responseText, MessageType.eDebug);
                    return JsonConvert.DeserializeObject<List<Resource_pc>>(responseText);
                }
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure ListResources", ex.Message, MessageType.eError);
                return new List<Resource_pc>();
            }
        }



        /// <summary>
        /// Sends one POST per resource and returns only the resources the server accepted, as
        /// deserialized from each response.
        /// </summary>
        internal static async Task<List<Resource_pc>> AddResources(List<Resource_pc> ResourcesToAdd)
        {
            List<Resource_pc> Result = new List<Resource_pc>();

            string Query = Shared.ST.URL + "rest/v1.0/resources";

            try
            {
                // A single wrapper object is reused: its project and resource are overwritten
                // before each serialization.
                ProjectResource_pc ResToPost = new ProjectResource_pc();
                foreach (Resource_pc RPC in ResourcesToAdd)
                {
                    var RequestMsg = new HttpRequestMessage(HttpMethod.Post, Query);

                    ResToPost.Project = Shared.ST.PC_ProjectID;
                    ResToPost.Resource = RPC;
                    string json = JsonConvert.SerializeObject(ResToPost);
                    RequestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");


                    var httpResponse = await client.SendAsync(RequestMsg);

                    using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                    {
                        var responseText = await reader.ReadToEndAsync();

                        // A rejected resource is logged and skipped, and the loop goes on with the
                        // next one.
                        if (httpResponse.IsSuccessStatusCode)
                            Result.Add(JsonConvert.DeserializeObject<Resource_pc>(responseText));
                        else
                            LogInternal("Response", responseText, MessageType.eError);
                    }
                }
                return Result;
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure AddResources", ex.Message, MessageType.eError);
                // On an exception, the resources created before the failure are still returned.
                return Result;
            }
        }

        /// <summary>
        /// Creates tasks one POST at a time, in sorted order, and returns the tasks the server
        /// created.
        /// </summary>
        internal static async Task<List<Task_pc>> AddTasks(List<Task_pc> TasksToAdd)
        {
            Task_pc_hierarchySoter sorter = new Task_pc_hierarchySoter();
            // Sorts the caller's list in place, so the caller sees the new order too.
            TasksToAdd.Sort(sorter);


            List<Task_pc> Result = new List<Task_pc>();

            string Query = Shared.ST.URL + "rest/v1.0/tasks";

            try
            {
                foreach (Task_pc PTC in TasksToAdd)
                {
                    var RequestMsg = new HttpRequestMessage(HttpMethod.Post, Query);

                    // The body is rebuilt in the shared m_Sb for each task and turned into a
                    // string before the next task is built.
                    string json = BuildIndividualCreateTaskJSON(PTC, Shared.ST.PC_ProjectID);
                    RequestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    var httpResponse = await client.SendAsync(RequestMsg);

                    using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                    {
                        var responseText = await reader.ReadToEndAsync();

                        if (httpResponse.IsSuccessStatusCode)
                        {
                            Task_pc LastRes = JsonConvert.DeserializeObject<Task_pc>(responseText);
                            // Records the created task's id against its source uid, so the mapping
                            // grows as each task is created.
                            TeamplanFuncs.AddProcoreIdToMap(LastRes.Source_uid, LastRes.id.ToString());
                            Result.Add(LastRes);

                        }
                        else
                            LogInternal("Response", responseText, MessageType.eError);
                    }
                }
                return Result;
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure AddTasks", ex.Message, MessageType.eError);
                // The log text names AddTasks, and tasks created before an exception are still
                // returned.
                return Result;
            }
        }
        /// <summary>
        /// Creates tasks in bulk through the sync endpoint: tasks are grouped by hierarchy level,
        /// each group is split into chunks of at most 900, and each chunk goes out as one PATCH.
        /// </summary>
        internal static async Task<List<Task_pc>> AddTasksByGroup(List<Task_pc> TasksToAdd)
        {
            // The progress bar is sized by task count but is advanced once for each request.
            Shared.LG.SetProgressBarSetSize( TasksToAdd.Count );
            // GroupBy yields the levels in the order each one first appears in the list, not in
            // numeric order.
            var HierarchyGroups = TasksToAdd.GroupBy(Tsk => Tsk.HierarchyLevel);


            List<Task_pc> Result = new List<Task_pc>();

            string Query = Shared.ST.URL + "rest/v1.0/tasks/sync";

            try
            {
                foreach (IGrouping<int,Task_pc> Group in HierarchyGroups)
                {
                    List<List<Task_pc>> SubGroup = SplitIntoLimitedSizeSubGroups(Group);

                    foreach(List<Task_pc> SG in SubGroup)
                    {
                        Shared.LG.IncrementProgressBar();
                        // The method is built from its name; PATCH is the verb used here for the
                        // sync endpoint.
                        var RequestMsg = new HttpRequestMessage(new HttpMethod("PATCH"), Query);

                        string json = BuildSyncCreateTaskJSON(SG, Shared.ST.PC_ProjectID);
                        RequestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");

                        var httpResponse = await client.SendAsync(RequestMsg);

                        using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                        {
                            var responseText = await reader.ReadToEndAsync();

                            if (httpResponse.IsSuccessStatusCode)
                            {
                                // The sync response wraps the created tasks in a list, and their
                                // ids are added to the id map before the next chunk is sent.
                                SyncTask_pcList LastRes = JsonConvert.DeserializeObject<SyncTask_pcList>(responseText);
                                TeamplanFuncs.ProcoreIDMap_AddTasks(LastRes.PCTaskList);

                                Result.AddRange(LastRes.PCTaskList);
                            }
                            else
                                LogInternal("Response", responseText, MessageType.eError);
                        }
                    }
                }
                return Result;
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure AddTasks", ex.Message, MessageType.eError);
                return Result;
            }
            finally
            {
                // Runs on success and on exception alike, so the progress bar always ends
                // complete.
                Shared.LG.SetProgressBarComplete();
            }
        }

        /// <summary>
        /// Splits a sequence into consecutive lists of at most 900 items each, keeping the input
        /// order. For example, 1901 tasks give lists of 900, 900 and 101; an empty group gives no
        /// lists.
        /// </summary>
        private static List<List<Task_pc>> SplitIntoLimitedSizeSubGroups(dynamic Group)
        {
            List<List<Task_pc>> Result = new List<List<Task_pc>>();

            int MaxGroupSize = 900;
            int GroupCount = MaxGroupSize;
            List<Task_pc> CurrentList = null;
            foreach ( Task_pc i in Group)
            {
                // GroupCount counts items in the current list; starting it at the limit forces a new
                // list for the first item.
                if (GroupCount == MaxGroupSize)
                {
                    CurrentList = new List<Task_pc>();
                    Result.Add(CurrentList);
                    GroupCount = 0;
                }
                GroupCount++;
                CurrentList.Add(i);
            }

            return Result;
        }

        /// <summary>
        /// Produces a body of the form {"project_id": N,"updates": [{task},{task}]}, with every
        /// task written by PopulateTaskBodyJSON into the same builder.
        /// </summary>
        private static string BuildSyncCreateTaskJSON(List<Task_pc> Tasks, long ProjectID)
        {
            m_Sb.Clear();
            m_Sb.Append("{");
            m_Sb.Append($"\"project_id\": {ProjectID},");
            m_Sb.Append("\"updates\": [");

            foreach (var t in Tasks)
            {
                m_Sb.Append("{");
                PopulateTaskBodyJSON(t, ProjectID);
                m_Sb.Append("},");
            }
            // Removes the comma after the last task. With no tasks, the builder ends with "[", so
            // nothing is removed and the array stays empty.
            if (m_Sb.ToString().EndsWith(","))
                m_Sb.Remove(m_Sb.Length - 1, 1);
            m_Sb.Append("]");
            m_Sb.Append("}");

            return m_Sb.ToString();
        }
        /// <summary>
        /// Wraps a single task as {"project_id": N,"task": {...}} for the create-task POST.
        /// </summary>
        private static string BuildIndividualCreateTaskJSON(Task_pc Tsk, long ProjectID)
        {
            m_Sb.Clear();
            m_Sb.Append("{");
            m_Sb.Append($"\"project_id\": {ProjectID},");
            m_Sb.Append("\"task\": {");
            PopulateTaskBodyJSON(Tsk, ProjectID);
            m_Sb.Append("}");
            m_Sb.Append("}");

            return m_Sb.ToString();
        }
        /// <summary>
        /// Writes the task fields, comma-separated and without braces, into m_Sb; the callers add
        /// the surrounding braces. The ProjectID parameter is not written here.
        /// </summary>
        private static void PopulateTaskBodyJSON(Task_pc Tsk, long ProjectID)
        {
            // Text values are escaped, and numbers are written in the invariant culture.
            m_Sb.Append("\"name\": \"" + EscapeJSON(Tsk.name) + "\",");
            // A missing date is written as an empty string, giving "start": "".
            m_Sb.Append("\"start\": \"" + FormatDateTime(Tsk.Start_Date) + "\",");
            m_Sb.Append("\"finish\": \"" + FormatDateTime(Tsk.Finish_Date) + "\",");
            m_Sb.Append("\"actual_start\": \"" + FormatDateTime(Tsk.Actual_Start) + "\",");
            m_Sb.Append("\"actual_finish\": \"" + FormatDateTime(Tsk.Actual_Finish) + "\",");
            m_Sb.Append("\"percentage\": " + Tsk.Percentage.ToString(CultureInfo.InvariantCulture) + ",");
            m_Sb.Append("\"critical_path\": " + FormatBool(Tsk.Critical_path) + ",");
            m_Sb.Append("\"milestone\": " + FormatBool(Tsk.Milestone) + ",");
            // Written as a bare number, with no quotes or escaping.
            m_Sb.Append($"\"row_number\": {Tsk.row_number_pc},");
            m_Sb.Append("\"has_children\": " + FormatBool(Tsk.Has_children) + ",");
            // FormatParentID returns either a bare mapped id or "", so this value is not wrapped
            // in extra quotes.
            m_Sb.Append("\"parent_id\": " + FormatParentID(Tsk.Parent_id) + ",");
            m_Sb.Append("\"source_uid\": \"" + EscapeJSON(Tsk.Source_uid) + "\",");
            m_Sb.Append("\"full_outline_path\": \"" + EscapeJSON(Tsk.full_outline_path) + "\",");
            m_Sb.Append("\"activity_id\": \"" + EscapeJSON(Tsk.activity_id_pc) + "\",");
            m_Sb.Append("\"wbs\": \"" + EscapeJSON(Tsk.WBS) + "\",");
            m_Sb.Append("\"schedule_duration\": " + Tsk.Schedule_Duration.ToString(CultureInfo.InvariantCulture) + ",");
            // The mapped resource ids go inside the brackets, so no mapped ids gives
            // "resource_ids": [].
            m_Sb.Append("\"resource_ids\": [" + MirilioArrayToPCString(Tsk.Resource_ids) + "],");
            m_Sb.Append("\"notes\": \"" + EscapeJSON(Tsk.Notes) + "\",");
            m_Sb.Append("\"baseline_start\": \"" + FormatDateTime(Tsk.Baseline_Start) + "\",");
            m_Sb.Append("\"baseline_finish\": \"" + FormatDateTime(Tsk.Baseline_Finish) + "\",");
            m_Sb.Append("\"start_variance\": " + Tsk.Start_variance.ToString(CultureInfo.InvariantCulture) + ",");
            m_Sb.Append("\"finish_variance\": " + Tsk.Finish_variance.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Null and empty values both come back as an empty string. Otherwise JsonConvert.ToString
        /// quotes and escapes the value, and the outer quotes are stripped: a"b becomes a\"b, ready
        /// to be placed between quotes by the caller.
        /// </summary>
        private static string EscapeJSON(string Val)
        {
            if (string.IsNullOrEmpty(Val)) return string.Empty;

            string Quoted = JsonConvert.ToString(Val);
            return Quoted.Substring(1, Quoted.Length - 2);
        }
        /// <summary>
        /// Returns the mapped id for a parent, or "" when the parent is null, 0 or has no mapping.
        /// For example, parent 42 mapped to 1234 gives parent_id: 1234.
        /// </summary>
        private static string FormatParentID(long? MirilioID)
        {
            if (MirilioID == null)
                return EmptyJSONString;
            if (MirilioID == 0)
                return EmptyJSONString;

            // The lookup key is the numeric parent id as text.
            string PCId = TeamplanFuncs.GetProcoreId(MirilioID.ToString());

            if (string.IsNullOrWhiteSpace(PCId))
                return EmptyJSONString;

            return PCId;
        }
        /// <summary>
        /// Returns an empty string for null or DateTime.MinValue; otherwise returns the date and
        /// time as stored, with a literal T and Z added.
        /// </summary>
        private static string FormatDateTime(DateTime? dt)
        {
            if (dt == null) return string.Empty;

            // Building a new value from Ticks leaves its Kind Unspecified, so the time is not
            // converted to UTC before the Z is written.
            DateTime Working = new DateTime(dt.Value.Ticks);

            if (Working == DateTime.MinValue) return string.Empty;

            return Working.ToString("yyyy-MM-ddTHH:mm:ssZ");
        }
        /// <summary>
        /// Gives "true" or "false", since bool.ToString yields "True" or "False".
        /// </summary>
        private static string FormatBool(bool Val)
        {
            return Val.ToString().ToLower();
        }
        /// <summary>
        /// Maps each id through the id map and joins the results with commas. Ids that map to an
        /// empty string are left out: [5,6,7] with 6 unmapped gives "p5,p7", where p5 and p7 are
        /// the mapped ids.
        /// </summary>
        private static string MirilioArrayToPCString(long[] Arry)
        {
            // A null array gives an empty string, and so an empty JSON array.
            if (Arry == null) return string.Empty;

            sb2.Clear();

            int Cnt = Arry.Length;
            for (int i = 0; i < Cnt; i++)
            {
                string PCid = TeamplanFuncs.GetProcoreId(Arry[i].ToString());
                // Ids with no mapping are left out; a comma goes only between ids written.
                if (PCid != string.Empty)
                {
                    if (sb2.Length > 0) sb2.Append(",");
                    sb2.Append(PCid);

                }
            }
            return sb2.ToString();
        }

        /// <summary>
        /// Builds a fixed sample create body with the same layout as BuildIndividualCreateTaskJSON.
        /// It clears m_Sb, so it must not run while another body is being built.
        /// </summary>
        private static string SampleCreateTaskString()
        {
            m_Sb.Clear();
            m_Sb.Append("{");
            m_Sb.Append("\"project_id\": 39676,");
            m_Sb.Append("\"task\": {");
            m_Sb.Append("\"name\": \"INTERIOR\",");
            m_Sb.Append("\"start\": \"2015-03-06T13:00:00Z\",");
            m_Sb.Append("\"finish\": \"2015-03-08T22:00:00Z\",");
            m_Sb.Append("\"actual_start\": \"2015-03-08T00:00:00Z\",");
            m_Sb.Append("\"actual_finish\": \"2015-03-09T00:00:00Z\",");
            m_Sb.Append("\"percentage\": 80,");
            m_Sb.Append("\"critical_path\": true,");
            m_Sb.Append("\"milestone\": true,");
            m_Sb.Append("\"row_number\": 2,");
            m_Sb.Append("\"has_children\": true,");
            m_Sb.Append("\"source_uid\": \"0687b2f6-dc92-40c7-a8c8-a3c1f3ac9305\",");
            m_Sb.Append("\"full_outline_path\": \"INTERIOR\",");
            m_Sb.Append("\"activity_id\": \"EM12865\",");
            m_Sb.Append("\"wbs\": \"1.1\",");
            m_Sb.Append("\"schedule_duration\": 3,");
            m_Sb.Append("\"resource_ids\": [],");
            m_Sb.Append("\"notes\": \"Some notes\",");
            m_Sb.Append("\"baseline_start\": \"2015-03-08T00:00:00Z\",");
            m_Sb.Append("\"baseline_finish\": \"2015-03-09T00:00:00Z\",");
            m_Sb.Append("\"start_variance\": 1.5,");
            m_Sb.Append("\"finish_variance\": -2.5");
            m_Sb.Append("}");
            m_Sb.Append("}");

            return m_Sb.ToString();
        }

        
        /// <summary>
        /// Sends one DELETE per resource, addressed by the resource's id and the current project
        /// id.
        /// </summary>
        internal static async Task<bool> DeleteResources(List<Resource_pc> ResourcesToRemove)
        {
            try
            {
                foreach (Resource_pc RPC in ResourcesToRemove)
                {
                    string Query = $"{Shared.ST.URL}rest/v1.0/resources/{RPC.Resource_id_pc}?project_id={Shared.ST.PC_ProjectID}";
                    var RequestMsg = new HttpRequestMessage(HttpMethod.Delete, Query);

                    // Failed deletions are only logged, and the loop goes on with the next
                    // resource.
                    var httpResponse = await client.SendAsync(RequestMsg);

                    using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                    {
                        var responseText = await reader.ReadToEndAsync();

                        if (httpResponse.IsSuccessStatusCode)
                            LogInternal("resource deletion", responseText, MessageType.eChange);
                        else
                            LogInternal("Response", responseText, MessageType.eError);
                    }
                }
                // Returns true whenever the loop finishes, even if some deletions failed; false
                // means an exception stopped it.
                return true;
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure AddResources", ex.Message, MessageType.eError);
                return false;
            }
        }

        
        /// <summary>
        /// Sends one DELETE per task, addressed by the task's id and the current project id.
        /// </summary>
        internal static async Task<bool> DeleteTasks(List<Task_pc> TasksToRemove)
        {
            try
            {
                foreach (Task_pc TPC in TasksToRemove)
                {
                    // Unlike the other task and resource queries, this one puts a slash between
                    // the base URL and "rest".
                    string Query = $"{Shared.ST.URL}/rest/v1.0/tasks/{TPC.id}?project_id={Shared.ST.PC_ProjectID}";
                    var RequestMsg = new HttpRequestMessage(HttpMethod.Delete, Query);

                    var httpResponse = await client.SendAsync(RequestMsg);

                    using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                    {
                        var responseText = await reader.ReadToEndAsync();

                        // A successful deletion is not logged.
                        if (httpResponse.IsSuccessStatusCode)
                        {
                        }
                        else
                            LogInternal("Response", responseText, MessageType.eError);
                    }
                }
                // As in DeleteResources, true only means no exception was thrown; rejected
                // deletions appear only in the log.
                return true;
            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure AddResources", ex.Message, MessageType.eError);
                return false;
            }
        }
    }
}
