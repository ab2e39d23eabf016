/*
 * Drives the About settings page: the constructor puts the app version into a localized label, the
 * back button returns the main window to Settings, and the privacy handler shows localized text in
 * a modal dialog.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ViSTATION.View.Dialogs;

namespace ViSTATION
{
    /// <summary>
    /// Logique d'interaction pour SettingsAbout.xaml
    /// </summary>
    public partial class SettingsAbout : UserControl
    {
        public SettingsAbout()
        {
            InitializeComponent();

            // Update version
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            String en_ver = (String)FindResource("settings_about___app_version_title");
            en_ver = en_ver.Replace("#version", version);
            labelVersion.Content = en_ver;
        }

        private void Button_back_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null when the main window is not a MainWindow, and then the click
            // does nothing.
            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.LoadView(MainWindow.Menu.Settings);
            }
        }

        private void privacyClick(object sender, RoutedEventArgs e)
        {
            // Get the dialog text
            string dialogText = (String)Application. Current.FindResource("info___privacy_dialog_text");
            // The resource stores each line break as the two characters backslash and n, so they
            // become real newlines before display.
            dialogText = dialogText.Replace(@"\n", Environment.NewLine);

            // Initialize and show the custom dialog
            Window dialog = new Window
            {
                Content = new CustomDialog { DialogText = dialogText },
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dialog.ShowDialog();
        }
    }
}
