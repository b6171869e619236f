// Stand-in for the Facebook SDK for Unity (Facebook.Unity, .Settings, Facebook.MiniJSON): signs in a made-up user; no network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    internal class LoginResult : ILoginResult
    {
        public AccessToken AccessToken { get; set; }
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public string UserId { get; private set; }
        public DateTime? LastRefresh { get; private set; }

        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
            LastRefresh = lastRefresh;
        }

        // Keys and values as strings: permissions comma-separated, times in Unix seconds.
        public string ToJson()
        {
            var d = new Dictionary<string, object>();
            d["permissions"] = string.Join(",", Permissions);
            d["expiration_timestamp"] = UnixSeconds(ExpirationTime);
            d["access_token"] = TokenString;
            d["user_id"] = UserId;
            if (LastRefresh != null)
                d["last_refresh"] = UnixSeconds(LastRefresh.Value);
            return Facebook.MiniJSON.Json.Serialize(d);
        }

        static string UnixSeconds(DateTime time)
        {
            return ((long)(time.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds).ToString(CultureInfo.InvariantCulture);
        }
    }

    public static class FB
    {
        static readonly Random random = new Random();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        public static string AppId { get; private set; }

        /// <summary>
        /// onHideUnity and authResponse are ignored, so the hide-Unity callback is never made,
        /// whereas the Facebook SDK calls it when its dialogs take focus from the game;
        /// onInitComplete runs inside this call.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            AppId = Facebook.Unity.Settings.FacebookSettings.AppId;
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            UnityEngine.Debug.Log("[FB stand-in] app activated");
        }

        /// <summary>
        /// Every login succeeds at once and grants all requested permissions, so Cancelled stays
        /// false and Error stays null; the Facebook SDK shows a dialog, which the user can cancel
        /// or which can fail.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var perms = new List<string>(permissions ?? new string[0]);
            string userId = random.NextInt64(100000000000000, 999999999999999).ToString(CultureInfo.InvariantCulture);
            var token = new StringBuilder("EAA");
            for (int i = 0; i < 60; i++)
                token.Append("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"[random.Next(62)]);
            DateTime now = DateTime.UtcNow;
            AccessToken.CurrentAccessToken = new AccessToken(token.ToString(), userId, now.AddDays(60), perms, now);
            var result = new LoginResult { AccessToken = AccessToken.CurrentAccessToken };
            result.RawResult = AccessToken.CurrentAccessToken.ToJson();
            UnityEngine.Debug.Log("[FB stand-in] logged in user " + userId);
            if (callback != null)
                callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}

namespace Facebook.Unity.Settings
{
    public static class FacebookSettings
    {
        public static int SelectedAppIndex;
        public static List<string> AppIds = new List<string>();

        public static string AppId
        {
            get { return SelectedAppIndex >= 0 && SelectedAppIndex < AppIds.Count ? AppIds[SelectedAppIndex] : "0"; }
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object value)
        {
            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object value)
        {
            if (value == null)
                sb.Append("null");
            else if (value is string || value is char)
                WriteString(sb, value.ToString());
            else if (value is bool)
                sb.Append((bool)value ? "true" : "false");
            else if (value is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, e.Key.ToString());
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (value is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else if (value is IFormattable)
                sb.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            else
                WriteString(sb, value.ToString());
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }
    }
}
