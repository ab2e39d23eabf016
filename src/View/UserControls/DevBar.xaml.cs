/*
 * Saves the always-use-cloud development setting when its check box is clicked, then raises
 * RefreshRequested.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ViSTATION.View.UserControls
{
    /// <summary>
    /// Interaction logic for DevBar.xaml
    /// </summary>
    public partial class DevBar : UserControl
    {
        public event EventHandler RefreshRequested;

        private bool use_cloud = Preferences.development.GetAlwaysUseCloud();
        public DevBar()
        {
            InitializeComponent();
        }

        private void toggle_on(object sender, RoutedEventArgs e)
        {
            use_cloud = !use_cloud;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Reads the new state from the sender's text. A checked WPF CheckBox gives
            // "System.Windows.Controls.CheckBox Content:X IsChecked:True", whose third part after
            // splitting on ':' is "True".
            String[] arrListStr = sender.ToString().Split(':');
            Boolean _use_cloud = Convert.ToBoolean(arrListStr[2]);
            Preferences.development.SetAlwaysUseCloud(_use_cloud);
            Preferences.Save();
            RefreshRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
