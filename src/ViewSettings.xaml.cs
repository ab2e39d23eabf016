/*
 * Settings panel for UI language, run mode, Windows autostart and the dark or light theme.
 * Initialize fills the language box, then the run-mode box and autostart box, then the theme
 * buttons. A language change updates Preferences.LanguageCode, has MainWindow reload its texts and
 * rebuilds the run-mode items in the new language; handlecomboboxRunOptions is false during that
 * rebuild, so its selection events change nothing. A run-mode change stores Preferences.RunAppAs
 * and makes MainWindow apply it. Autostart is a value in the current user's Run registry key,
 * named after the assembly and holding its file path.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ViSTATION
{
    public partial class ViewSettings : UserControl
    {
        /// <summary>
        /// False only while InitializeRunOptions runs from a language change.
        /// </summary>
        private bool handlecomboboxRunOptions = true;
        public MainWindow.DelegateWindowsPreferencesChanged WindowsPreferencesChanged;
        public MainWindow.DelegateLanguageChanged LanguageChanged;
        public static bool Scanning = false;
        private Preference.PreferencesSettings preferencesSettings = Preferences.preferencesSettings;

        public ViewSettings()
        {
            Initialize();
        }
        public ViewSettings(MainWindow.DelegateWindowsPreferencesChanged windowsPreferencesChanged,
            MainWindow.DelegateLanguageChanged languageChanged)
        {
            WindowsPreferencesChanged = windowsPreferencesChanged;
            LanguageChanged = languageChanged;
            Initialize();
        }
        private void Initialize()
        {
            // The controls exist only after InitializeComponent, so it has to come first.
            InitializeComponent();
            InitializeLanguage();
            InitializeRunOptions();
            dark.IsChecked = preferencesSettings.GetDarkMode();
            // The light button is the opposite of the dark one, so one of the two starts checked.
            light.IsChecked = !dark.IsChecked;
        }
        private void InitializeLanguage()
        {
            comboboxLanguage.Items.Clear();
            foreach (var item in Const.LanguageList)
            {
                comboboxLanguage.Items.Add(item.Name);
                // Matched by Id; with no match the box stays at -1 after Clear.
                if (Preferences.LanguageCode == item.Id)
                {
                    comboboxLanguage.SelectedIndex = (comboboxLanguage.Items.Count - 1);
                }
            }
        }

        private void comboboxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The box holds display names, so the name is looked up in Const.LanguageList to get
            // the Id; the first entry with that name wins.
            var selectedLanguage = comboboxLanguage.SelectedItem as string;
            var mainWindow = Application.Current.MainWindow as MainWindow;
            foreach (var item in Const.LanguageList)
            {
                if (item.Name == selectedLanguage)
                {
                    // Picking the current language again does nothing.
                    if (Preferences.LanguageCode != item.Id)
                    {
                        Preferences.LanguageCode = item.Id;
                        mainWindow.LanguageChangedListener();
                        handlecomboboxRunOptions = false;
                        // Run-mode texts are resource strings, so they are rebuilt after the
                        // language changed.
                        InitializeRunOptions();
                        handlecomboboxRunOptions = true;
                    }
                    break;
                }
            }
        }

        private void InitializeRunOptions()
        {
            comboboxRunOptions.Items.Clear();
            comboboxRunOptions.Items.Add(Utils.ResourceString("windows_system_tray"));
            comboboxRunOptions.Items.Add(Utils.ResourceString("windows_desktop_app"));
            comboboxRunOptions.Items.Add(Utils.ResourceString("windows_taskbar_docked"));
            // A RunAs value not listed here leaves the box with no selection.
            switch (Preferences.RunAppAs)
            {
                case Preferences.RunAs.SystemTray: comboboxRunOptions.SelectedIndex = 0; break;
                case Preferences.RunAs.DesktopApp: comboboxRunOptions.SelectedIndex = 1; break;
                case Preferences.RunAs.TaskbarDocked: comboboxRunOptions.SelectedIndex = 2; break;
            }
            checkboxAutostart.IsChecked = IsAutostartEnabled();
        }

        private void comboboxRunOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the list is refilled after a language change, its clearing and reselecting
            // change nothing.
            if (!handlecomboboxRunOptions)
            {
                return;
            }
            // DesktopApp is used when no index from 0 to 2 is selected, for example -1.
            Preferences.RunAs newRunOption = Preferences.RunAs.DesktopApp;
            switch (comboboxRunOptions.SelectedIndex)
            {
                case 0: newRunOption = Preferences.RunAs.SystemTray; break;
                case 1: newRunOption = Preferences.RunAs.DesktopApp; break;
                case 2: newRunOption = Preferences.RunAs.TaskbarDocked; break;
            }
            // Only a real change is stored and applied: picking index 0 while RunAppAs is
            // DesktopApp stores SystemTray and calls WindowsPreferencesChanged.
            if (newRunOption != Preferences.RunAppAs)
            {
                Preferences.RunAppAs = newRunOption;
                var mainWindow = Application.Current.MainWindow as MainWindow;
                mainWindow.WindowsPreferencesChanged();
            }
        }

        private void checkboxAutostart_Checked(object sender, RoutedEventArgs e)
        {
            // A null checkbox state counts as false.
            SetAutostartEnabled(checkboxAutostart.IsChecked.GetValueOrDefault());
        }

        private bool IsAutostartEnabled()
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
            {
                Assembly curAssembly = Assembly.GetExecutingAssembly();
                // Autostart counts as on only when the stored path equals the assembly's current
                // location, so an entry with another path reads as off.
                return (string)rk.GetValue(curAssembly.GetName().Name) == curAssembly.Location;
            }
        }

        private void SetAutostartEnabled(bool enabled)
        {
            // Writes only when the wanted state differs. Turning on writes the current path over
            // any old value; turning off when the entry reads as off leaves an entry with another
            // path in place.
            if (enabled != IsAutostartEnabled())
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                {
                    Assembly curAssembly = Assembly.GetExecutingAssembly();
                    if (enabled)
                    {
                        rk.SetValue(curAssembly.GetName().Name, curAssembly.Location);
                    }
                    else
                    {
                        rk.DeleteValue(curAssembly.GetName().Name);
                    }
                }
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb != null)
            {
                string tabName = rb.Name;
                ResourceDictionary dict = new ResourceDictionary();
                // The sender's Name picks the theme: "dark" gives Dark.xaml, any other name gives
                // Light.xaml, as a relative URI.
                dict.Source = new Uri(
                    tabName == "dark" ? "./Themes/Dark.xaml" : "./Themes/Light.xaml",
                    UriKind.Relative);
                // The choice is saved before the app resources are swapped.
                preferencesSettings.SetDarkMode(tabName == "dark");
                Preferences.Save();
                Application.Current.Resources.Clear();
                Application.Current.Resources.MergedDictionaries.Add(dict);
            }
        }

        private void Button_back_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                // Reloads the Settings view through MainWindow; nothing happens when the main
                // window is not a MainWindow.
                mainWindow.LoadView(MainWindow.Menu.Settings);
            }
        }
    }
}
