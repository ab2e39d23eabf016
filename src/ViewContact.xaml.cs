/*
 * Shows support contact details for the country code stored in settings and offers actions that
 * open the website, the mail client, the phone dialer and the country selection view. The contact
 * is resolved once in the constructor: an empty stored code becomes "de" with hard-coded details,
 * and an unknown code falls back to the first entry of Const.ContactList.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ViSTATION.Preference;

namespace ViSTATION
{
    /// <summary>
    /// Interaktionslogik für ViewContact.xaml
    /// </summary>
    public partial class ViewContact : UserControl
    {
        private PreferencesSettings preferencesSettings = Preferences.preferencesSettings;
        
        public ViewContact()
        {
            InitializeComponent();
            ContactEntry country = initContactInformation();
            // The padding and ">" are appended to the displayed country name itself.
            countryName.Content = country.name + "                  >";
            textblockEMail.Text = country.email;
            textblockPhone.Text = country.phone;
            textblockWebsite.Text = Const.url___find_us_on___website;
            if (preferencesSettings.GetCountryCode() == "")
            {
                _ = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            }
        }
        
        private void ButtonWebsiteClick(Object sender, RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___website);
        }

        private void buttonEMail_Click(object sender, RoutedEventArgs e)
        {
            // Hands a mailto: URI with the displayed address to the system's mail handler.
            Process.Start("mailto:"+textblockEMail.Text);
        }

        private void ShowCountry_Click(Object sender, RoutedEventArgs e) {
            MainWindow MyParentWindow = Application.Current.MainWindow as MainWindow;
            if (MyParentWindow != null)
            {
                // Replaces the main window's content directly with the country selection view
                // instead of using LoadView.
                MyParentWindow.mainContent.Content = new ViewLanguageSelection();
            }
        }

        private void Button_back_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.LoadView(MainWindow.Menu.Settings);
            }
        }

        
        public class ContactEntry
        {
            public string id;
            public string name;
            public string email;
            public string phone;
        }

        /// <summary>
        /// An empty code is set to "de" and the hard-coded defaults are returned. Any other code is
        /// looked up in Const.ContactList, and the resolved id is written back, so a stored "xx" is
        /// replaced by the first entry's id.
        /// </summary>
        private ContactEntry initContactInformation()
        {
            ContactEntry entry = new ContactEntry();
            entry.id = "de";
            entry.name = "Deutschland";
            entry.email = "support@vendor.example";
            entry.phone = "+49 (0)000 000000";
            string countryCode = preferencesSettings.GetCountryCode();
            if (string.IsNullOrEmpty(countryCode)){
                countryCode = "de";
                preferencesSettings.SetCountryCode(countryCode);
            }
            else {
                // A code not in ContactList falls back to the first contact, the German one.
                var contact = Const.ContactList.FirstOrDefault(c => c.Id == countryCode) ?? Const.ContactList[0];
                preferencesSettings.SetCountryCode(contact.Id);
                entry.id = contact.Id;
                entry.name = contact.Name;
                entry.email = contact.Email;
                entry.phone = contact.Phone;
            }

            return entry;
        }
        
        /// <summary>
        /// Builds a tel: URI from the displayed number; UseShellExecute makes Windows open it with
        /// whatever handler is registered for tel:.
        /// </summary>
        private void Dial_Number(object sender, RoutedEventArgs e)
        {
            string number = "tel:" + textblockPhone.Text;

            // Launch the dialer with the specified phone number
            Process.Start(new ProcessStartInfo
            {
                UseShellExecute = true,
                FileName = number
            });
        }

    }
}
