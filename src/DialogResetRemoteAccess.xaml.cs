/*
 * Asks the user to confirm clearing the current station's remote-access data: No only closes the
 * host window, while Yes resets the data, saves and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ViSTATION.Preference;
using ViSTATION.Util.http;

namespace ViSTATION
{
    /// <summary>
    /// Interaktionslogik für DialogResetRemoteAccess.xaml
    /// </summary>
    public partial class DialogResetRemoteAccess : UserControl
    {
        /// <summary>
        /// Read once when the control is built and bound as DataContext, so the view shows
        /// whichever station was current at that moment.
        /// </summary>
        private ViStationData viStationData = Preferences.CurrentVistation.get();

        public DialogResetRemoteAccess()
        {
            InitializeComponent();

            DataContext = viStationData;

            //Title and description
            var text = ((string)FindResource("settings_vistation___delete_remote_access_req")).Split(new string[] { "\\n\\n" }, StringSplitOptions.None);
            title.Content = text[0];
            description.Text = text[1];
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            // Preferences.Save writes config.xml and renumbers station IDs; Preferences.xml is
            // written only by SavePreferencesXML.
            Preferences.CurrentVistation.get().RemoteAccess.Reset();
            Preferences.Save();
            Window.GetWindow(this).Close();
        }

        private class PrivateData
        {
            public HttpHandler HttpHandler;
            public string RegistrationToken;
        }
    }
}
