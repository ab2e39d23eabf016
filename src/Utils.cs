/*
 * Static helpers used across the app: base64 and resource lookup for text, AES encryption of
 * strings, and network probes that list local IPv4 addresses, test a URL with a HEAD request, and
 * read a device's name and MAC from an HTML comment. The encryption methods are layered. The
 * one-argument overloads supply a built-in key and IV. The string overloads handle base64 and turn
 * any failure into an empty string. The byte methods do the stream work on an Aes object from
 * createAes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI;
using System.Windows;

namespace ViSTATION
{
    /**
     * Various utility methods
     */
    class Utils
    {
        #region Properties
        public static string BaseDir
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }
        #endregion

        #region Text functions
        /**
         * Get a text from a base64 encoded string
         */
        public static string TextFromBase64(string base64)
        {
            // Invalid or null input makes FromBase64String throw, and the caller gets null here,
            // whereas the encryption helpers return "".
            try
            {
                byte[] data = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(data);
            } catch {}
            return null;
        }

        /**
         * Get a base64 encoded string from plain text
         */
        public static string TextToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /**
         * Get a resource string from a resource key
         */
        public static string ResourceString(string key)
        {
            // FindResource throws when the key is absent, and the cast throws if the resource is
            // not a string.
            return (string)Application.Current.FindResource(key);
        }
        #endregion

        #region Encryption
        private static Aes createAes(string key, string iv)
        {
            Aes aes = Aes.Create();
            if (aes != null)
            {
                // ASCII gives one byte per character, so a 32-character key is a 256-bit AES key
                // and the 16-character IV fills one block; a key that is not 16, 24 or 32 bytes,
                // or an IV that is not 16 bytes, makes the setter throw.
                aes.Key = Encoding.ASCII.GetBytes(key);
                aes.IV = Encoding.ASCII.GetBytes(iv);
            }
            return aes;
        }

        /**
         * Encrypt a text to a base64 string
         */
        public static string EncryptToString(string text)
        {
            string key = "PLACEHOLDER_AES_KEY_32_CHARS_XXX"; // MUST be of 32 chars long
            string iv = "PLACEHOLDER_IV16"; // MUST be of 16 chars long

            return EncryptToString(key, iv, text);
        }

        /**
         * Encrypt a text to a base64 string
         */
        public static string EncryptToString(string key, string iv, string text)
        {
            try
            {
                // Any failure, such as a key or IV of the wrong length, returns "" instead of an
                // exception.
                return Convert.ToBase64String(EncryptToBytes(key, iv, text));
            }
            catch
            {
                return "";
            }
        }

        /**
         * Encrypt a plain text to a byte array
         */
        public static byte[] EncryptToBytes(string key, string iv, string plainText)
        {
            byte[] encrypted;
            // Aes.Create defaults to CBC with PKCS7 padding, so the output is whole 16-byte
            // blocks: "hi" is 2 UTF-8 bytes, padded to 16, giving 24 base64 characters.
            using (Aes aes = createAes(key, iv))
            {
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        // The array is read only after the StreamWriter is disposed, because
                        // disposing it closes the CryptoStream, which writes the final padded
                        // block; reading earlier would lose it. ToArray still works on the closed
                        // MemoryStream.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        /**
         * Decrypt a base64 string to a text
         */
        public static string DecryptFromString(string text)
        {
            string key = "PLACEHOLDER_AES_KEY_32_CHARS_XXX"; // MUST be of 32 chars long
            string iv = "PLACEHOLDER_IV16"; // MUST be of 16 chars long

            return DecryptFromString(key, iv, text);
        }

        /**
         * Decrypt a base64 string to a text
         */
        public static string DecryptFromString(string key, string iv, string text)
        {
            try
            {
                // Text that is not valid base64 throws here and comes back as "", which looks the
                // same as an empty plaintext.
                return DecryptFromBytes(key, iv, Convert.FromBase64String(text));
            }
            catch
            {
                return "";
            }
        }

        /**
         * Decrypt a byte array to a text
         */
        public static string DecryptFromBytes(string key, string iv, byte[] cipherText)
        {
            string plaintext = null;
            try
            {
                using (Aes aes = createAes(key, iv))
                {
                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A wrong key or IV, or altered ciphertext, normally fails the padding check and
                // lands here; the error goes only to debug output.
                System.Diagnostics.Debug.Print("DecryptFromBytes.EXCEPTION: " + e.ToString());
                plaintext = "";
            }
            return plaintext;
        }
        #endregion

        #region Network
        public static string[] GetLocalIPAddress()
        {
            List<string> localIps = new List<string>();
            // Every interface is scanned, whatever its status, and only IPv4 unicast addresses
            // marked DNS-eligible are kept; the result is empty if none qualify.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation ipAddrInfo in ni.GetIPProperties().UnicastAddresses)
                {
                    if (ipAddrInfo.IsDnsEligible && ipAddrInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        localIps.Add(ipAddrInfo.Address.ToString());
                    }
                }
            }
            return localIps.ToArray();
        }

        /**
         * Send a ping request to the specified url, on a timeout
         * Return a bool if we got a response, or not
         */
        public static bool SendPing(string url, int timeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // The timeout is in milliseconds, and redirects are not followed, so only the
                // given URL is contacted.
                request.Timeout = timeout;
                request.AllowAutoRedirect = false;
                request.Method = "HEAD";
                // Any returned response counts as reachable; timeouts, connection failures and
                // error status codes throw and end in false.
                using (var response = request.GetResponse())
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        public class ViStationInfo
        {
            public string name;
            public string ip;
            public string mac;

            public ViStationInfo(string name, string ip, string mac)
            {
                this.name = name;
                this.ip = ip;
                this.mac = mac;
            }
        }

        /**
         * Return an URL host if a ViSTATION device is on the local network
         */
        public static ViStationInfo UrlIsViSTATION(string url)
        {
            try
            {
                WebClient client = new WebClient();
                string result = client.DownloadString(url);

                // A page counts as a device only if its body contains "ViSTATION"; otherwise, or
                // on any error, the result is null.
                if (result != null && result.Contains("ViSTATION"))
                {
                    string name = "";
                    string ip = "";
                    string mac = "";

                    // Find name
                    string tagName = "<!-- ";
                    string tagMAC = "#MAC#";
                    // The name runs from after "<!-- " to "#MAC#", or to " -->" without a MAC tag;
                    // "<!-- Kitchen#MAC#aa:bb:cc:dd:ee:ff#END_MAC# -->" gives "Kitchen".
                    int iStart = result.IndexOf(tagName) + tagName.Length;
                    int iEnd = result.IndexOf(tagMAC);
                    if (iEnd < 0)
                        iEnd = result.IndexOf(" -->");
                    // A missing tagName leaves iStart below the tag's length.
                    if (iStart >= tagName.Length && iEnd >= 0 && iStart < iEnd)
                        name = result.Substring(iStart, iEnd - iStart);

                    // Find MAC
                    mac = "--:--:--:--:--:--";
                    string tagMACStart = "#MAC#";
                    string tagMACEnd = "#END_MAC#";
                    // The MAC is the text between the two tags, "aa:bb:cc:dd:ee:ff" in the example
                    // above; if "#END_MAC#" is missing or not past the start index, the dashed
                    // default stays.
                    int iMACStart = result.IndexOf(tagMACStart) + tagMACStart.Length;
                    int iMACEnd = result.IndexOf(tagMACEnd);
                    if (iMACStart >= 0 && iMACEnd >= 0 && iMACStart < iMACEnd)
                        mac = result.Substring(iMACStart, iMACEnd - iMACStart);

                    ip = url.Replace("http://", "");
                    ViStationInfo info = new ViStationInfo(name, ip, mac);
                    return info;
                }
            }
            catch
            {
                // Ignore
            }
            return null;
        }
        #endregion

        #region Others
        public static void OpenWebsite(string url)
        {
            // Process.Start with a URL hands it to the shell, which opens it with the registered
            // handler.
            System.Diagnostics.Process.Start(url);
        }
        #endregion
    }
}
