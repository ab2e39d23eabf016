/*
 * Provides the shared server setup for the tests. The constructor picks two loopback ports and
 * starts a Station and a Cloud on them with fixed name, MAC and credentials. It then replaces
 * HttpHandler's private static client with one whose handler sends requests for the ViConnect host
 * to the cloud port. StandInStationFixture builds on it by pointing the current station's URL and
 * login at that Station.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using StandIn;
using ViSTATION.Preference;
using ViSTATION.Util.http;
using Xunit;

namespace ViSTATION.Tests
{
    /// <summary>
    /// Starts the station and cloud stand-ins on free loopback ports, and routes the fixed
    /// ViConnect host of HttpHandler's shared HttpClient to the cloud stand-in.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public const string Name = "Test Station";
        public const string Mac = "00:11:22:33:44:55";
        public const string User = "admin";
        public const string Password = "pass \"word\"";

        public readonly Station Station;
        public readonly Cloud Cloud;
        public readonly string StationUrl;
        public readonly string CloudUrl;

        public StandInFixture()
        {
            int stationPort = FreePort();
            int cloudPort = FreePort();
            StationUrl = "http://127.0.0.1:" + stationPort;
            CloudUrl = "http://127.0.0.1:" + cloudPort;
            Station = new Station(stationPort, Name, Mac, User, Password);
            // Cloud takes the Station instance, so the Station has to be created first.
            Cloud = new Cloud(cloudPort, Station);
            Station.Start();
            Cloud.Start();

            // The field is looked up by name. If it is renamed or made non-static, GetField
            // returns null, SetValue throws, and every test using the fixture fails. Because the
            // field is static, the replacement client serves every HttpHandler in the process.
            FieldInfo client = typeof(HttpHandler).GetField("client", BindingFlags.NonPublic | BindingFlags.Static);
            client.SetValue(null, new HttpClient(new RouteToCloud(cloudPort)));
        }

        public void Dispose()
        {
            Station.Dispose();
            Cloud.Dispose();
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port, which is read back and released at once. The
            // port is only known to be free at that moment, not when Station or Cloud later binds
            // to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Waits up to ten seconds for a condition that async void code makes true.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            // The condition is checked before each sleep, so the loop returns as soon as it holds.
            // On timeout it returns silently, so the caller has to assert the condition
            // afterwards.
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
        }

        private class RouteToCloud : HttpClientHandler
        {
            private readonly int cloudPort;

            public RouteToCloud(int cloudPort)
            {
                this.cloudPort = cloudPort;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (request.RequestUri.Host == "viconnect.remote.example")
                {
                    request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "http", Host = "127.0.0.1", Port = cloudPort }.Uri;
                }
                return base.SendAsync(request, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Tests whose current station is the stand-in's, with its user and password.
    /// </summary>
    public abstract class StandInStationFixture : PreferencesFixture, IClassFixture<StandInFixture>
    {
        protected readonly StandInFixture standIn;
        protected readonly ViStationData station;

        protected StandInStationFixture(StandInFixture standIn)
        {
            this.standIn = standIn;
            // This runs for each test class instance. The loaded URL, user and password are then
            // overwritten, so saved values for these three settings do not reach the tests.
            Preferences.Load();
            station = Preferences.CurrentVistation.get();
            station.Network.URL = standIn.StationUrl;
            station.Login.User = StandInFixture.User;
            station.Login.Password = StandInFixture.Password;
        }
    }
}
