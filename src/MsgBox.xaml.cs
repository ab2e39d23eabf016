/*
 * Shows a message in a modal tool window owned by the application's main window and records in a
 * static flag whether one is open. Show sets the flag before ShowDialog blocks, and the Closed
 * handler clears it.
 */
using System;
using System.Windows;

namespace ViSTATION
{
    public partial class MsgBox : Window
    {
        /// <summary>
        /// Only Show changes this flag; a box built with a constructor and shown directly leaves it
        /// untouched.
        /// </summary>
        public static bool isShown = false;

        public static void Show(string message)
        {
            var messageBox = new MsgBox(message) { Owner = Application.Current.MainWindow };
            messageBox.Closed += MsgBox_Closed;
            isShown = true;
            messageBox.ShowDialog();
        }

        private static void MsgBox_Closed(object sender, EventArgs e)
        {
            isShown = false;
        }

        public MsgBox()
        {
            InitializeComponent();
        }

        public MsgBox(string message)
        {
            InitializeComponent();
            WindowStyle = WindowStyle.ToolWindow;
            msgBoxLabel.Content = message;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
