/*
 * Loads and saves the preference set as XML, protecting the credential fields of each station
 * entry with Windows DPAPI at machine scope. WriteXml passes the station list through
 * EncryptProperties, which returns encrypted copies. It then serializes a new Preferences holding
 * those copies beside the development and settings sections. ReadXml deserializes the file and
 * runs DecryptProperties, which decrypts each entry in place through ReadSingleData. Only
 * Password, LoginKey, Token and RefreshToken are transformed; User, DeviceId, UserCode and the
 * network and info fields are written as plain text.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using ViSTATION.ViewModels;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace ViSTATION.Preference
{
    public static class ReadWriteData
    {
        public static Preferences ReadXml(string filePath)
        {
            // A missing file throws FileNotFoundException to the caller, unlike WriteXml, which
            // creates the file.
            if (!System.IO.File.Exists(filePath))
            {
               throw new FileNotFoundException("Preferences.xml not found.");
            }

            XmlSerializer serializer = new XmlSerializer(typeof(Preferences));
            Preferences deserializedData;

            using (var reader = new StreamReader(filePath))
            {
                // DecryptProperties builds a new collection but decrypts the same entry objects.
                // Fields that are not Base64 or that DPAPI cannot unprotect come back unchanged
                // instead of failing the load.
                deserializedData = (Preferences)serializer.Deserialize(reader);
                
                return new Preferences 
                {
                    ViStationList = DecryptProperties(deserializedData.ViStationList),
                    PreferencesDevelopment = deserializedData.PreferencesDevelopment,
                    PreferencesSettings = deserializedData.PreferencesSettings
                };
            }
        }

        public static void WriteXml(Preferences preferences, string filePath)
        {
            // A missing file is only logged; the StreamWriter below creates it, and an existing
            // file is overwritten in full.
            if (!System.IO.File.Exists(filePath))
            {
                 System.Console.WriteLine("Preferences.xml does not exist. Creating a new one...");
            }

             // Only the station list is replaced with encrypted copies; the development and
             // settings objects are the caller's own instances, serialized as they are.
             Preferences dataToSave = new Preferences 
             {
                 ViStationList = EncryptProperties(preferences.ViStationList),
                 PreferencesDevelopment = preferences.PreferencesDevelopment,
                 PreferencesSettings = preferences.PreferencesSettings
             };

            XmlSerializer serializer = new XmlSerializer(typeof(Preferences));

            using (var writer = new StreamWriter(filePath))
            {
                serializer.Serialize(writer, dataToSave);
            }
        }

        /// <summary>
        /// Returns encrypted copies, so the passed entries keep their plain values and a later
        /// save encrypts them only once.
        /// </summary>
        public static ObservableCollection<ViStationData> EncryptProperties(ObservableCollection<ViStationData> dataList)
        {
            // A null dataList, or an entry whose Login or RemoteAccess is null, throws
            // NullReferenceException in this loop.
            var encryptedList = new ObservableCollection<ViStationData>();
            foreach (var entry in dataList)
            {
                // A Json.NET round trip gives a deep copy, so encrypting the copy leaves the
                // caller's entries and their nested Login and RemoteAccess objects untouched.
                var item = JsonConvert.DeserializeObject<ViStationData>(JsonConvert.SerializeObject(entry));
                // Null or empty values pass through Encrypt unchanged, so an unset password stays
                // empty in the file rather than becoming ciphertext.
                item.Login.Password = Encrypt(item.Login.Password);
                item.Login.LoginKey = Encrypt(item.Login.LoginKey);
                item.RemoteAccess.Token = Encrypt(item.RemoteAccess.Token);
                item.RemoteAccess.RefreshToken = Encrypt(item.RemoteAccess.RefreshToken);
                encryptedList.Add(item);
            }
            return encryptedList;
        }

        /// <summary>
        /// The returned collection is new but holds the same objects as projectList, each changed
        /// in place by ReadSingleData.
        /// </summary>
        public static ObservableCollection<ViStationData> DecryptProperties(ObservableCollection<ViStationData> projectList)
        {
             var decryptedProjectList = new ObservableCollection<ViStationData>();

             foreach (var project in projectList)
             {
                 decryptedProjectList.Add(ReadSingleData(project));
             }

             return decryptedProjectList;
        }
        
        private static string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                return plainText;
            
            // The value is encoded as UTF-8 and protected with no extra entropy. It is then
            // Base64-encoded so it fits in an XML text node. Machine scope lets any account on
            // this computer unprotect it, but not another computer.
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            var encryptedBytes = ProtectedData.Protect(plainBytes, null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(encryptedBytes);
        }

        private static string Decrypt(string encryptedText)
        {
            // Empty stays empty, mirroring Encrypt, so default entries survive a save and load.
            if (string.IsNullOrEmpty(encryptedText))
                return encryptedText;

            // Both catch blocks return the input, so a plain value or ciphertext from another
            // machine is handed on as it is. For example, 'abc!' is not Base64, throws
            // FormatException and comes back as 'abc!'. The next WriteXml then encrypts it.
            try
            {
                byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
                byte[] plainBytes = ProtectedData.Unprotect(encryptedBytes, null, DataProtectionScope.LocalMachine);
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (FormatException ex)
            {
                Console.WriteLine($"Decryption failed (invalid format): {ex.Message}");
                return encryptedText; // Return as-is if decryption fails
            }
            catch (CryptographicException ex)
            {
                 Console.WriteLine($"Decryption failed: {ex.Message}");
                 return encryptedText;
            }
        }
        
        /// <summary>
        /// Mutates and returns the same item. A second call leaves plain values as they are, since
        /// they fail either Base64 decoding or Unprotect and the catch blocks return them.
        /// </summary>
        public static ViStationData ReadSingleData(ViStationData item)
        {
            item.Login.Password = Decrypt(item.Login.Password);
            item.Login.LoginKey = Decrypt(item.Login.LoginKey);
            item.RemoteAccess.Token = Decrypt(item.RemoteAccess.Token);
            item.RemoteAccess.RefreshToken = Decrypt(item.RemoteAccess.RefreshToken);
            return item;
        }
    }

    public class ViStationDataList : ViewModelBase
    {
        /// <summary>
        /// XmlArray names the wrapping element ViStationList, with one child element per entry.
        /// </summary>
        [XmlArray("ViStationList")]
        public ObservableCollection<ViStationData> ViStationList { get; set; }
    }

    [Serializable]
    public class ViStationData
    {
        [XmlElement("ID")]
        public int ID { get; set; }
        
        [XmlElement("Network")]
        public NetworkData Network { get; set; }

        [XmlElement("Info")]
        public InfoData Info { get; set; }

        [XmlElement("Login")]
        public LoginData Login { get; set; }

        [XmlElement("RemoteAccess")]
        public RemoteAccessData RemoteAccess { get; set; }

        /// <summary>
        /// XmlSerializer and Json.NET skip static fields, so these never reach the file or the deep
        /// copy. Because they are not readonly, a change affects only objects created afterwards.
        /// </summary>
        public static string NAME_NO_VISTATION = "###___NO-VISTATION___###";
        public static string DEFAULT_NAME = "BRANELIX ViSTATION";
        public static string DEFAULT_URL = "vistation.local";
        public static string DEFAULT_MAC = "--:--:--:--:--:--";

        /// <summary>
        /// XmlSerializer and Json.NET build entries through this constructor, so each nested object
        /// exists before elements are applied. A missing element keeps its fresh default instead of
        /// becoming null.
        /// </summary>
        public ViStationData()
        {
            Network = new NetworkData();
            Info = new InfoData();
            Login = new LoginData();
            RemoteAccess = new RemoteAccessData();
        }

        public ViStationData(int id)
        {
            ID = id;
            Network = new NetworkData();
            Info = new InfoData();
            Login = new LoginData();
            RemoteAccess = new RemoteAccessData();
        }
        
        /// <summary>
        /// Replaces all four groups with fresh defaults but keeps ID.
        /// </summary>
        public void reset()
        {
            Network = new NetworkData();
            Info = new InfoData();
            Login = new LoginData();
            RemoteAccess = new RemoteAccessData();
        }

        [Serializable]
        public class NetworkData
        {
            public string Name { get; set; } = DEFAULT_NAME;
            public string URL { get; set; } = DEFAULT_URL;
            public string MAC { get; set; } = DEFAULT_MAC;
        }

        [Serializable]
        public class InfoData
        {
            public string ProjectName { get; set; } = DEFAULT_NAME;
            /// <summary>
            /// Both image fields start at the same relative resource path.
            /// </summary>
            public string ProjectImgBase64 { get; set; } = "../Resources/default_vistation_image.jpg";
            public string ProjectImgSrc { get; set; } = "../Resources/default_vistation_image.jpg";
            public string ProjectUUID { get; set; } = "";
        }

        [Serializable]
        public class LoginData
        {
            public string User { get; set; } = "";
            public string Password { get; set; } = "";
            public string LoginKey { get; set; } = "";
        }

        [Serializable]
        public class RemoteAccessData
        {
            public string DeviceId { get; set; } = "";
            public string UserCode { get; set; } = ""; // Cleared after login
            public string Token { get; set; } = "";
            public string RefreshToken { get; set; } = "";

            public RemoteAccessData()
            {
            }

            /// <summary>
            /// Storing a new device id and user code drops any tokens, so tokens from an earlier
            /// pairing are not kept alongside the new values.
            /// </summary>
            public void SetLoginData(string deviceId, string userCode)
            {
                DeviceId = deviceId;
                UserCode = userCode;
                Token = "";
                RefreshToken = "";
            }

            /// <summary>
            /// Storing tokens clears UserCode and leaves DeviceId as SetLoginData set it.
            /// </summary>
            public void SetRefreshToken(string token, string refreshToken)
            {
                UserCode = "";
                Token = token;
                RefreshToken = refreshToken;
            }

            public bool IsConfigured()
            {
                // Only DeviceId counts: a device id with empty tokens reports true, and tokens
                // without a device id report false.
                return !string.IsNullOrEmpty(DeviceId);
            }

            public void Reset()
            {
                 DeviceId = "";
                 UserCode = "";
                 Token = "";
                 RefreshToken = "";
            }
        }
    }
}
