// Stand-in, not the real device: the home-automation station on the local network, as far as the
// client calls it (start page, login pages, automatic login, project info and remote-access
// registration).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public class Station : Server
    {
        /// <summary>
        /// The key the client encrypts its first auto-login request with (AutoLogin.Initialize).
        /// </summary>
        private const string MasterKey = "YOUR_MASTER_KEY_";

        private class Registration
        {
            public string Code;
            public string DeviceId;
            public string UserCode;
            public bool Entered;
        }

        private readonly object sync = new object();
        private readonly string name;
        private readonly string mac;
        private readonly string user;
        private readonly string password;
        private readonly string projectUuid = Guid.NewGuid().ToString();
        private readonly Dictionary<string, Registration> registrations = new Dictionary<string, Registration>();
        // user code -> device id of each registration whose code was entered
        private readonly Dictionary<string, string> released = new Dictionary<string, string>();
        private string loginKey;

        /// <summary>
        /// What the station's display shows: the last registration code.
        /// </summary>
        public string Display { get; private set; }

        public Station(int port, string name, string mac, string user, string password) : base(port)
        {
            this.name = name;
            this.mac = mac;
            this.user = user;
            this.password = password;
        }

        /// <summary>
        /// A pair that a registration handed out, for the cloud to confirm.
        /// </summary>
        public bool IsRegistered(string deviceId, string userCode)
        {
            lock (sync)
            {
                return released.TryGetValue(userCode ?? "", out string registered) && registered == deviceId;
            }
        }

        /// <summary>
        /// True when value is a 16-character salt and then base64 of {"u":user,"p":password}
        /// encrypted with key, for this station's user and password.
        /// </summary>
        public bool AcceptsLogin(string key, string value)
        {
            if (key == null || value == null || value.Length <= 16)
            {
                return false;
            }
            string json = Decrypt(key, value.Substring(0, 16), value.Substring(16));
            try
            {
                JObject login = JObject.Parse(json);
                return (string)login["u"] == user && (string)login["p"] == password;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string StartPage
        {
            get
            {
                return "<html><head><meta charset=\"utf-8\"><title>Start</title></head><body>\n"
                    + "<h1>" + HttpUtility.HtmlEncode(name) + "</h1><p>Signed in.</p>\n"
                    + "<script>\n"
                    + "function appAddChangeVistationButton(os, a, b) {\n"
                    + "    var button = document.createElement('button');\n"
                    + "    button.textContent = 'Change station';\n"
                    + "    button.onclick = function () { window.chrome.webview.postMessage('changeVistation'); };\n"
                    + "    document.body.appendChild(button);\n"
                    + "}\n"
                    + "</script></body></html>\n";
            }
        }

        protected override void Handle(HttpListenerResponse response, string method, string path, NameValueCollection query, string authorization, string body)
        {
            lock (sync)
            {
                if (method == "POST" && path == "/" && query.Count > 0)
                {
                    Send(response, 200, "text/plain", Command(query));
                }
                else if (path == "/" && (method == "GET" || method == "HEAD"))
                {
                    if (AcceptsLogin(loginKey, query["auto_login"]))
                    {
                        response.Redirect("/start.htm");
                        response.Close();
                        return;
                    }
                    // The first line carries the marker, the name and MAC comment and the refresh
                    // to the login page.
                    Send(response, 200, "text/html", "<html><head><title>ViSTATION</title><!-- " + name + "#MAC#" + mac
                        + "#END_MAC# --><meta http-equiv=\"refresh\" content=\"0; URL=./login.htm\"></head>\n<body></body></html>\n");
                }
                else if (path == "/login.htm")
                {
                    Send(response, 200, "text/html", "<html><head><meta charset=\"utf-8\"><title>Login</title></head><body>\n"
                        + "<form method=\"post\" action=\"start.htm\">\n"
                        + "<input id=\"name\" name=\"name\"> <input id=\"password\" name=\"password\" type=\"password\"> <input type=\"submit\" value=\"Login\">\n"
                        + "</form></body></html>\n");
                }
                else if (path == "/start.htm" && method == "POST")
                {
                    NameValueCollection form = HttpUtility.ParseQueryString(body);
                    if (form["name"] == user && form["password"] == password)
                    {
                        Send(response, 200, "text/html", StartPage);
                        return;
                    }
                    response.Redirect("/login.htm");
                    response.Close();
                }
                else if (path == "/start.htm")
                {
                    Send(response, 200, "text/html", StartPage);
                }
                else
                {
                    Send(response, 404, "text/plain", "not found");
                }
            }
        }

        private string Command(NameValueCollection query)
        {
            if (query["get_salt"] == "true")
            {
                return NewKey(16) + ";" + projectUuid;
            }
            if (query["init_auto_login"] != null)
            {
                string value = query["init_auto_login"];
                string salt = value.Length > 16 ? value.Substring(0, 16) : "";
                if (salt == "" || Decrypt(MasterKey, salt, value.Substring(16)) != user)
                {
                    return "error";
                }
                loginKey = NewKey(32);
                return Encrypt(MasterKey, salt, loginKey);
            }
            if (query["get_project_info"] == "true")
            {
                return JsonConvert.SerializeObject(new { name, image = "project.png", base64 = ProjectImage() });
            }
            if (query["init_register_app"] == "true")
            {
                string token = NewKey(32);
                var registration = new Registration { Code = NewKey(6).ToUpperInvariant(), DeviceId = query["id"] };
                registrations[token] = registration;
                Display = registration.Code;
                Console.WriteLine("Registration code for " + query["name"] + ": " + registration.Code);
                return JsonConvert.SerializeObject(new { token });
            }
            if (query["enter_registration_code"] == "true")
            {
                if (registrations.TryGetValue(query["token"] ?? "", out Registration registration) && registration.Code == query["code"])
                {
                    registration.Entered = true;
                    return "ok";
                }
                return "error";
            }
            if (query["get_registration_login_data"] == "true")
            {
                if (!registrations.TryGetValue(query["token"] ?? "", out Registration registration))
                {
                    return "error";
                }
                if (!registration.Entered)
                {
                    return JsonConvert.SerializeObject(new { available = false });
                }
                if (registration.UserCode == null)
                {
                    registration.UserCode = NewKey(8);
                    released[registration.UserCode] = registration.DeviceId;
                }
                return JsonConvert.SerializeObject(new { available = true, deviceId = registration.DeviceId, userCode = registration.UserCode });
            }
            return "error";
        }

        private static string ProjectImage()
        {
            using (var bitmap = new Bitmap(8, 8))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
