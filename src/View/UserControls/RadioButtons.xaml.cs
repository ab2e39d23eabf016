/*
 * Lets the developer pick the cloud server. The constructor checks the button whose name matches
 * the stored selection, and a checked button writes its label back to the development preferences
 * and saves them.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using ViSTATION.Preference;
using ViSTATION.ViewModels;
using static ViSTATION.Preference.PreferencesDevelopment;

namespace ViSTATION.View.UserControls
{
    /// <summary>
    /// Interaction logic for RadioButtons.xaml
    /// </summary>
    public partial class RadioButtons : UserControl
    {
        private Preference.PreferencesDevelopment preferencesDevelopment = Preferences.development;

        public RadioButtons()
        {
            InitializeComponent();
            // The stored enum is compared by name, so rb1, rb2 and rb3 stand for Production, UAT
            // and Custom.
            string server = preferencesDevelopment.GetSelectedCloudServer().ToString();
            rb1.IsChecked = (server == "Production");
            rb2.IsChecked = (server == "UAT");
            rb3.IsChecked = (server == "Custom");
            Console.WriteLine("This is datacontext: " + server);
        }
        private void HandleCheck(Object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            SetSelectedCloudServer(rb.Content.ToString());
        }
        /// <summary>
        /// Labels map as Production to Production, UAT to UAT and Local to Custom. Any other label
        /// keeps the stored selection, yet the preferences are still saved.
        /// </summary>
        private void SetSelectedCloudServer(string name) {
            switch (name)
            {
                case "Production":
                    preferencesDevelopment.SetSelectedCloudServer(PreferencesDevelopment.SelectedCloudServer.Production);
                    break;
                case "UAT":
                    preferencesDevelopment.SetSelectedCloudServer(PreferencesDevelopment.SelectedCloudServer.UAT);
                    break;
                case "Local":
                    preferencesDevelopment.SetSelectedCloudServer(PreferencesDevelopment.SelectedCloudServer.Custom);
                    break;
            }
            preferencesDevelopment.Save();
        }
    }
}
