/*
 * Shows the About panel: the app version, links to the website and social pages, a privacy text
 * and a contact chosen by country. The constructor picks the saved country code, or the two-letter
 * UI language of the installed system when none is saved, and selects the first matching entry of
 * Const.ContactList. A change of the country box stores the entry's Id and shows its email and
 * phone.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Controls;

namespace ViSTATION
{
    public partial class ViewInfo : UserControl
    {
        private Preference.PreferencesSettings preferencesSettings = Preferences.preferencesSettings;

        public ViewInfo()
        {
            InitializeComponent();
            // The version comes from the running assembly's metadata.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            labelVersion.Content = Utils.ResourceString("settings_about___app_version_title") + " " + version;
            textblockWebsite.Text = Const.url___find_us_on___website;

            string countryCode = preferencesSettings.GetCountryCode();
            // An empty saved code means no country was chosen yet.
            if (countryCode == "")
            {
                countryCode = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            }
            comboboxCountry.Items.Clear();
            // Starts from the first entry so a code that matches no Id still yields a contact to
            // show.
            var contact = Const.ContactList[0];
            foreach (var item in Const.ContactList)
            {
                comboboxCountry.Items.Add(item.Name);
                if (item.Id == countryCode)
                {
                    contact = item;
                    // The new item is the last one in the box, so Count - 1 is its index; after a
                    // later match this index is overwritten.
                    comboboxCountry.SelectedIndex = (comboboxCountry.Items.Count - 1);
                }
            }
            // With no match the box would stay at -1 after Clear, so the first entry is shown.
            if (comboboxCountry.SelectedIndex < 0)
            {
                comboboxCountry.SelectedIndex = 0;
            }
            textblockEMail.Text = contact.Email;
            labelPhone.Content = contact.Phone;
        }

        private void ButtonWebsiteClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___website);
        }

        private void ButtonFacebookClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___facebook);
        }

        private void ButtonXingClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___xing);
        }

        private void ButtonLinkedinClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___linked_in);
        }

        private void ButtonYoutubeClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___youtube);
        }

        private void Button_PrivacyPoliciesClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The resource text holds backslash-n pairs as two characters; they become real line
            // breaks.
            MsgBox.Show(Utils.ResourceString("info___privacy_dialog_text").Replace("\\n", "\n"));
        }

        private void comboboxCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Box items are added in Const.ContactList order, so the selected index is also the
            // list index.
            var contact = Const.ContactList[comboboxCountry.SelectedIndex];
            preferencesSettings.SetCountryCode(contact.Id);
            textblockEMail.Text = contact.Email;
            labelPhone.Content = contact.Phone;
        }

        private void buttonEMail_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A mailto address is handed to the shell, which opens the default mail handler.
            Process.Start("mailto:" + textblockEMail.Text);
        }
    }
}
