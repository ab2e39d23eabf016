/*
 * Lists the names from Const.ContactList, preselects the one whose Id matches the stored country
 * code, and saves the Id of each newly picked name back to the preferences. Names map back to Ids
 * by first match, and the done button swaps in a contact view.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static ViSTATION.Const;
using ViSTATION.Preference;

namespace ViSTATION
{
    /// <summary>
    /// ViewLanguageSelection.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewLanguageSelection : UserControl
    {
        public ObservableCollection<string> Countries { get; set; }
        private PreferencesSettings preferencesSettings = Preferences.preferencesSettings;

        public ViewLanguageSelection()
        {
            InitializeComponent();
            Countries = new ObservableCollection<string>();
            // Using the control itself as DataContext lets bindings reach Countries.
            this.DataContext = this;

            foreach (Contact item in Const.ContactList)
            {
                Countries.Add(item.Name);
            }

            Contact defaultContact = Const.ContactList.FirstOrDefault(c => c.Id == preferencesSettings.GetCountryCode());
            // Selecting here fires ListView_SelectionChanged during construction, which saves the
            // code again. If no contact matches the saved code, nothing is selected.
            list.SelectedItem= defaultContact?.Name;
        }

        private void doneBtn_Click(object sender, RoutedEventArgs e)
        {
            ViewContact viewContact = new ViewContact();
            // Each click builds a fresh ViewContact to replace the hosted content.
            LanguageContent.Content = viewContact;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselection raises this event with an empty AddedItems, so only new picks are saved.
            if (e.AddedItems.Count > 0)
            {
                string selectedCountry = e.AddedItems[0] as string;
                if (selectedCountry != null)
                {
                    // 選択された項目の名前を使用して国コードを取得します
                    Contact selectedContact = Const.ContactList.FirstOrDefault(c => c.Name == selectedCountry);
                    // If two contacts share a name, the first one's Id is stored.
                    preferencesSettings.SetCountryCode(selectedContact.Id);
                }
            }
        }
    }
}
