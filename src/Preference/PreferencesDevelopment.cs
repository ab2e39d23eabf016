/*
 * Holds development switches (menu and cloud-bar visibility, remote access, cloud server choice
 * and a custom URL) and turns them into service URLs. The switches live in PrivateData, which
 * XmlSerializer writes as the PrivateData element. Save copies them into a static in-memory
 * dictionary shared by all instances, and LoadPreferences copies them back, using defaults for
 * keys not yet saved in this process. The URL getters honour the server choice only while ShowMenu
 * is on, and ControlCloudBar applies the bar setting to the main window.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ViSTATION.Preference
{
    public class PreferencesDevelopment
    {
        [XmlElement("PrivateData")]
        public PrivateData _private { get; set; } = new PrivateData();

        /// <summary>
        /// Static and process-wide: every instance reads and writes the same map. XmlSerializer
        /// skips it, and it starts empty on each launch.
        /// </summary>
        private static readonly Dictionary<string, object> preferences = new Dictionary<string, object>();

        // Private constants for CloudServer
        private static class CloudServerConstants
        {
            public const int CLOUD_SERVER_PRODUCTION = 0;
            public const int CLOUD_SERVER_UAT = 1;
            public const int CLOUD_SERVER_CUSTOM = 2;

            /// <summary>
            /// Values outside the three members fall back to Production; for example,
            /// (SelectedCloudServer)7 gives 0.
            /// </summary>
            public static int ToInt(SelectedCloudServer sel)
            {
                switch (sel)
                {
                    case SelectedCloudServer.Production: return CLOUD_SERVER_PRODUCTION;
                    case SelectedCloudServer.UAT: return CLOUD_SERVER_UAT;
                    case SelectedCloudServer.Custom: return CLOUD_SERVER_CUSTOM;
                    default: return CLOUD_SERVER_PRODUCTION;
                }
            }

            /// <summary>
            /// Integers outside 0 to 2 map to Production; for example, FromInt(-1) gives
            /// Production.
            /// </summary>
            public static SelectedCloudServer FromInt(int val)
            {
                switch (val)
                {
                    case CLOUD_SERVER_PRODUCTION: return SelectedCloudServer.Production;
                    case CLOUD_SERVER_UAT: return SelectedCloudServer.UAT;
                    case CLOUD_SERVER_CUSTOM: return SelectedCloudServer.Custom;
                    default: return SelectedCloudServer.Production;
                }
            }
        }

        public class PrivateData
        {
            [XmlElement("ShowMenu")]
            public bool ShowMenu { get; set; }
            
            [XmlElement("AlwaysUseCloud")]
            public bool AlwaysUseCloud { get; set; }
            
            /// <summary>
            /// Defaults to true, so a file without this element enables remote access, matching the
            /// default LoadPreferences uses.
            /// </summary>
            [XmlElement("EnableRemoteAccess")]
            public bool EnableRemoteAccess { get; set; } = true;
            
            [XmlElement("ShowUseCloudBar")]
            public bool ShowUseCloudBar { get; set; }
            
            /// <summary>
            /// XmlSerializer writes this enum by member name, such as UAT, not by number.
            /// </summary>
            [XmlElement("SelectedCloudServer")]
            public SelectedCloudServer SelectedCloudServer { get; set; }
            
            [XmlElement("CustomCloudUrl")] 
            public string CustomCloudUrl { get; set; } = string.Empty;
        }

        private const string VICONNECT_URL_PRODUCTION = "https://viconnect.remote.example/api";
        private const string VICONNECT_URL_UAT = "https://viconnect-stage.remote.example/api";
        private const string CLOUD_VISTATION_URL_PRODUCTION = "https://vistationcloud.remote.example";
        private const string CLOUD_VISTATION_URL_UAT = "https://vistationcloud-stage.remote.example";

        public void LoadPreferences()
        {
             // Every field is overwritten. A key not saved in this process yields the default
             // shown, so calling this before any Save replaces values read from XML with these
             // defaults.
             _private.ShowMenu = GetPreference<bool>("development_show_menu", false);
             _private.AlwaysUseCloud = GetPreference<bool>("development_always_use_cloud", false);
             _private.EnableRemoteAccess = GetPreference<bool>("development_enable_remote_access", true);
             _private.ShowUseCloudBar = GetPreference<bool>("development_show_use_cloud_bar", false);
             // The dictionary holds an int for this key, and FromInt turns it back into the enum.
             _private.SelectedCloudServer = CloudServerConstants.FromInt(GetPreference<int>("development_cloud_server", CloudServerConstants.CLOUD_SERVER_PRODUCTION));
             _private.CustomCloudUrl = GetPreference<string>("development_custom_cloud_url", "");
        }

        public void Save()
        {
            // Values go only to the static map; the file copy comes from WriteXml serializing
            // _private. Each key keeps the type that GetPreference reads back, because the cast
            // there is exact.
            SetPreference("development_show_menu", _private.ShowMenu);
            SetPreference("development_always_use_cloud", _private.AlwaysUseCloud);
            SetPreference("development_enable_remote_access", _private.EnableRemoteAccess);
            SetPreference("development_show_use_cloud_bar", _private.ShowUseCloudBar);
            SetPreference("development_cloud_server", CloudServerConstants.ToInt(_private.SelectedCloudServer));
            SetPreference("development_custom_cloud_url", _private.CustomCloudUrl);
        }

        public bool GetShowMenu() => _private.ShowMenu;
        public void SetShowMenu(bool show) => _private.ShowMenu = show;

        public bool GetAlwaysUseCloud() => _private.AlwaysUseCloud;
        public void SetAlwaysUseCloud(bool alwaysUseCloud) => _private.AlwaysUseCloud = alwaysUseCloud;
        
        public bool GetEnableRemoteAccess() => _private.EnableRemoteAccess;
        public void SetEnableRemoteAccess(bool enable) => _private.EnableRemoteAccess = enable;

        public bool GetShowUseCloudBar() => _private.ShowUseCloudBar;
        public void SetShowUseCloudBar(bool show) => _private.ShowUseCloudBar = show;

        public void ControlCloudBar()
        {
            // Needs Application.Current.MainWindow to be a MainWindow; otherwise main is null and
            // the next line throws. It touches WPF elements, so it must run on the UI thread.
            MainWindow main = System.Windows.Application.Current.MainWindow as MainWindow;
            main.DevBar.Visibility = GetShowUseCloudBar() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // The bottom margin moves relative to its current value: shown adds 40, hidden
            // subtracts 40. For example, 0 becomes 40 when shown and 0 again when hidden, so the
            // call belongs once after each change of the setting.
            System.Windows.Thickness margin = main.menuView.Margin;
            main.menuView.Margin = !GetShowUseCloudBar()
                ? new System.Windows.Thickness(margin.Left, margin.Top, margin.Right, margin.Bottom - 40)
                : new System.Windows.Thickness(margin.Left, margin.Top, margin.Right, margin.Bottom + 40);
        }

        public SelectedCloudServer GetSelectedCloudServer() => _private.SelectedCloudServer;
        
        public void SetSelectedCloudServer(SelectedCloudServer selectedCloudServer) => _private.SelectedCloudServer = selectedCloudServer;

        public string GetSelectedCloudServerString()
        {
             // Custom is labelled Local, and so is any value outside the three members.
             switch (_private.SelectedCloudServer)
             {
                 case SelectedCloudServer.Production: return "PROD";
                 case SelectedCloudServer.UAT: return "UAT";
                 case SelectedCloudServer.Custom: return "Local";
                 default: return "Local";
             }
        }

        public string GetCustomCloudUrl() => _private.CustomCloudUrl;
        public void SetCustomCloudUrl(string url) => _private.CustomCloudUrl = url;

        public string GetViconnectUrl()
        {
             // Without ShowMenu the stored selection is ignored and production is returned.
             if (_private.ShowMenu)
             {
                 switch (_private.SelectedCloudServer)
                 {
                     case SelectedCloudServer.Production: return VICONNECT_URL_PRODUCTION;
                     // Custom shares the UAT endpoint; only GetCloudVistationUrl uses the custom
                     // URL.
                     case SelectedCloudServer.UAT: 
                     case SelectedCloudServer.Custom: return VICONNECT_URL_UAT;
                 }
             }
             return VICONNECT_URL_PRODUCTION;
        }

        public string GetCloudVistationUrl()
        {
             if (_private.ShowMenu)
             {
                 switch (_private.SelectedCloudServer)
                 {
                     case SelectedCloudServer.Production: return CLOUD_VISTATION_URL_PRODUCTION;
                     case SelectedCloudServer.UAT: return CLOUD_VISTATION_URL_UAT;
                     // Returns the stored custom URL unchecked; it may be empty, since it defaults
                     // to string.Empty.
                     case SelectedCloudServer.Custom: return _private.CustomCloudUrl;
                 }
             }
             return CLOUD_VISTATION_URL_PRODUCTION;
        }

        private static T GetPreference<T>(string key, T defaultValue)
        {
            if (preferences.TryGetValue(key, out object value))
            {
                // An unboxing cast: the stored object must be exactly T, so an int read as bool
                // throws InvalidCastException. The default is used only when the key is absent.
                return (T)value;
            }
            return defaultValue;
        }

        private static void SetPreference<T>(string key, T value)
        {
            // Adds the key or overwrites it, so only the last value per key is kept.
            preferences[key] = value;
        }

        /// <summary>
        /// Numbered to match CloudServerConstants, so the int conversions keep the same numbers.
        /// </summary>
        public enum SelectedCloudServer
        {
            Production = 0,
            UAT = 1,
            Custom = 2
        }
    }
}
