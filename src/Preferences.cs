/*
 * Keeps the application's persisted state in static fields: a small settings struct stored in
 * config.xml, and a station list plus development and display preferences stored in
 * Preferences.xml. Load must run first, since it fills the shared station list and picks the
 * current station that CurrentVistation and the list helpers work on. Every save renumbers IDs so
 * the current station holds ID 0, which Load's initialize(0) selects on the next start. Save
 * writes only config.xml and rebuilds the preferences object, while SavePreferencesXML also writes
 * Preferences.xml and reloads the list from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Media.Converters;
using ViSTATION.Preference;

namespace ViSTATION
{
    /// <summary>
    /// The static members hold the live state and are not part of this root's serialized content;
    /// the save methods copy them into a new instance stored in the preferences field.
    /// </summary>
    [XmlRoot("Preferences")]
    public class Preferences
    {
        public enum RunAs
        {
            DesktopApp,
            TaskbarDocked,
            SystemTray
        }

        /// <summary>
        /// The whole struct is serialized as one unit to config.xml by Load and Save; the Country
        /// fields are carried along but not read in this class.
        /// </summary>
        public struct StructSettings
        {
            public string LanguageCode;
            public double WindowWidth;
            public double WindowHeight;
            public RunAs RunAppAs;
            public string CountryEmail;
            public string CountryName;
            public string CountryPhone;
        }

        /// <summary>
        /// Replaced by Load and by every save method; after Load it is either the object read from
        /// Preferences.xml or the first-run defaults.
        /// </summary>
        public static Preferences preferences;

        //settings and theme struct
        public static StructSettings Settings = new StructSettings();

        //file path for preferences
        public static string filePath = Utils.BaseDir + "/Preferences.xml";

        /// <summary>
        /// Long-lived instances: Load copies file values into them instead of replacing them, so
        /// references held elsewhere, such as Settings' preferencesDevelopment field, stay current.
        /// </summary>
        public static PreferencesDevelopment development = new PreferencesDevelopment();
        public static PreferencesSettings preferencesSettings = new PreferencesSettings();

        //decrypted vistation List
        private static ObservableCollection<ViStationData> decryptedViStationList;

        //decrypted current Vistation
        private static ViStationData decryptedCurrentVistation;

        /// <summary>
        /// The current station is a reference into the shared list, not a copy, so edits made
        /// through get() change the list entry itself.
        /// </summary>
        public static class CurrentVistation
        {
            /// <summary>
            /// Falls back to the first entry when no ID matches; for example, IDs 0 and 2 with
            /// initialize(1) select the entry with ID 0. An empty list makes the index access
            /// throw.
            /// </summary>
            public static void initialize(int id)
            {
                foreach (var viostation in decryptedViStationList)
                {
                    if (viostation.ID == id)
                    {
                        decryptedCurrentVistation = viostation;
                        return;
                    }
                }

                decryptedCurrentVistation = decryptedViStationList[0];
            }

            public static ViStationData get()
            {
                return decryptedCurrentVistation;
            }

            public static void set(ViStationData vistation)
            {
                decryptedCurrentVistation = vistation;
            }

            /// <summary>
            /// Writes straight into the shared entry, and Network and Login must already exist;
            /// nothing is persisted until a save method runs.
            /// </summary>
            public static void setsettings(string url, string user, string password)
            {
                decryptedCurrentVistation.Network.URL = url;
                decryptedCurrentVistation.Login.User = user;
                decryptedCurrentVistation.Login.Password = password;
            }

            /// <summary>
            /// Guards delete, which needs a remaining entry at index 0.
            /// </summary>
            public static bool canDelete()
            {
                return decryptedViStationList.Count() > 1;
            }

            /// <summary>
            /// The loop body returns on its first pass, so it removes the current station object
            /// at most once; a new entry that is not in the list removes nothing. The survivor at
            /// index 0 is renumbered to 0 and becomes current. Example: with ids 0 and 1, deleting
            /// 0 leaves the former 1 as id 0.
            /// </summary>
            public static void delete()
            {
                for (int i = 0; i < decryptedViStationList.Count(); i++)
                {
                    decryptedViStationList.Remove(decryptedCurrentVistation);
                    decryptedViStationList[0].ID = 0;
                    decryptedCurrentVistation = decryptedViStationList[0];
                    // The new current station already has ID 0 here, so Save's renumbering finds
                    // nothing to swap.
                    Save();
                    return;
                }
            }
        }

        /// <summary>
        /// Serialized as a ViStationList element with one ViStationData child per station.
        /// </summary>
        [XmlArray("ViStationList"), XmlArrayItem("ViStationData")]
        public ObservableCollection<ViStationData> ViStationList
        {
            get;
            set;
        }

        [XmlElement("PreferencesDevelopment")]
        public PreferencesDevelopment PreferencesDevelopment { get; set; }

        [XmlElement("PreferencesSettings")]
        public PreferencesSettings PreferencesSettings { get; set; }

        public static bool Edit_Active { get; set; } = false; // needed to determine if we are in edit mode of get in setup wizard

        /// <summary>
        /// Rebuilt from Utils.BaseDir on every access; this file holds only the StructSettings
        /// values.
        /// </summary>
        private static string SettingsFilePath
        {
            get
            {
                return Utils.BaseDir + "/config.xml";
            }
        }

        /// <summary>
        /// The order matters: settings from config.xml first, then the station list from
        /// Preferences.xml or defaults, then the current station, then copying the values into the
        /// live preference objects.
        /// </summary>
        public static void Load()
        {
            if (File.Exists(SettingsFilePath))
            {
                using (StreamReader reader = new StreamReader(SettingsFilePath))
                {
                    try
                    {
                        // On a parse failure the assignment is skipped, so Settings keeps its
                        // previous value (the default struct on first start), and the error goes
                        // only to debug output.
                        XmlSerializer deserializer = new XmlSerializer(Settings.GetType());
                        Settings = (StructSettings)deserializer.Deserialize(reader);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Debug.Print("Error Parse confi file " + SettingsFilePath);
                        System.Diagnostics.Debug.Print(e.ToString());
                    }
                }
            }

            // Turns a missing value into an empty string so the LanguageCode getter's empty check
            // applies the OS language, for example "de" on a German installation.
            if (Settings.LanguageCode == null)
            {
                Settings.LanguageCode = "";
            }

            if (!File.Exists(filePath))
            {
                // First start: one station with ID 0, with development flags taken from
                // development.LoadPreferences, except the cloud server, which is fixed to
                // Production.
                ViStationData v = new ViStationData(0);

                development.LoadPreferences();

                preferences = new Preferences
                {
                    ViStationList = new ObservableCollection<ViStationData>() { v },
                    PreferencesDevelopment = new PreferencesDevelopment
                    {
                        _private = new PreferencesDevelopment.PrivateData
                        {
                            ShowMenu = development.GetShowMenu(),
                            AlwaysUseCloud = development.GetAlwaysUseCloud(),
                            EnableRemoteAccess = development.GetEnableRemoteAccess(),
                            ShowUseCloudBar = development.GetShowUseCloudBar(),
                            SelectedCloudServer = PreferencesDevelopment.SelectedCloudServer.Production,
                            CustomCloudUrl = development.GetCustomCloudUrl()
                        }
                    },
                    PreferencesSettings = preferencesSettings
                };
            }
            else
            {
                preferences = ReadWriteData.ReadXml(filePath);
            }

            // The list read from disk becomes the shared list; initialize(0) picks the station
            // that the last save gave ID 0.
            decryptedViStationList = preferences.ViStationList;
            CurrentVistation.initialize(0);

            // Values are copied into the long-lived instances rather than replacing them.
            preferencesSettings.SetCountryCode(preferences.PreferencesSettings.mCountryCode);
            preferencesSettings.SetDarkMode(preferences.PreferencesSettings.mDarkMode);

            development.SetShowMenu(preferences.PreferencesDevelopment._private.ShowMenu);
            development.SetAlwaysUseCloud(preferences.PreferencesDevelopment._private.AlwaysUseCloud);
            development.SetEnableRemoteAccess(preferences.PreferencesDevelopment._private.EnableRemoteAccess);
            development.SetShowUseCloudBar(preferences.PreferencesDevelopment._private.ShowUseCloudBar);
            development.SetSelectedCloudServer(preferences.PreferencesDevelopment._private.SelectedCloudServer);
            development.SetCustomCloudUrl(preferences.PreferencesDevelopment._private.CustomCloudUrl);
        }


        public static void Save()
        {
            using (StreamWriter writer = new StreamWriter(SettingsFilePath))
            {
                XmlSerializer serializer = new XmlSerializer(Settings.GetType());
                serializer.Serialize(writer, Settings);
                writer.Close();
            }

            //change between id 0 and others
            if (decryptedCurrentVistation.ID != 0)
            {
                int old_id = -1;
                foreach (var viostation in decryptedViStationList)
                {
                    if (viostation.ID == 0)
                    {
                        viostation.ID = decryptedCurrentVistation.ID;
                        old_id = decryptedCurrentVistation.ID;
                        decryptedCurrentVistation.ID = 0;
                        break;
                    }

                    if (viostation.ID == old_id)
                    {
                        viostation.ID = decryptedCurrentVistation.ID;
                    }
                }
            }

            development.Save();

            // The new instance refers to the live list and preference objects rather than copies.
            preferences = new Preferences
            {
                ViStationList = getVistationList(),
                PreferencesDevelopment = Preferences.development,
                PreferencesSettings = preferencesSettings
            };

        }

        public static ObservableCollection<ViStationData> getVistationList()
        {
            return decryptedViStationList;
        }

        /// <summary>
        /// Only the list reference is replaced; the current station stays the old object, so a call
        /// to CurrentVistation.initialize should follow, as SavePreferencesXML does.
        /// </summary>
        public static void setVistationList(ObservableCollection<ViStationData> list)
        {
            decryptedViStationList = list;
        }

        /// <summary>
        /// Picks the smallest unused id, rescanning from the start after every hit. Example: ids 0,
        /// 1, 3 produce 2. A station that is already in the list is only saved.
        /// </summary>
        public static void addViStation(ViStationData input)
        {
            if (decryptedViStationList.Contains(input))
            {
                Save();
                return;
            }

            int id = 0;
            bool found;
            do
            {
                found = false;
                //get the newest id
                foreach (var viostation in decryptedViStationList)
                {
                    if (viostation.ID == id)
                    {
                        found = true;
                        id++;
                        break;
                    }
                }
            } while (found);

            input.ID = id;
            decryptedViStationList.Add(input);
            // The new station becomes current, so Save then swaps it to ID 0. Example: with IDs 0
            // and 1 the new one first gets 2, then it takes 0 and the former 0 becomes 2.
            decryptedCurrentVistation = input;
            Save();
        }

        public static void SavePreferencesXML()
        {
            // Save runs first so the renumbering is done before the list goes to disk.
            Save();
            preferences = new Preferences
            {
                ViStationList = getVistationList(),
                PreferencesDevelopment = development,
                PreferencesSettings = preferencesSettings
            };

            ReadWriteData.WriteXml(preferences, filePath);
            // Reloading from disk replaces the in-memory list, so ObservableCollection instances
            // held elsewhere stop receiving updates; the current station is taken from the new list.
            setVistationList(ReadWriteData.ReadXml(filePath).ViStationList);
            // After Save's swap the current ID is usually 0, so this picks the reloaded entry with
            // ID 0, or the first entry when none matches.
            CurrentVistation.initialize(decryptedCurrentVistation.ID);
        }

        /// <summary>
        /// Like Save, but it neither writes config.xml nor renumbers station IDs.
        /// </summary>
        public static void SaveSettingsDevelopment()
        {
            development.Save();
            preferences = new Preferences
            {
                ViStationList = getVistationList(),
                PreferencesDevelopment = development,
                PreferencesSettings = preferencesSettings
            };
        }

        /// <summary>
        /// The getter fills an empty code with the installed UI culture's two-letter language name
        /// and keeps it only in memory; the setter saves at once.
        /// </summary>
        public static string LanguageCode
        {
            get
            {
                if (Settings.LanguageCode == "")
                {
                    Settings.LanguageCode = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
                }
                return Settings.LanguageCode;
            }
            set
            {
                Settings.LanguageCode = value;
                Save();
            }
        }

        /// <summary>
        /// This setter and the ones for height and run mode each call Save, so every assignment
        /// rewrites config.xml and renumbers IDs.
        /// </summary>
        public static double WindowWidth
        {
            get { return Settings.WindowWidth; }
            set
            {
                Settings.WindowWidth = value;
                Save();
            }
        }

        public static double WindowHeight
        {
            get { return Settings.WindowHeight; }
            set
            {
                Settings.WindowHeight = value;
                Save();
            }
        }

        public static RunAs RunAppAs
        {
            get { return Settings.RunAppAs; }
            set
            {
                Settings.RunAppAs = value;
                Save();
            }
        }

        public static string GetViconnectUrl()
        {
            return development.GetViconnectUrl();
        }

        public static string GetCloudVistationUrl()
        {
            return development.GetCloudVistationUrl();
        }
    }

}
