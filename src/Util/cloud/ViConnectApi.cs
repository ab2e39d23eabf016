/*
 * Obtains a phone-login token from the remote service for one station, choosing a path from the
 * station's stored credentials. With a user code it confirms the registration, logs in and then
 * requests the token. With only a stored token it requests the token directly; on any status other
 * than 200 it refreshes the token pair and tries once more. Each new token pair is written to the
 * station and saved through Preferences.Save before the token request. All requests share one
 * HttpHandler built from the configured service URL.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;

using ViSTATION.Util.http;
using System.Net.Http;


namespace ViSTATION.Util.cloud

{
    public class ViConnectApi

    {

        /// <summary>
        /// Returns the token response body, or null when no credentials are stored or any step
        /// fails, including a failed confirmation on the user-code path.
        /// </summary>
        public async Task<String> PostLogin(ViSTATION.Preference.ViStationData vistation)

        {

            HttpHandler handler = new HttpHandler(Preferences.GetViconnectUrl());


            // Shared by the login and refresh paths: it stores and saves the new pair, then
            // requests the phone token for the station, so SetRefreshToken must run before
            // GetPhoneLoginToken.
            async Task<String> LoginResult(bool success, string token, string refreshToken)

            {

                if (success)

                {

                    Console.WriteLine($"[ViConnectApi]: auth-listener SUCCESS");

                    Console.WriteLine($"[ViConnectApi]: auth-listener, token: <redacted>");

                    Console.WriteLine($"[ViConnectApi]: auth-listener, refresh: <redacted>");


                    vistation.RemoteAccess.SetRefreshToken(token, refreshToken);

                    Preferences.Save();


                    // Get a phone login token
                    var (tokenSuccess, tokenStatusCode, tokenResponse) = await GetPhoneLoginToken(handler, vistation);
                    // Unlike the direct path, this accepts any success status, not only 200.
                    return tokenSuccess ? tokenResponse : null;

                }

                else

                {

                    Console.WriteLine($"[ViConnectApi]: auth-listener ERROR");

                    return null;
                }

            }


            // The user code takes precedence: when it is set, the stored token is never tried,
            // even if the confirmation fails.
            if (!string.IsNullOrEmpty(vistation.RemoteAccess.UserCode))

            {

                Console.WriteLine("confirm-registration");

                var (success, statusCode, response) = await PostAuthConfirmRegistration(handler, vistation);

                if (success)

                {

                    Console.WriteLine("confirm-SUCCESS -> login");

                    var (loginSuccess, token, refreshToken) = await PostAuthLogin(handler, vistation.RemoteAccess.UserCode);

                    if (loginSuccess)

                    {

                        vistation.RemoteAccess.SetRefreshToken(token, refreshToken);

                        Preferences.Save();

                        return await LoginResult(loginSuccess, token, refreshToken);

                    } else


                    {

                        Console.WriteLine("[ViConnectApi]: confirm-ERROR");

                        return null;
                    }

                }


            }

            else if (!string.IsNullOrEmpty(vistation.RemoteAccess.Token))

            {

                Console.WriteLine("get-phone-login-token (one-time-token)");

                Console.WriteLine("  auth-listener, token: <redacted>");

                Console.WriteLine("  auth-listener, refresh: <redacted>");


                var (success, statusCode, response) = await GetPhoneLoginToken(handler, vistation);

                Console.WriteLine($"[ViConnectApi]: get-phone-login-token (one-time-token) -> status: {statusCode},token: <redacted>");

                // Compares with 200 exactly, so any other 2xx status is treated as a failure here
                // and leads to a refresh.
                if (statusCode == HttpHandler.HTTP_STATUS_OK)

                {

                    return (response);

                }


                //one time token expired or is invalid, refresh token and login with new refresh token

                Console.WriteLine($"----------> do refresh token");


                // Sends the current token and refresh token; on success the new pair replaces them
                // and the phone-token request runs once more, with no further refresh if it fails
                // again.
                var (refreshSuccess, refreshedToken, refreshToken) = await PostAuthRefreshToken(handler, vistation);

                if (refreshSuccess)

                {

                    vistation.RemoteAccess.SetRefreshToken(refreshedToken, refreshToken);

                    Preferences.Save();

                    return await LoginResult(refreshSuccess, refreshedToken, refreshToken);

                }


                return null;

            }


            return null;

        }


        private async Task<(bool success, int statusCode, String response)> GetPhoneLoginToken(HttpHandler handler,

            ViSTATION.Preference.ViStationData vistation)

        {

            String api = "/auth/phoneLogin/getToken";

            // The stored token goes out as a Bearer header; an empty token sends the request
            // without one.
            return (await handler.SendGET(api, vistation.RemoteAccess.Token));

        }


        private async Task<(bool success, int statusCode, String response)> PostAuthConfirmRegistration(HttpHandler httpHandler,

            ViSTATION.Preference.ViStationData vistation)

        {

            String api = "/auth/confirm";
            // Built by interpolation; for example, device id D1 and user code U1 give
            // {"deviceId":"D1", "userCode":"U1"}.
            String json = $"{{\"deviceId\":\"{vistation.RemoteAccess.DeviceId}\", \"userCode\":\"{vistation.RemoteAccess.UserCode}\"}}";

            return await httpHandler.SendPOST(api, json);

        }


        private async Task<(bool success, string token, string refreshToken)> PostAuthLogin(HttpHandler httpHandler,

            String userCode)

        {

            String api = "/auth/login";

            // The body is the user code as a bare JSON string; for example, U1 is sent as "U1"
            // with its quotes.
            String json = $"\"{userCode}\"";

            var (success, statusCode, response) = await httpHandler.SendPOST(api, json);

            String token = "";

            String refreshToken = "";

            if (success)

            {

                try

                {

                    // A body that cannot be parsed is logged and leaves both values as empty
                    // strings while success stays true.
                    dynamic obj = JsonConvert.DeserializeObject<dynamic>(response);

                    token = (String)obj.token;

                    refreshToken = (String)obj.refreshToken;

                }

                catch(Exception e) { Console.WriteLine(e); }

            }

            return (success, token, refreshToken);

        }


        private async Task<(bool success, string token, string refreshToken)> PostAuthRefreshToken(HttpHandler httpHandler,

            ViSTATION.Preference.ViStationData viStationData)

        {

            String api = "/auth/refresh-token";

            String json = $"{{\"token\":\"{viStationData.RemoteAccess.Token}\", \"refreshToken\":\"{viStationData.RemoteAccess.RefreshToken}\"}}";

            var (success, statusCode, response) = await httpHandler.SendPOST(api, json);

            String token = "";

            String refreshToken = "";

            if (success)

            {

                try

                {

                    dynamic obj = JsonConvert.DeserializeObject<dynamic>(response);

                    token = (String)obj.token;

                    refreshToken = (String)obj.refreshToken;

                }

                catch(Exception e) { Console.WriteLine(e);  }

            }
            return (success, token, refreshToken);

        }

    }

}
