using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using APPToProcore.Properties;
using Shared;
using Xunit;

namespace APPToProcore.Tests
{
    public class SignInTests
    {
        [Fact]
        public void ExpiredTokenIsRenewedFifteenMinutesEarlyAndSaved()
        {
            Stand.OnUi(stand =>
            {
                // SignIn stores server-issued tokens with an expiry one hour ahead.
                string oldToken = (string)stand.SignIn()["access_token"];
                Assert.True(Stand.Run(Rest.RefreshToken));
                Assert.NotEqual(oldToken, ST.LastToken);
                // The renewed token's expiry must land 104 to 105 minutes from now; the one-minute
                // window allows for time passing during the call.
                Assert.InRange((ST.TokenExpieryDateTime - DateTime.Now).TotalMinutes, 104, 105);
                Assert.Equal(ST.RefreshToken, Settings.Default.RefreshToken);

                // The new token must be accepted by the server, and the default seed is expected
                // to list two companies.
                Rest.Token = ST.LastToken;
                Assert.Equal(2, Stand.Run(Rest.ListCompanies).Count);
            });
        }

        [Fact]
        public void RefusedRefreshWipesTheStoredTokens()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                // A refresh token the server never issued. RefreshToken still returns true, but it
                // is expected to clear both tokens, reset the expiry and log the failure.
                ST.RefreshToken = "not-issued";
                Assert.True(Stand.Run(Rest.RefreshToken));
                Assert.Equal("", ST.LastToken);
                Assert.Equal("", ST.RefreshToken);
                Assert.Equal(DateTime.MinValue, ST.TokenExpieryDateTime);
                Assert.Contains("Failed to refresh access", stand.LogText);
            });
        }

        [Fact]
        public void CodeExchangeStoresTheTokensItGets()
        {
            Stand.OnUi(stand =>
            {
                // Forty-three characters is the shortest verifier PKCE allows.
                string verifier = "a-verifier-of-forty-three-characters-000000";
                // The S256 challenge is the SHA-256 of the verifier, base64url-encoded with the
                // padding removed.
                string challenge = Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(verifier))).Replace('+', '-').Replace('/', '_').TrimEnd('=');
                string redirect = "http://localhost:35719/";
                // Redirects are turned off so the code can be read from the Location header
                // instead of the redirect being followed to the local address.
                var ask = (HttpWebRequest)WebRequest.Create(Authentication.authorizationEndpoint + "?response_type=code&state=s&code_challenge_method=S256&code_challenge=" + challenge + "&redirect_uri=" + Uri.EscapeDataString(redirect));
                ask.AllowAutoRedirect = false;
                string code;
                using (var answer = (HttpWebResponse)ask.GetResponse())
                    code = HttpUtility.ParseQueryString(new Uri(answer.Headers["Location"]).Query)["code"];

                // performCodeExchange is private, so it is invoked by reflection. Its Task<bool>
                // is awaited with WaitFor, which pumps messages, rather than by blocking on
                // Result.
                MethodInfo exchange = typeof(Authentication).GetMethod("performCodeExchange", BindingFlags.NonPublic | BindingFlags.Instance);
                // A code the server never issued must give false and store no token.
                var refused = (Task<bool>)exchange.Invoke(new Authentication(), new object[] { "not-issued", verifier, redirect, Authentication.TokenEndPoint });
                Stand.WaitFor(() => refused.IsCompleted);
                Assert.False(refused.Result);
                Assert.Equal("", ST.LastToken);

                // The real code must give true, store the token in both ST and Rest.Token, save
                // the refresh token, and be usable for a call.
                var done = (Task<bool>)exchange.Invoke(new Authentication(), new object[] { code, verifier, redirect, Authentication.TokenEndPoint });
                Stand.WaitFor(() => done.IsCompleted);
                Assert.True(done.Result);

                Assert.NotEqual("", ST.LastToken);
                Assert.Equal(ST.LastToken, Rest.Token);
                Assert.Equal(ST.RefreshToken, Settings.Default.RefreshToken);
                Assert.Equal(2, Stand.Run(Rest.ListCompanies).Count);
            });
        }

        [Fact]
        public void SettingsDialogWritesTheSettingsAndLogOutRevokes()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                var dlg = Stand.Show(new SettingsDialog());
                // Enters a company/ path under the server root. The token endpoint expected
                // afterwards is the root plus oauth/token, not a path built from this URL.
                Stand.Field<TextBox>(dlg, "txt_URL").Text = stand.Url + "company/";
                Stand.Field<CheckBox>(dlg, "chk_AllowSubProjectSelection").Checked = true;
                Stand.Field<Button>(dlg, "btn_OK").PerformClick();
                Assert.Equal(stand.Url + "company/", ST.URL);
                Assert.True(ST.AllowSubProjectSelection);
                Assert.Equal(stand.Url + "oauth/token", Authentication.TokenEndPoint);

                // Keeps the refresh token so it can be put back after logout. A refresh with it
                // must still yield no access token, which shows the server refuses it once logout
                // has run.
                string refresh = ST.RefreshToken;
                dlg = Stand.Show(new SettingsDialog());
                Stand.Field<Button>(dlg, "btn_Logout").PerformClick();
                // Logout is expected to close the dialog with DialogResult.Abort.
                Stand.WaitFor(() => dlg.DialogResult == DialogResult.Abort);
                Assert.Equal("", ST.LastToken);

                ST.RefreshToken = refresh;
                Stand.Run(Rest.RefreshToken);
                Assert.Equal("", ST.LastToken);
            });
        }

        [Fact]
        public void TasksOfAProjectWithoutTheScheduleToolAnswerAnError()
        {
            Stand.OnUi(stand =>
            {
                stand.SignIn();
                Stand.Run(Rest.ListCompanies);
                // Project 9102 of the seed is expected to make the server answer with an error.
                // ListTasks then gives an empty list and logs "Error listing tasks".
                Assert.Empty(Stand.Run(() => Rest.ListTasks(9102)));
                Assert.Contains("Error listing tasks", stand.LogText);
            });
        }
    }
}
