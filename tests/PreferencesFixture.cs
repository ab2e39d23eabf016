using System;
using System.IO;
using ViSTATION.Preference;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ViSTATION.Tests
{
    /// <summary>
    /// Preferences is all static: each test gets a fresh state, its own preferences file and no
    /// config.xml beside the assembly.
    /// </summary>
    public abstract class PreferencesFixture : IDisposable
    {
        protected readonly string preferencesFile = Path.Combine(Path.GetTempPath(), "vistation-" + Guid.NewGuid().ToString("N") + ".xml");

        protected static string ConfigFile
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Preferences).Assembly.Location), "config.xml"); }
        }

        protected PreferencesFixture()
        {
            File.Delete(ConfigFile);
            Preferences.filePath = preferencesFile;
            Preferences.Settings = new Preferences.StructSettings();
            Preferences.development = new PreferencesDevelopment();
            // The developer flags also live in a process-wide store that Load reads for a new file.
            Preferences.development.Save();
            Preferences.preferencesSettings = new PreferencesSettings();
        }

        public void Dispose()
        {
            File.Delete(preferencesFile);
            File.Delete(ConfigFile);
        }
    }
}
