/*
 * Exercises the static Preferences store through the file that PreferencesFixture gives each test.
 * It covers Load on a missing file, and how adding and deleting stations renumber IDs and move the
 * current station. It checks that saved secrets are encrypted on disk yet stay plain in memory,
 * and that older plain passwords still load. It also checks that app and UI settings come back
 * after a reload.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ViSTATION.Preference;
using Xunit;

namespace ViSTATION.Tests
{
    public class PreferencesTests : PreferencesFixture
    {
        [Fact]
        public void LoadWithoutFileCreatesOneDefaultStationAsCurrent()
        {
            Preferences.Load();

            // Single also asserts that exactly one station was created.
            ViStationData station = Preferences.getVistationList().Single();
            Assert.Equal(0, station.ID);
            Assert.Equal(ViStationData.DEFAULT_URL, station.Network.URL);
            Assert.Same(station, Preferences.CurrentVistation.get());
        }

        [Fact]
        public void AddingTakesTheSmallestFreeIdAndMakesTheNewStationCurrentUnderIdZero()
        {
            Preferences.Load();
            ViStationData first = Preferences.CurrentVistation.get();
            Preferences.getVistationList().Add(new ViStationData(1));
            Preferences.getVistationList().Add(new ViStationData(3));
            var added = new ViStationData();

            // IDs 0, 1 and 3 are taken, so the new station gets ID 0 and the previously current
            // station moves to the smallest free ID, 2.
            Preferences.addViStation(added);
            // Saving the new station again, as the edit view does, doesn't add it twice.
            Preferences.addViStation(added);

            // Four entries: the default station, the two with IDs 1 and 3, and the added one only
            // once.
            Assert.Equal(4, Preferences.getVistationList().Count);
            Assert.Equal(0, added.ID);
            Assert.Equal(2, first.ID);
            Assert.Same(added, Preferences.CurrentVistation.get());
        }

        [Fact]
        public void TheLastStationCantBeDeletedAndDeletingTheCurrentOneLeavesTheOtherCurrent()
        {
            Preferences.Load();
            // A lone station can't be deleted, so the list never becomes empty this way.
            Assert.False(Preferences.CurrentVistation.canDelete());

            ViStationData first = Preferences.CurrentVistation.get();
            Preferences.addViStation(new ViStationData());
            Assert.True(Preferences.CurrentVistation.canDelete());
            // This deletes the added station, which held ID 0 and was current.
            Preferences.CurrentVistation.delete();

            Assert.Same(first, Preferences.getVistationList().Single());
            // The remaining station, renumbered to 2 by the add, is back at ID 0 and current
            // again.
            Assert.Equal(0, first.ID);
            Assert.Same(first, Preferences.CurrentVistation.get());

            // Delete on the add-station screen: the new entry isn't listed, so no saved one goes.
            Preferences.addViStation(new ViStationData());
            Preferences.CurrentVistation.set(new ViStationData());
            Preferences.CurrentVistation.delete();
            Assert.Equal(2, Preferences.getVistationList().Count);
        }

        [Fact]
        public void SavedFileHoldsNoSecretInPlainTextAndLoadGivesThemBack()
        {
            Preferences.Load();
            ViStationData station = Preferences.CurrentVistation.get();
            station.Login.Password = "my-password";
            station.Login.LoginKey = "my-login-key";
            // SetRefreshToken stores both values, as the later asserts on Token and RefreshToken
            // show.
            station.RemoteAccess.SetRefreshToken("my-token", "my-refresh-token");

            Preferences.SavePreferencesXML();
            // The file is read right after the first save, while all four secrets are set, for the
            // check further down.
            string file = File.ReadAllText(preferencesFile);
            // Saving encrypts only what is written; the station in use keeps its plain values.
            Assert.Equal("my-password", station.Login.Password);
            Assert.Equal("my-token", station.RemoteAccess.Token);
            // A change to the current station after a save reaches the next save.
            Preferences.CurrentVistation.setsettings("http://127.0.0.1:8081", "user", "my-password");
            Preferences.SavePreferencesXML();
            // The station is fetched again after Load, so the asserts check what the second save
            // wrote.
            Preferences.Load();

            // Each secret starts with my-, so this one check covers the password, login key, token
            // and refresh token.
            Assert.DoesNotContain("my-", file);
            station = Preferences.CurrentVistation.get();
            Assert.Equal("http://127.0.0.1:8081", station.Network.URL);
            Assert.Equal("my-password", station.Login.Password);
            Assert.Equal("my-login-key", station.Login.LoginKey);
            Assert.Equal("my-token", station.RemoteAccess.Token);
            Assert.Equal("my-refresh-token", station.RemoteAccess.RefreshToken);
        }

        [Fact]
        public void PasswordsThatArentEncryptedLoadUnchanged()
        {
            // An older file stored the password in plain text: not base64, or base64 that isn't
            // protected data.
            var older = new Preferences
            {
                ViStationList = new ObservableCollection<ViStationData> { new ViStationData(0), new ViStationData(1) },
                PreferencesDevelopment = new PreferencesDevelopment(),
                PreferencesSettings = new PreferencesSettings()
            };
            older.ViStationList[0].Login.Password = "plain password!";
            // 'plain password!' fails base64 decoding because of the space and the '!'. 'abcd'
            // decodes as base64 to three bytes that are no protected data.
            older.ViStationList[1].Login.Password = "abcd";
            using (var writer = new StreamWriter(preferencesFile))
            {
                // The file is written with XmlSerializer directly, not through SavePreferencesXML.
                new XmlSerializer(typeof(Preferences)).Serialize(writer, older);
            }

            Preferences.Load();

            Assert.Equal("plain password!", Preferences.getVistationList()[0].Login.Password);
            Assert.Equal("abcd", Preferences.getVistationList()[1].Login.Password);
        }

        [Fact]
        public void AppSettingsSurviveSaveAndLoad()
        {
            Preferences.Load();
            // With no stored language, LanguageCode falls back to the two-letter code of the
            // installed UI culture.
            Assert.Equal(CultureInfo.InstalledUICulture.TwoLetterISOLanguageName, Preferences.LanguageCode);

            Preferences.LanguageCode = "fr";
            Preferences.RunAppAs = Preferences.RunAs.SystemTray;
            Preferences.WindowWidth = 640d;
            Preferences.WindowHeight = 480d;
            // Settings is reset with no SavePreferencesXML call in between, so the test expects
            // the setters above to have persisted the values for Load to read back.
            Preferences.Settings = new Preferences.StructSettings();
            Preferences.Load();

            Assert.Equal("fr", Preferences.LanguageCode);
            Assert.Equal(Preferences.RunAs.SystemTray, Preferences.RunAppAs);
            Assert.Equal(640d, Preferences.WindowWidth);
            Assert.Equal(480d, Preferences.WindowHeight);
        }

        [Fact]
        public void DarkModeAndCountrySurviveThePreferencesFile()
        {
            Preferences.Load();
            Preferences.preferencesSettings.SetDarkMode(true);
            Preferences.preferencesSettings.SetCountryCode("fr");

            Preferences.SavePreferencesXML();
            // A new PreferencesSettings drops the in-memory values, so the asserts check what Load
            // read from the file.
            Preferences.preferencesSettings = new PreferencesSettings();
            Preferences.Load();

            Assert.True(Preferences.preferencesSettings.GetDarkMode());
            Assert.Equal("fr", Preferences.preferencesSettings.GetCountryCode());
        }
    }
}
