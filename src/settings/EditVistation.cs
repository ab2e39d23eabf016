/*
 * Asks the user to confirm deleting a station, or tells them it cannot be deleted, through a modal
 * window centered on the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Newtonsoft.Json;
using ViSTATION.View;
using ViSTATION.View.Dialogs;
using System.Reflection.Emit;
using ViSTATION.Preference;

using System.Web.UI;

namespace ViSTATION.settings

{
    public class EditVistation

{

        public static void deleteVistation(ViStationData vistation)
        {
            // canDelete is asked of the current station, not the passed one; when it refuses, only
            // an informational dialog appears.
            if (Preferences.CurrentVistation.canDelete())
            {

                String text = (string)Application.Current.FindResource("settings_vistation___really_delete_vistation_req");
                // The localized text carries a #NAME# placeholder, which is replaced with the
                // passed station's project name.
                text = text.Replace("#NAME#", vistation.Info.ProjectName);
                WarnDialog dialog = new WarnDialog()
                {
                    WarnText = text
                };
                Window warnDialog = new Window()
                {
                    Content = dialog,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = System.Windows.ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                };

                dialog.YesIsClicked += delegate ()
                {
                    // Deletes Preferences.CurrentVistation, so the warning and the deletion name
                    // the same station only when the caller passes the current one.
                    Preferences.CurrentVistation.delete();
                    warnDialog.Close();
                };
                dialog.NoIsClicked += delegate () { warnDialog.Close(); };
                // ShowDialog blocks until the window closes, so a chosen deletion has already run
                // when this method returns.
                warnDialog.ShowDialog();
            }
            else
            {
                CustomDialog dialog = new CustomDialog();
                dialog.DialogText = (string)Application.Current.FindResource("settings_vistation___cannot_delete_last_item");
                Window warnDialog = new Window()
                {
                    Content = dialog,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = System.Windows.ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                };
                warnDialog.ShowDialog();
            }
        }

}

}
