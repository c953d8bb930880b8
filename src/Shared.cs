/*
 * Holds the add-in's process-wide state in two static classes. ST mirrors the user settings in
 * static fields: LoadSettings copies them in, SaveSettings copies them back and persists them, and
 * PointEndPoints derives the sign-in endpoints from the login URL. Other code reads and writes
 * ST's fields directly, and ST's stored fields are null or zero until LoadSettings runs, so
 * LoadSettings has to come first. Changes reach disk only when SaveSettings runs. LG forwards
 * every call to a single Logging instance, so all callers share one log and one progress bar.
 */
using System;
using System.Drawing;
using APPToProcore;
using APPToProcore.Properties;

namespace Shared
{
    /// <summary>
    /// The add-in's settings. The stored ones are read from and written to the user settings;
    /// the chosen project and chart are kept for the session only.
    /// </summary>
    internal static class ST
    {
        internal static string URL;
        internal static string LoginURL;
        internal static string LastToken;
        internal static string RefreshToken;
        internal static DateTime TokenExpieryDateTime;
        internal static long PC_CompanyID;
        internal static bool AllowSubProjectSelection;
        internal static bool ShowAllEntitledCompanies;
        internal static Size FrmMainSize;
        internal static Point FrmMainLocation;

        internal static long PC_ProjectID;
        internal static string PC_ProjectNumber = string.Empty;
        internal static int Mirilio_ProjectID = 37;

        internal static void LoadSettings()
        {
            // Each field is copied from the setting of the same name, with two exceptions:
            // TokenExpieryDateTime comes from TokenRefreshTime and PC_CompanyID from CompanyID.
            // The session-only fields below the stored ones are left untouched.
            Settings S = Settings.Default;
            URL = S.URL;
            LoginURL = S.LoginURL;
            LastToken = S.LastToken;
            RefreshToken = S.RefreshToken;
            TokenExpieryDateTime = S.TokenRefreshTime;
            PC_CompanyID = S.CompanyID;
            AllowSubProjectSelection = S.AllowSubProjectSelection;
            ShowAllEntitledCompanies = S.ShowAllEntitledCompanies;
            FrmMainSize = S.FrmMainSize;
            FrmMainLocation = S.FrmMainLocation;
            // The endpoints are derived here so they match the login URL just loaded. The settings
            // dialog calls PointEndPoints again after OK, so an edited login URL takes effect
            // without a restart.
            PointEndPoints();
        }

        /// <summary>
        /// The sign-in service is reached at the login URL.
        /// </summary>
        internal static void PointEndPoints()
        {
            // The paths are appended with no separator, so the login URL must end with a slash for
            // the endpoints to be well formed.
            Authentication.authorizationEndpoint = LoginURL + "oauth/authorize";
            Authentication.TokenEndPoint = LoginURL + "oauth/token";
            Authentication.RevokeEndPoint = LoginURL + "oauth/revoke";
        }

        internal static void SaveSettings()
        {
            // Writes back under the same name mapping that LoadSettings reads.
            Settings S = Settings.Default;
            S.URL = URL;
            S.LoginURL = LoginURL;
            S.LastToken = LastToken;
            S.RefreshToken = RefreshToken;
            S.TokenRefreshTime = TokenExpieryDateTime;
            S.CompanyID = PC_CompanyID;
            S.AllowSubProjectSelection = AllowSubProjectSelection;
            S.ShowAllEntitledCompanies = ShowAllEntitledCompanies;
            S.FrmMainSize = FrmMainSize;
            S.FrmMainLocation = FrmMainLocation;
            // Until Save runs, values assigned to S, and so every change made through ST or the
            // dialog, exist in memory only.
            S.Save();
        }
    }

    /// <summary>
    /// The one log that the form, the schedule reader and the REST calls all write to.
    /// </summary>
    internal static class LG
    {
        private static readonly Logging Log = new Logging();

        /// <summary>
        /// MsgType defaults to eSeriousError, so a call that names no type is logged as a serious
        /// error.
        /// </summary>
        internal static void AddMsg(string msg, string detail = "", MessageType MsgType = MessageType.eSeriousError) { Log.AddMsg(msg, detail, MsgType); }
        internal static void ClearLog() { Log.ClearLog(); }
        internal static void SetupLogging(Logging.LogSettings ApplicationValues) { Log.SetupLogging(ApplicationValues); }
        internal static void SetProgressBarSetSize(int value) { Log.SetProgressBarSetSize(value); }
        internal static void IncrementProgressBar() { Log.IncrementProgressBar(); }
        internal static void SetProgressBarComplete() { Log.SetProgressBarComplete(); }
    }
}
