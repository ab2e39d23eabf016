// Stand-in, not the real device or service: a small HttpListener server on 127.0.0.1 that the
// station and cloud stand-ins build on.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace StandIn
{
    public abstract class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        protected Server(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string raw = request.RawUrl;
            int index = raw.IndexOf('?');
            NameValueCollection query = HttpUtility.ParseQueryString(index < 0 ? "" : raw.Substring(index + 1));
            string path = index < 0 ? raw : raw.Substring(0, index);
            try
            {
                Handle(context.Response, request.HttpMethod, path, query, request.Headers["Authorization"], body);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Send(context.Response, 500, "text/plain", "error");
            }
        }

        protected abstract void Handle(HttpListenerResponse response, string method, string path, NameValueCollection query, string authorization, string body);

        protected static void Send(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        /// <summary>
        /// Random letters and digits, for salts, keys, codes and tokens.
        /// </summary>
        public static string NewKey(int length)
        {
            const string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            byte[] random = new byte[length];
            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(random);
            }
            var key = new StringBuilder();
            foreach (byte b in random)
            {
                key.Append(characters[b % characters.Length]);
            }
            return key.ToString();
        }

        /// <summary>
        /// AES (CBC, PKCS7) with an ASCII key and IV, the text as UTF-8, the result as base64: the
        /// form the client's login protocol uses.
        /// </summary>
        public static string Encrypt(string key, string iv, string text)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv)))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// The reverse of Encrypt; null when the value doesn't decrypt with that key.
        /// </summary>
        public static string Decrypt(string key, string iv, string base64)
        {
            try
            {
                using (Aes aes = Aes.Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor(Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv)))
                {
                    byte[] data = Convert.FromBase64String(base64);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
