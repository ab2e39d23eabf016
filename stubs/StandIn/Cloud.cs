// Stand-in, not the real service: the cloud remote-access service (sign-in API under /api and the
// remote station entry /enter.php), as far as the client calls it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public class Cloud : Server
    {
        private class OneTimeLogin
        {
            public DateTime FirstPoll;
            public string Secret;
        }

        private readonly object sync = new object();
        private readonly Station station;
        private readonly HashSet<string> confirmedUserCodes = new HashSet<string>();
        // token -> refresh token of each signed-in app
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, OneTimeLogin> oneTimeLogins = new Dictionary<string, OneTimeLogin>();

        public Cloud(int port, Station station) : base(port)
        {
            this.station = station;
        }

        protected override void Handle(HttpListenerResponse response, string method, string path, NameValueCollection query, string authorization, string body)
        {
            lock (sync)
            {
                if (method == "POST" && path == "/api/auth/confirm")
                {
                    JObject pair = JObject.Parse(body);
                    string userCode = (string)pair["userCode"];
                    if (station.IsRegistered((string)pair["deviceId"], userCode))
                    {
                        confirmedUserCodes.Add(userCode);
                        Send(response, 200, "application/json", "{\"confirmed\":true}");
                        return;
                    }
                    Send(response, 401, "application/json", "{\"confirmed\":false}");
                }
                else if (method == "POST" && path == "/api/auth/login")
                {
                    if (confirmedUserCodes.Contains(JsonConvert.DeserializeObject<string>(body) ?? ""))
                    {
                        Send(response, 200, "application/json", NewSession());
                        return;
                    }
                    Send(response, 401, "text/plain", "unknown user code");
                }
                else if (method == "POST" && path == "/api/auth/refresh-token")
                {
                    string refreshToken = (string)JObject.Parse(body)["refreshToken"];
                    string token = sessions.FirstOrDefault(session => session.Value == refreshToken).Key;
                    if (token != null)
                    {
                        sessions.Remove(token);
                        Send(response, 200, "application/json", NewSession());
                        return;
                    }
                    Send(response, 401, "text/plain", "unknown refresh token");
                }
                else if (method == "GET" && path == "/api/auth/phoneLogin/getToken")
                {
                    string bearer = (authorization ?? "").StartsWith("Bearer ") ? authorization.Substring(7) : "";
                    if (sessions.ContainsKey(bearer))
                    {
                        string oneTimeToken = Server.NewKey(32);
                        oneTimeLogins[oneTimeToken] = new OneTimeLogin();
                        Send(response, 200, "application/json", JsonConvert.SerializeObject(oneTimeToken));
                        return;
                    }
                    Send(response, 401, "text/plain", "unknown token");
                }
                else if (path == "/enter.php" && query["app_login_start"] != null)
                {
                    Send(response, 200, "application/json", LoginStart(query["app_login_start"]));
                }
                else if (path == "/enter.php" && query["app_login_enter"] != null)
                {
                    if (oneTimeLogins.TryGetValue(query["app_login_enter"], out OneTimeLogin login)
                        && station.AcceptsLogin(login.Secret, query["user"]))
                    {
                        oneTimeLogins.Remove(query["app_login_enter"]);
                        Send(response, 200, "text/html", station.StartPage);
                        return;
                    }
                    Send(response, 403, "text/plain", "error");
                }
                else
                {
                    Send(response, 404, "text/plain", "not found");
                }
            }
        }

        private string NewSession()
        {
            string token = Server.NewKey(32);
            string refreshToken = Server.NewKey(32);
            sessions[token] = refreshToken;
            return JsonConvert.SerializeObject(new { token, refreshToken });
        }

        /// <summary>
        /// The remote station is "loading" on the first poll of a one-time token and "valid", with
        /// the secret for the login parameter, from then on.
        /// </summary>
        private string LoginStart(string oneTimeToken)
        {
            if (!oneTimeLogins.TryGetValue(oneTimeToken, out OneTimeLogin login))
            {
                return JsonConvert.SerializeObject(new { status = "unknown" });
            }
            if (login.FirstPoll == default(DateTime))
            {
                login.FirstPoll = DateTime.Now;
                return JsonConvert.SerializeObject(new { status = "loading" });
            }
            if (login.Secret == null)
            {
                login.Secret = Server.NewKey(32);
            }
            int initDuration = (int)(DateTime.Now - login.FirstPoll).TotalMilliseconds;
            return JsonConvert.SerializeObject(new { status = "valid", secret = login.Secret, initDuration });
        }
    }
}
