/*
 * Probes a URL and classifies what answers: nothing usable, a page that is not a ViSTATION, or a
 * ViSTATION page whose first line carries its name, MAC address and login link. CheckUrlAsync
 * clears the cancel flag and hands off to RunCheckUrlAsync. That method reads only the first
 * response line and passes it to the three marker parsers. Cancel sets a flag that is checked
 * once, just before the GET is sent. GetIPAddress stands apart and reports this machine's first
 * IPv4 address on an active Wi-Fi or Ethernet interface.
 */
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ViSTATION.Util.local
{
    public class VerifyIsVistation
    {
        public enum Result { NotAvailable, NoViSTATION, IsViStation }
        public class Info
        {
            public Result result = Result.NotAvailable;
            public string name = "";
            public string url = "";
            public string mac = "";
            public string loginPhp = "";
        }
        /// <summary>
        /// Set by Cancel and cleared by each CheckUrlAsync. It is read once per check, so it cannot
        /// stop a request that is already sent.
        /// </summary>
        private bool mCancel;
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        public async Task<Info> CheckUrlAsync(string url)
        {
            mCancel = false;
            // An empty ping address skips the ping step, leaving only the HTTP check.
            return await RunCheckUrlAsync("", url);
        }

        public void Cancel()
        {
            mCancel = true;
        }

        /// <summary>
        /// The result stays NotAvailable, with name "----", after a failed ping, cancellation,
        /// timeout, error status, exception or empty body. Only a readable first line sets
        /// NoViSTATION or IsViStation.
        /// </summary>
        private async Task<Info> RunCheckUrlAsync(string pingIpAddress, string verifyUrl)
        {
            Info info = new Info() { url = verifyUrl, name = "----", result = Result.NotAvailable };
            try
            {
                if (string.IsNullOrEmpty(pingIpAddress) || await PingAddressAsync(pingIpAddress))
                {
                    using (HttpClient client = new HttpClient())
                    {
                        // A slower station makes GetAsync throw TaskCanceledException, which is
                        // caught below and leaves the result NotAvailable.
                        client.Timeout = System.TimeSpan.FromSeconds(1); // Set timeout to 1 seconds

                        if (!mCancel)
                        {
                            using (HttpResponseMessage response = await client.GetAsync(info.url))
                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    using (var stream = await response.Content.ReadAsStreamAsync())
                                    using (var reader = new System.IO.StreamReader(stream))
                                    {
                                        // Only the first line is read, so the marker and every
                                        // field parsed from it must sit on that line.
                                        string line = await reader.ReadLineAsync();
                                        if (line != null)
                                        {
                                            if (line.Contains("ViSTATION"))
                                            {
                                                info.result = Result.IsViStation;
                                                info.name = GetViStationName(line);
                                                info.mac = GetViStationMacAddress(line);
                                                info.loginPhp = GetViStationLoginPhp(line);
                                            }
                                            else
                                            {
                                                info.result = Result.NoViSTATION;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                System.Console.WriteLine("Request timed out or canceled: " + ex.Message);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error: " + ex.Message);
            }
            return info;
        }

        private async Task<bool> PingAddressAsync(string address)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // Waits 100 ms per ping. Any exception from the ping counts as unreachable.
                    const int TIMEOUT = 100;
                    PingReply reply = await ping.SendPingAsync(address, TIMEOUT);
                    return reply.Status == IPStatus.Success;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the text after "&lt;!-- " up to "#MAC#", or up to " --&gt;" when there is no MAC
        /// marker. For "&lt;!-- Lab A#MAC#aa#END_MAC# --&gt;", start is 5 and stop is 10, giving
        /// "Lab A". A reversed or missing pair gives an empty string.
        /// </summary>
        private string GetViStationName(string html)
        {
            int indexStart = html.IndexOf("<!-- ") + "<!-- ".Length;
            int indexStop = html.IndexOf("#MAC#");
            if (indexStop < 0)
            {
                indexStop = html.IndexOf(" -->");
            }
            string name = string.Empty;
            // A missing "<!-- " leaves indexStart below the tag's length.
            if (indexStart >= "<!-- ".Length && indexStop >= 0 && indexStart < indexStop)
            {
                name = html.Substring(indexStart, indexStop - indexStart);
            }
            return name;
        }

        /// <summary>
        /// Returns the text between "#MAC#" and "#END_MAC#". In the example above, start is 15 and
        /// stop is 17, giving "aa". Without an end marker after the start, it returns the
        /// placeholder "--:--:--:--".
        /// </summary>
        private string GetViStationMacAddress(string html)
        {
            int indexStart = html.IndexOf("#MAC#") + "#MAC#".Length;
            int indexStop = html.IndexOf("#END_MAC#");
            string mac;

            if (indexStart >= 0 && indexStop >= 0 && indexStart < indexStop)
            {
                mac = html.Substring(indexStart, indexStop - indexStart);
            }
            else
            {
                mac = "--:--:--:--";
            }
            return mac;
        }

        /// <summary>
        /// Copies from just after "URL=" up to a space, a double quote or the end of the line. It
        /// then maps page extensions to .php and "./" to "/". For content="0; URL=./login.html" it
        /// reads ./login.html and returns /login.php.
        /// </summary>
        private string GetViStationLoginPhp(string html)
        {
            // Without "URL=" there is no login path, so the loop below reads nothing.
            int indexStart = html.Contains("URL=") ? html.IndexOf(@"URL=") + "URL=".Length : html.Length;
            StringBuilder loginPhpp = new StringBuilder();
            for (int index = indexStart; index < html.Length; index++)
            {
                char character = html[index];
                if (character == ' ' || character == '\"')
                {
                    break;
                }
                loginPhpp.Append(character);
            }
            // ".html" is replaced before ".htm"; in the other order login.html would become
            // login.phpl.
            return loginPhpp.ToString().Replace(".html", ".php").Replace(".htm", ".php").Replace(@"./", @"/");
        }

        /// <summary>
        /// Returns the first IPv4 address, in enumeration order, among interfaces that are up and
        /// are Wi-Fi or Ethernet. Returns an empty string if none matches or enumeration throws.
        /// </summary>
        public string GetIPAddress()
        {
            try
            {
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                            networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            foreach (UnicastIPAddressInformation ip in networkInterface.GetIPProperties().UnicastAddresses)
                            {
                                if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    return ip.Address.ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
            return string.Empty;
        }
    }
}
