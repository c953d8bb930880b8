using Newtonsoft.Json;
using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace APPToProcore
{
    class Authentication
    {
        // Store the authentication variables here that will not change. Once assigned.

        internal static string  authorizationEndpoint = "https://login.procore.com/oauth/authorize";
        internal static string     TokenEndPoint = "https://login.procore.com/oauth/token";
        internal static string    RevokeEndPoint = "https://login.procore.com/oauth/revoke";
        internal const string  clientID = "YOUR_CLIENT_ID";
        internal const string
                         clientSecret = "YOUR_CLIENT_SECRET";

        private StringBuilder m_sb = new StringBuilder(); // used to concatenate varius web trings

        void LogInternal(string Message, string Details = "", MessageType mType = MessageType.eSeriousError)
        {
            LG.AddMsg(Message, Details, mType);
        }

        // Finds a free port on the local machine.
        static int GetRandomUnusedPort()
        {
            // Port 0 asks the OS for any free port. Stopping the listener releases it, so another
            // process can take it before it is used.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The length is in random bytes, not characters. For example, 32 bytes give 44 base64
        /// characters, and 43 once the single "=" is stripped.
        /// </summary>
        static string randomDataBase64url(uint length)
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] bytes = new byte[length];
            rng.GetBytes(bytes);
            return base64urlencodeNoPadding(bytes);
        }



        /// <summary>
        /// ASCII is enough here because the input is already base64url text.
        /// </summary>
        static byte[] sha256(string inputStirng)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(inputStirng);
            SHA256Managed sha256 = new SHA256Managed();
            return sha256.ComputeHash(bytes);
        }

        static string base64urlencodeNoPadding(byte[] buffer)
        {
            string base64 = Convert.ToBase64String(buffer);

            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", "");

            return base64;
        }

        // Opens a browser to the authorization endpoint and waits for the user to
        // complete authorization.
        public async Task<bool> GetO2AuthToken()
        {

            // Generates state and PKCE values.
            string state = randomDataBase64url(32);
            string code_verifier = randomDataBase64url(32);
            // This is the S256 PKCE challenge: the base64url of the SHA-256 of the verifier. Its
            // 32-byte hash always encodes to 43 characters.
            string code_challenge = base64urlencodeNoPadding(sha256(code_verifier));
           

            // The fixed port has to match the redirect URI registered for the client. HttpListener
            // also requires the prefix to end with "/".
            string redirectURI = "http://localhost:35719/";

            LogInternal("redirect URI: ", redirectURI, MessageType.eDebug);

            var http = CreateHttpListener(redirectURI);

            if (http == null) return false;

            //else continue in a new thread or stop
            LogInternal("Opening browser for login", "Please log in", MessageType.eInformation);

            // Creates the OAuth 2.0 authorization request.
            string authorizationRequest = CreateAuthorizationRequest(state, code_challenge, "S256", redirectURI);

            // Open request in the browser.
            System.Diagnostics.Process.Start(authorizationRequest);

            // This waits for the first request that reaches the prefix, with no timeout, so the
            // task stays pending until the browser calls back.
            var context = await http.GetContextAsync();

            // Sends an HTTP response to the browser.
            InformBrowserUserThatLoginIsComplete(http, context);

            // The browser has already been answered before this check, so the user sees the
            // completion page even when the redirect carries an error.
            if (!CheckResponseForErrors(context)) return false;

            // extracts the code
            var code = context.Request.QueryString.Get("code");
            var incoming_state = context.Request.QueryString.Get("state");

            // Compares the received state to the expected value, to ensure that
            // this app made the request which resulted in authorization.
            // return false if the states do not match
            if (!StateIsGenuine(incoming_state, state)) return false;

            // Notifies the user.
            LogInternal("Authorization code received", "", MessageType.eDebug);

            // Starts the code exchange at the Token Endpoint; true once the tokens are stored.
            return await performCodeExchange(code, code_verifier, redirectURI, TokenEndPoint);
        }

        async Task<bool> performCodeExchange(string code, string code_verifier, string redirectURI, string tokenRequestURI)
        {

            LogInternal("Exchanging code for tokens...", "", MessageType.eDebug);

            // builds the  request
            string tokenRequestBody = BuildTokenRequest(code, code_verifier, redirectURI);

            // sends the request and gets a token back
            HttpWebRequest tokenRequest = await SendTokenRequestToAuthorizationServer(tokenRequestURI, tokenRequestBody);

            // Null means the request could not be sent and has already been logged, so no token or
            // setting is changed.
            if (tokenRequest == null) return false;

            // gets the response
            try
            {
                // A non-success HTTP status makes GetResponseAsync throw a WebException, which is
                // handled below.
                WebResponse tokenResponse = await tokenRequest.GetResponseAsync();
                using (StreamReader reader = new StreamReader(tokenResponse.GetResponseStream()))
                {
                    string responseText = await reader.ReadToEndAsync();

                    // log the response for debugging purposes
                    LogInternal("Response", "Token response received", MessageType.eDebug);

                    // converts back to an object
                    Dictionary<string, string> tokenEndpointDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseText);

                    // A missing key throws KeyNotFoundException, and the WebException handler
                    // below does not catch it. The same applies to "expires_in" and
                    // "refresh_token".
                    string access_token = tokenEndpointDecoded["access_token"];
                    
                    // assigns the variables to the main Rest object for use in all functions
                    Rest.Token = access_token;
                    // saves the token in the Shared object in case we need it
                    ST.LastToken = access_token;
                    // so we refresh the token before it expired
                    ST.TokenExpieryDateTime = DateTime.Now.AddSeconds(Convert.ToInt32(tokenEndpointDecoded["expires_in"]));
                    // make the expiery date 15 minutes eaeries to give room for slow internet conections ETC
                    ST.TokenExpieryDateTime = ST.TokenExpieryDateTime.AddMinutes(-15);

                    // so we can ask for new token after we times out after an hour
                    ST.RefreshToken = tokenEndpointDecoded["refresh_token"];

                    // save the settings..
                    ST.SaveSettings();
                    return true;
                }

            }
            // was building a webResponse get the web errors rather than just crashing!
            catch (WebException ex)
            {
                // HTTP status failures have their body logged; other web failures their message.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null)
                    {
                        LogInternal("HTTP Response status ", response.StatusCode.ToString(), MessageType.eInformation);
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            string responseText = await reader.ReadToEndAsync();
                            LogInternal("Response", responseText, MessageType.eInformation);
                        }
                    }
                }
                else
                    LogInternal("Error in procedure performCodeExchange", ex.Message, MessageType.eError);
            }
            return false;
        }

        // sends the code to the authorisation server and gets back the token endpoint info
        async Task<HttpWebRequest> SendTokenRequestToAuthorizationServer(string tokenRequestURI, string tokenRequestBody)
        {
            try
            {

                // For .Net 3 apps must include the following line
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Creates the request
                HttpWebRequest tokenRequest = (HttpWebRequest)WebRequest.Create(tokenRequestURI);
                tokenRequest.Method = "POST";
                tokenRequest.ContentType = "application/x-www-form-urlencoded";
                tokenRequest.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

                // encode the data
                byte[] _byteVersion = Encoding.ASCII.GetBytes(tokenRequestBody);
                // ContentLength has to be set before GetRequestStream is called, or the header
                // cannot change.
                tokenRequest.ContentLength = _byteVersion.Length;

                // send it
                using (Stream stream = tokenRequest.GetRequestStream()) {
                    await stream.WriteAsync(_byteVersion, 0, _byteVersion.Length);
                    stream.Close();
                }
                    
                return tokenRequest;

            }
            catch (Exception ex)
            {
                LogInternal("Error in procedure SendTokenRequestToAuthorizationServer", ex.Message, MessageType.eError);
                return null;
            }
        }

        string BuildTokenRequest(string code, string code_verifier, string redirectURI)
        {
            // m_sb is shared by both builder methods, so they must not run at the same time on one
            // instance.
            m_sb.Clear();

            m_sb.Append("grant_type=authorization_code");
            m_sb.Append("&client_id=" + Authentication.clientID);
            m_sb.Append("&client_secret=" + Authentication.clientSecret);
            // The code is appended without escaping. It arrives already decoded from the query
            // string.
            m_sb.Append("&code=" + code);
            m_sb.Append("&code_verifier=" + code_verifier);
            m_sb.Append("&redirect_uri=" + Uri.EscapeDataString(redirectURI));

            return m_sb.ToString();
        }

        // checks to make sure there are no errors back from the call
        bool CheckResponseForErrors(HttpListenerContext context)
        {
            // Checks for errors.
            if (context.Request.QueryString.Get("error") != null)
            {
                LogInternal("OAuth authorization error:", context.Request.QueryString.Get("error"), MessageType.eError);
                return false;
            }

            if (context.Request.QueryString.Get("code") == null
                || context.Request.QueryString.Get("state") == null)
            {
                LogInternal("Malformed authorization response. ", context.Request.QueryString.ToString(), MessageType.eError);
                return false;
            }

            return true; //if okay
        }
        // if the state from the return does not match the one we sent - theres an issue
        bool StateIsGenuine(string incoming_state, string state)
        {
            if (incoming_state != state)
            {
                LogInternal("Received request with invalid state ", incoming_state, MessageType.eError);
                return false;
            }

            return true; //if okay
        }


        // tells the browser loggin was satusfactory
        void InformBrowserUserThatLoginIsComplete(HttpListener http, HttpListenerContext context)
        {
            // Sends an HTTP response to the browser.
            var response = context.Response;
            string responseString = "<html><head><meta http-equiv='refresh' content='10;url=https://www.procore.com'></head><body>Login complete. Please close this window and return to the Powerproject addon.</body></html>";
            var buffer = Encoding.UTF8.GetBytes(responseString);
            response.ContentLength64 = buffer.Length;
            var responseOutput = response.OutputStream;
            // The write is not awaited. The continuation closes the stream and stops the listener
            // whether or not the write succeeded.
            responseOutput.WriteAsync(buffer, 0, buffer.Length).ContinueWith((task) =>
            {
                responseOutput.Close();
                http.Stop();
                LogInternal("HTTP server stopped.", "", MessageType.eDebug);
            });
        }

        string CreateAuthorizationRequest(string state, string code_challenge, string code_challenge_method, string redirectURI)
        {
            m_sb.Clear();

            // The state and challenge are base64url, which is URL-safe, so only the redirect URI
            // needs escaping.
            m_sb.Append(authorizationEndpoint);
            m_sb.Append("?response_type=code");
            m_sb.Append("&redirect_uri=" + Uri.EscapeDataString(redirectURI));
            m_sb.Append("&client_id=" + Authentication.clientID);
            m_sb.Append("&state=" + state);
            m_sb.Append("&code_challenge=" + code_challenge);
            m_sb.Append("&code_challenge_method=" + code_challenge_method);

            return m_sb.ToString();
        }

        // sets up a listener to listen for a return from the client redidrect
        HttpListener CreateHttpListener(string redirectURI)
        {
            try
            {
                // Start throws if the prefix cannot be registered, for example when the port is in
                // use or the URL is not reserved for the user. Null then tells the caller to stop.
                HttpListener http = new HttpListener();

                // add the redirect Url
                http.Prefixes.Add(redirectURI); 

                // notifies user
                LogInternal("Listening..", "", MessageType.eInformation);

                // starts the server
                http.Start();

                return http;

            } catch(Exception ex)
            {
                LogInternal("Error in procedure CreateHttpListener", ex.Message, MessageType.eError);
                return null;
            }
        }
    }
}
