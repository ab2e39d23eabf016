/*
 * Checks PreferencesDevelopment: which cloud endpoints it reports for each selected server, and
 * that its developer flags and custom URL are written by SavePreferencesXML and read back by Load.
 * Both tests start from the fresh static state that PreferencesFixture sets up.
 */
using ViSTATION.Preference;
using Xunit;

namespace ViSTATION.Tests
{
    public class DevelopmentTests : PreferencesFixture
    {
        [Fact]
        public void ServerChoiceAppliesOnlyWithTheDeveloperMenu()
        {
            var development = new PreferencesDevelopment();
            development.SetSelectedCloudServer(PreferencesDevelopment.SelectedCloudServer.UAT);
            // The server choice and custom URL are stored while the developer menu is still
            // hidden.
            development.SetCustomCloudUrl("http://127.0.0.1:9999");

            // With the menu hidden, the UAT choice is ignored and both getters give the production
            // hosts.
            Assert.Equal("https://viconnect.remote.example/api", development.GetViconnectUrl());
            Assert.Equal("https://vistationcloud.remote.example", development.GetCloudVistationUrl());

            development.SetShowMenu(true);
            // Showing the menu makes the stored UAT choice take effect without setting it again.
            Assert.Equal("https://viconnect-stage.remote.example/api", development.GetViconnectUrl());
            Assert.Equal("https://vistationcloud-stage.remote.example", development.GetCloudVistationUrl());

            development.SetSelectedCloudServer(PreferencesDevelopment.SelectedCloudServer.Custom);
            // Custom replaces only the station cloud URL, with the stored custom one; the connect
            // API stays on the stage host.
            Assert.Equal("https://viconnect-stage.remote.example/api", development.GetViconnectUrl());
            Assert.Equal("http://127.0.0.1:9999", development.GetCloudVistationUrl());
        }

        [Fact]
        public void DeveloperFlagsSurviveThePreferencesFile()
        {
            Preferences.Load();
            PreferencesDevelopment development = Preferences.development;
            development.SetShowMenu(true);
            development.SetAlwaysUseCloud(true);
            development.SetEnableRemoteAccess(false);
            development.SetShowUseCloudBar(true);
            development.SetSelectedCloudServer(PreferencesDevelopment.SelectedCloudServer.Custom);
            development.SetCustomCloudUrl("http://127.0.0.1:9999");

            Preferences.SavePreferencesXML();
            // Replacing the instance clears the flags in memory, so the values checked below have
            // to come from Load.
            Preferences.development = new PreferencesDevelopment();
            Preferences.Load();

            development = Preferences.development;
            Assert.True(development.GetShowMenu());
            Assert.True(development.GetAlwaysUseCloud());
            Assert.False(development.GetEnableRemoteAccess());
            Assert.True(development.GetShowUseCloudBar());
            Assert.Equal(PreferencesDevelopment.SelectedCloudServer.Custom, development.GetSelectedCloudServer());
            // The static getter on Preferences also reflects the reloaded Custom choice and its
            // URL.
            Assert.Equal("http://127.0.0.1:9999", Preferences.GetCloudVistationUrl());
        }
    }
}
