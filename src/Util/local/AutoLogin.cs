/*
 * Gets a 16-character salt and a project UUID from the station and uses them in three encrypted
 * login flows. Initialize runs while no login key is stored: it sends the user name encrypted
 * under a fixed key, then stores the decrypted reply as the login key along with the UUID. Run
 * later encrypts the user and password under that stored key and adds them to the redirect URL,
 * but only while the station's UUID still matches the stored one. GetRemoteAccessLoginParameter
 * encrypts the same data with a caller's secret and a locally made salt.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ViSTATION.Util.http;
using static ViSTATION.Utils;
using System.Web;
using ViSTATION.Preference;

namespace ViSTATION.Util.local
{
    public class AutoLogin
    {
        /// <summary>
        /// Splits the salt reply: the first 16 characters are the salt, the character at index 16
        /// is skipped as a separator, and the rest is the UUID. For a 40-character reply, the salt
        /// is characters 0 to 15 and the uuid is the 23 characters from index 17. A failed POST
        /// returns false with both strings empty.
        /// </summary>
        public async Task<(bool, string, string)> GetSalt(HttpHandler httpHandler)
        {
            (bool state, int statusCode, string response) = await httpHandler.SendPOST(@"?get_salt=true");
            string salt = "";
            string uuid = "";
            if (state)
            {
                try
                {
                    salt = response.Substring(0, 16);
                    // A reply of exactly 17 characters gives an empty uuid while state stays true.
                    uuid = response.Substring(16 + 1);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"the error in GetSalt method: {ex}");
                    // A reply too short for salt and uuid is no salt.
                    state = false;
                }
            }
            return (state, salt, uuid);
        }
        /// <summary>
        /// Acts only when no login key is stored and a user name is set. Any failure leaves the key
        /// empty, so a later call tries again. Being async void, it cannot be awaited.
        /// </summary>
        public async void Initialize()
        {
            ViStationData vistation = Preferences.CurrentVistation.get();

            if (string.IsNullOrEmpty(vistation.Login.LoginKey))
            {
                if (!string.IsNullOrEmpty(vistation.Login.User))
                {
                    HttpHandler httpHandler = new HttpHandler(vistation.Network.URL);
                    (bool state, string salt, string uuid) = await GetSalt(httpHandler);
                    if (state)
                    {
                        try
                        {
                            // The same key encrypts the user name here and decrypts the returned
                            // login key below.
                            string masterKey = "YOUR_MASTER_KEY_";
                            string userEncrypted = EncryptToString(masterKey, salt, vistation.Login.User);
                            // Only the ciphertext is URL-encoded; the 16-character salt is put in
                            // front of it unchanged.
                            userEncrypted = HttpUtility.UrlEncode(userEncrypted);
                            Console.WriteLine("Salt is: " + salt);
                            Console.WriteLine("The message is: " + userEncrypted);
                            (bool initializeState, int statusCode, string loginKeyEncrypted) = await httpHandler.SendPOST(@"?init_auto_login=" + salt + userEncrypted);
                            Console.WriteLine("the response is: " + (string.IsNullOrEmpty(loginKeyEncrypted) ? "empty" : "received"));
                            if (initializeState)
                            {
                                if (loginKeyEncrypted != null)
                                {
                                    if (loginKeyEncrypted != "")
                                    {
                                        // An empty reply or the literal text "error" leaves the
                                        // key unset.
                                        if (loginKeyEncrypted != "error")
                                        {
                                            var loginKey = DecryptFromString(masterKey, salt, loginKeyEncrypted);
                                            if (loginKey != null)
                                            {
                                                // The key and UUID are saved together, because Run
                                                // compares the stored UUID with a fresh one before
                                                // it uses this key.
                                                vistation.Login.LoginKey = loginKey;
                                                vistation.Info.ProjectUUID = uuid;
                                                Preferences.Save();
                                                Console.WriteLine("this is the vistation: login key stored");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(@"AutoLogin Class Initialize()" + e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the station URL to open, always with a darkMode parameter. It appends auto_login
        /// only when a fresh salt arrives and the station's UUID equals the stored ProjectUUID.
        /// Every other outcome, exceptions included, returns the plain redirect.
        /// </summary>
        public async Task<string> Run(string url)
        {
            ViStationData vistation = Preferences.CurrentVistation.get();
            if (vistation.Login.LoginKey != "" && vistation.Login.User != "")
            {
                HttpHandler restApi = new HttpHandler(url);
                (bool state, string salt, string uuid) = await GetSalt(restApi);
                string redirect_url = restApi.getUrl() + @"?darkMode=" + Preferences.preferencesSettings.GetDarkMode().ToString();
                try
                {
                    if (state)
                    {
                        if (uuid == vistation.Info.ProjectUUID)
                        {
                            // The credentials go as JSON with keys u and p, encrypted under the
                            // stored login key and this request's salt.
                            string userJson = JsonConvert.SerializeObject(new { u = vistation.Login.User, p = vistation.Login.Password });
                            string userEncrypted = EncryptToString(vistation.Login.LoginKey, salt, userJson);
                            userEncrypted = HttpUtility.UrlEncode(userEncrypted);
                            return redirect_url + @"&auto_login=" + salt + userEncrypted;
                        }
                        else
                        {
                            // A different UUID makes the stored key unusable here, so it is
                            // cleared and saved. Initialize then requests a new key on its next
                            // call, since it acts only on an empty key.
                            vistation.Login.LoginKey = "";
                            Preferences.Save();
                            return redirect_url;
                        }
                    }
                    else
                    {
                        return redirect_url;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return redirect_url;
                }
            }
            else
            {
                return url + @"?darkMode=" + Preferences.preferencesSettings.GetDarkMode().ToString();
            }

        }
        /// <summary>
        /// Builds a URL-encoded login value without contacting the station. Returns an empty string
        /// when no user is set or encryption throws.
        /// </summary>
        public string GetRemoteAccessLoginParameter(string secret)
        {
            ViStationData vistation = Preferences.CurrentVistation.get();
            if (vistation.Login.User != "")
            {
                try
                {
                    Guid uuid = Guid.NewGuid();
                    // The salt is the first 16 hex digits of a new GUID with its hyphens removed:
                    // 3f2504e0-4f89-11d3-... becomes 3f2504e04f8911d3.
                    string salt = uuid.ToString().Replace("-", "").Substring(0, 16);
                    string userJson = JsonConvert.SerializeObject(new { u = vistation.Login.User, p = vistation.Login.Password });

                    string userEncrypted = EncryptToString(secret, salt, userJson);
                    string username_value = HttpUtility.UrlEncode(salt + userEncrypted);
                    return username_value;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return "";
                }
            }
            return "";

        }
    }
}
