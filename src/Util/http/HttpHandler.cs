/*
 * Wraps a shared HttpClient to send JSON requests to paths under a base URL, and reports each
 * outcome as a tuple of success flag, status code and body. Each public send waits briefly and
 * then delegates to SendRequest. SendRequest adds an optional Bearer header, an Accept header for
 * JSON and, when given, a UTF-8 JSON body. Exceptions are caught and returned as status -1, with
 * the exception message as the body.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using System.Net.Http.Headers;


namespace ViSTATION.Util.http

{
    public class HttpHandler

    {

        public static int HTTP_STATUS_OK = 200;

        /// <summary>
        /// Marks results where no HTTP response arrived; a real status code is never negative, so
        /// it cannot collide with one.
        /// </summary>
        public static int HTTP_STATUS_NO_RESPONSE = -1;

        /*
                * HttpClient instances' lifetimes can be problematic. To keep this simple we are creating a client which lasts
                * for the duration of the application.
                */
        private static readonly HttpClient client = new HttpClient();

        private string mBaseUrl;

        public HttpHandler(String url)

        {

            // The base is joined to each api path by plain concatenation; a base ending in /x with
            // api /auth/login gives /x/auth/login.
            mBaseUrl = url;

        }

        public String getUrl() { return mBaseUrl; }


        public async Task<(bool success, int statusCode, String response)> SendGET(String api, String bearerToken)

        {

            await Task.Delay(5);

            return await SendRequest(HttpMethod.Get, bearerToken, api, null);

        }


        public async Task<(bool success, int statusCode, String response)> SendPOST(String api)

        {

            await Task.Delay(5);

            return await SendRequest(HttpMethod.Post, null, api, null);

        }


        public async Task<(bool success, int statusCode, String response)> SendPOST(String api, String json)

        {

            await Task.Delay(5); // Simulate asynchronous operation

            return await SendRequest(HttpMethod.Post, null, api, json);

        }


        private async Task<(bool success, int statusCode, String response)> SendRequest(

            HttpMethod method, string bearerToken, String api, String json)

        {


            String debugSendMessage = $"[HttpHandler]: {method}  {mBaseUrl}{api}";

            String debugJson = (json != null) ? $"JSON: <{json.Length} chars>" : $"JSON: null";


            try

            {

                var requestMessage = new HttpRequestMessage(method, $"{mBaseUrl}{api}");

                if (!string.IsNullOrEmpty(bearerToken))

                {

                    requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);

                }

                requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                if (json != null)

                {

                    Console.WriteLine($"Serialized JSON: <{json.Length} chars>");

                    requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");

                }


                HttpResponseMessage response = await client.SendAsync(requestMessage);

                Console.WriteLine(debugSendMessage);

                if (json != null) { Console.WriteLine(debugJson); };

                string responseContent = await response.Content.ReadAsStringAsync();

                Console.WriteLine($"Status: {response.StatusCode} Response Content: <{responseContent?.Length ?? 0} chars>");


                // success follows IsSuccessStatusCode, true for any 2xx, and the body is returned
                // for failing statuses as well.
                return (response.IsSuccessStatusCode, (int)response.StatusCode, responseContent);

            }

            catch (Exception ex)

            {

                if (json != null) { Console.WriteLine(debugJson); };

                // The exception message stands in the body slot, so callers must check success or
                // status before treating the text as JSON.
                return (false, HTTP_STATUS_NO_RESPONSE, ex.Message);

            }
        }

    }

}
