/*
 * Holds dark mode and country code as public fields that XmlSerializer writes as mDarkMode and
 * mCountryCode; absent elements leave off and "de".
 */
using System.Xml.Serialization;

namespace ViSTATION.Preference
{
    [XmlRoot("PreferencesSettings")]
    public class PreferencesSettings
    {
        [XmlElement("mDarkMode")]
        public bool mDarkMode;

        public bool GetDarkMode() => mDarkMode;
        public void SetDarkMode(bool on) => mDarkMode = on;

        [XmlElement("mCountryCode")]
        public string mCountryCode = "de";

        public string GetCountryCode() => mCountryCode;
        public void SetCountryCode(string countryCode) => mCountryCode = countryCode;
    }
}
