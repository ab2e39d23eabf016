using System;
using System.Windows;
using System.Windows.Controls;
using ViSTATION.Preference;
using ViSTATION.View.UserControls;
using ViSTATION.ViewModels;

namespace ViSTATION {
    /// <summary>
    /// Interaktionslogik für SettingsDevelopment.xaml
    /// </summary>
    public partial class SettingsDevelopment : UserControl {
        
        private ViStationData viStationData = Preferences.CurrentVistation.get();
        private PreferencesDevelopment preferencesDevelopment = Preferences.development;

        public SettingsDevelopment() {
            InitializeComponent();

            // The view model only seeds the two toggles; DataContext is set to viStationData
            // below, not to it.
            this.ViewModel = new ToggleViewModel() {
                RemoteAccess = preferencesDevelopment.GetEnableRemoteAccess(),
                CloudBar = preferencesDevelopment.GetShowUseCloudBar()
            };

            cloudToggle.IsChecked = Preferences.development.GetAlwaysUseCloud();
            RemoteToggle.IsToggled = ViewModel.RemoteAccess;
            BarToggle.IsToggled = ViewModel.CloudBar;

            this.DataContext = viStationData;

            // The handlers are attached after IsToggled was set from the preferences, so those
            // initial assignments happen before any handler is subscribed.
            RemoteToggle.Toggled += RemoteToggleClick;
            BarToggle.Toggled += BarToggleClick;

            url.Text = viStationData.Network.URL;
            // Shows the local welcome page path with the current dark-mode setting added as a
            // query parameter.
            this.route.Text = string.Format("file:///{0}/Resources/welcome_page.htm?darkMode={1}", Utils.BaseDir, Preferences.preferencesSettings.GetDarkMode());
        }

        public ToggleViewModel ViewModel { get; set; }

        private void RemoteToggleClick(object sender, EventArgs e) {
            Console.WriteLine("The remote toggle button clicked");
            preferencesDevelopment.SetEnableRemoteAccess(RemoteToggle.IsToggled);
            Preferences.Save();
        }

        private void BarToggleClick(object sender, EventArgs e) {
            Console.WriteLine("The dev bar toggle button clicked");
            preferencesDevelopment.SetShowUseCloudBar(BarToggle.IsToggled);
            preferencesDevelopment.ControlCloudBar();
            Preferences.Save();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e) {

            // Takes the text after the second colon in the sender's string form; for a CheckBox
            // that reads like "...Content:Text IsChecked:True", this piece is "True".
            bool isChecked = Convert.ToBoolean(sender.ToString().Split(':')[2]);

            Preferences.development.SetAlwaysUseCloud(isChecked);
            
            MainWindow MyParentWindow = Application.Current.MainWindow as MainWindow;
            // Mirrors the new value onto the main window's DevBar checkbox; this assumes the
            // application's main window is a MainWindow.
            MyParentWindow.DevBar.checkbox.IsChecked = isChecked;

            Preferences.Save();
        }

        private void url_TextChanged(object sender, TextChangedEventArgs e) {
            
            string urlText = url.Text;
            
            if ( !(urlText == "vistation.local" ||urlText.StartsWith("http://"))) {
                int digitStartIndex = -1;
                for (int i = 0; i < urlText.Length; i++) {
                    if (Char.IsDigit(urlText[i])) {
                        digitStartIndex = i;
                        break;
                    }
                }

                if (digitStartIndex >= 0) {
                    urlText = "http://" + urlText.Substring(digitStartIndex);
                    url.Text = urlText;
                    url.CaretIndex = urlText.Length; // Cursorposition am Ende setzen
                }
            }

            // Stores the address for the Custom ("Local") cloud server and saves preferences on
            // every keystroke, whether or not the text was rewritten.
            preferencesDevelopment.SetCustomCloudUrl(url.Text);
            Preferences.Save();
        }

        private void Button_back_Click(object sender, RoutedEventArgs e) {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.LoadView(MainWindow.Menu.Settings);
            }
        }
    }
}
