/*
 * A WPF settings page for one stored device entry. It binds the entry from Preferences and lets
 * the user type a URL or pick one from a network search. It checks whether that URL answers as a
 * ViSTATION, copies the device's network name, MAC, project name and image into the entry, and
 * stores the login. The search pings host indexes 0 to 255 under each distinct local three-part
 * address prefix, in parallel, and lists the devices that answer. Most edits call Preferences.Save
 * at once, while an entry that is not yet in edit mode goes through Preferences.addViStation. The
 * static Scanning flag and ScanNumber counter are shared by every instance, so a newer search
 * takes over from one still running.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Newtonsoft.Json;
using ViSTATION.Preference;
using ViSTATION.settings;
using ViSTATION.Util;
using ViSTATION.Util.ConvertImage;
using ViSTATION.Util.http;
using ViSTATION.Util.local;
using ViSTATION.View.Dialogs;

namespace ViSTATION
{
    public partial class SettingsEditVistation : UserControl
    {
        /// <summary>
        /// One row of the search results, built from the device check's name, ip and mac.
        /// ListViewScanResults_SelectionChanged reads IPAddress to build the URL.
        /// </summary>
        public class SearchListViewItem
        {
            public string Name { get; set; }
            public string IPAddress { get; set; }
            public string MacAddress { get; set; }

            public SearchListViewItem(string name, string ip, string mac)
            {
                Name = name;
                IPAddress = ip;
                MacAddress = mac;
            }
        }

        /// <summary>
        /// Set by the second constructor only; with the parameterless constructor both stay null.
        /// </summary>
        public MainWindow.DelegateWindowsPreferencesChanged WindowsPreferencesChanged;
        public MainWindow.DelegateLanguageChanged LanguageChanged;

        private string mLabelProjectName;
        private string mLabelMacAddress;

        /// <summary>
        /// The entry being edited, read once when the page is built. Every handler here writes into
        /// this same object, and the page keeps this reference for its whole lifetime.
        /// </summary>
        private ViStationData viStationData = Preferences.CurrentVistation.get();
        private PreferencesSettings preferencesSettings = Preferences.preferencesSettings;
        private bool handlecomboboxRunOptions = true;
        private VerifyIsVistation mVerifyIsVistation = new VerifyIsVistation();

        PreferencesDevelopment preferencesDevelopment = Preferences.development;

        /// <summary>
        /// Shared by all instances and read by the background scan loop at each host index.
        /// ActivateSearchMode and the scan itself set it true. DeactivateSearchMode, the no-address
        /// case and a finished latest scan set it false.
        /// </summary>
        public static Boolean Scanning = false;

        /// <summary>
        /// Counts the searches started; a scan whose number is no longer the latest stops.
        /// </summary>
        private static int ScanNumber = 0;

        public SettingsEditVistation()
        {
            Initialize();
        }

        /// <summary>
        /// LanguageChanged is assigned only after Initialize, so it is still null while Initialize
        /// runs; WindowsPreferencesChanged is already set by then.
        /// </summary>
        public SettingsEditVistation(MainWindow.DelegateWindowsPreferencesChanged windowsPreferencesChanged,
            MainWindow.DelegateLanguageChanged languageChanged)
        {
            WindowsPreferencesChanged = windowsPreferencesChanged;
            Initialize();
            LanguageChanged = languageChanged;
        }

        /// <summary>
        /// InitializeComponent must run first, because every named control used below exists only
        /// after it. DataContext is the same entry object that the handlers modify.
        /// </summary>
        private void Initialize()
        {
            this.InitializeComponent();
            DataContext = viStationData;
            
            // Status text and button icon follow one rule: when remote access is configured, the
            // button shows a delete icon, matching AccessRemote's reset branch; otherwise it shows
            // an edit icon for setup.
            AccessStatus.Content = viStationData.RemoteAccess.IsConfigured() ? FindResource("settings_vistation___remote_access_ok") : FindResource("settings_vistation___remote_access_not_configured");
            remoteActive.Source = viStationData.RemoteAccess.IsConfigured() ? new BitmapImage(new Uri("/Resources/button_delete.png", UriKind.Relative)) : new BitmapImage(new Uri("/Resources/edit.png", UriKind.Relative));
            
            // PasswordBox.Password is not a dependency property, so it cannot be bound and is
            // copied in by hand here and copied back out in the save paths.
            passwordBox.Password = viStationData.Login.Password;
            // Only an existing entry being edited has a stored project image. Any ProjectImgSrc
            // containing "default" gets the bundled picture; anything else is decoded from the
            // stored base64 text.
            if (Preferences.Edit_Active)
            {
                if (viStationData.Info.ProjectImgSrc.Contains("default"))
                {
                    mProjectImage.ImageSource =
                        new BitmapImage(
                            ImageConverter.ResourceAccessor
                                .Get("./Resources/default_vistation_image.jpg"));
                }
                else
                {
                    mProjectImage.ImageSource =
                        ImageConverter.loadImage(viStationData.Info.ProjectImgBase64);
                }
            }

            // The remote row appears only when the development preference enables it. Here a
            // disabled row is Collapsed, while DeactivateSearchMode uses Hidden, which keeps its
            // space in the layout.
            remoteField.Visibility = Preferences.development.GetEnableRemoteAccess()
                ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Invoke blocks until the empty action runs at Render priority. Dispatcher items of higher
        /// priority that are already queued run first, so pending UI work is processed before the
        /// caller goes on.
        /// </summary>
        private void RefreshLayout()
        {
            this.Dispatcher.Invoke(() =>
            {
            }, System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// True only when the per-user Run value named after the assembly equals the assembly's
        /// path exactly. A missing value reads as null, and a value pointing to another path also
        /// counts as not enabled.
        /// </summary>
        private bool IsAutostartEnabled()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            
            return (string) key.GetValue(assembly.GetName().Name) == assembly.Location;
        }

        /// <summary>
        /// Writes the registry only when the wanted state differs from the current one. Example: if
        /// the Run value holds an old path, IsAutostartEnabled is false. Enabling then overwrites
        /// it with the current location, while disabling does nothing and leaves the old value in
        /// place.
        /// </summary>
        private void SetAutostartEnabled(bool enabled)
        {
            if (enabled != IsAutostartEnabled())
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();

                if (enabled)
                {
                    key.SetValue(assembly.GetName().Name, assembly.Location);
                }
                else
                {
                    key.DeleteValue(assembly.GetName().Name);
                }
            }
        }
        
        private void url_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = url.Text;

            if (text != "vistation.local" && !text.StartsWith("http://"))
            {
                var index = -1;

                for (int i = 0; i < text.Length; i++)
                {
                     
                    if (Char.IsDigit(text[i]))
                    {
                        index = i;
                        break;
                    }
                }

                if (index >= 0)
                {
                    text = "http://" + text.Substring(index);

                    url.Text = text;
                    // Replacing the text moves the caret, so it is put back at the end to let
                    // typing continue.
                    url.CaretIndex = text.Length;
                }
            }
            
            // Runs on every change, including the re-entrant call caused by the rewrite above.
            Preferences.Save();
        }

        private void textChanged(object sender, TextChangedEventArgs e)
        {
            Preferences.Save();
        }

        private string GetIpPrefrix(string ipAddress)
        {
            var components = ipAddress.Split('.');

            if (components.Length == 4)
            {
                return
                    "http://" +
                    components[0] +
                    "." +
                    components[1] +
                    "." +
                    components[2] +
                    ".";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an unstarted task, so the caller decides when it runs and can collect all tasks
        /// of one step before starting them. A null prefix makes the task do nothing. A host is
        /// checked with Utils.UrlIsViSTATION only after Utils.SendPing succeeds, and only a
        /// non-null result adds a row. Exceptions are swallowed, so a failing host never faults the
        /// task.
        /// </summary>
        private Task GetPingTask(string prefix, int scanIndex, string localIp)
        {
            return  new Task(() =>
            {
                try
                {
                    if (prefix != null)
                    {
                        string possibleViStationIP = prefix + scanIndex;

                        System.Diagnostics.Debug.Print("ping " + possibleViStationIP);
                        
                        if (Utils.SendPing(possibleViStationIP, 100))
                        {
                            var info = Utils.UrlIsViSTATION(possibleViStationIP);

                            if (info != null)
                            {
                                System.Diagnostics.Debug.WriteLine("   " + info.name);

                                // ListView items belong to the UI thread, so the row is added
                                // through the dispatcher. Invoke blocks this worker until the row
                                // is in the list.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    var newItem = new SearchListViewItem(info.name, info.ip, info.mac);
                                    ListViewScanResults.Items.Add(newItem);
                                    
                                    RefreshLayout();
                                }));
                            }
                        }
                    }
                }
                catch{} //Do nothing
            });
        }

        /// <summary>
        /// Runs on the UI thread. It reads the local addresses, reduces them to distinct prefixes,
        /// and then hands the whole host loop to a background task so the page stays responsive.
        /// </summary>
        private void ScanNetwork()
        {
            var ipAddresses = Utils.GetLocalIPAddress();

            // With no local address there is nothing to scan, so the bar is shown as full and
            // the search ends.
            if (ipAddresses == null || ipAddresses.Length == 0)
            {
                progressBar_Search.Value = 255;
                Scanning = false;
                Button_Search.IsEnabled = true;
                return;
            }
            
            List<String> prefixList = new List<string>();

            foreach (var item in ipAddresses)
            {
                var prefix = GetIpPrefrix(item);
                
                if(!prefixList.Contains(prefix))
                    prefixList.Add(prefix);
            }

            // Taken on the UI thread before the task starts. A later search increments ScanNumber,
            // and this loop sees the mismatch at its next host index.
            int scanNumber = ++ScanNumber;
            Task.Run(() =>
            {
                Scanning = true;
                
                // 256 steps, one per host index. Each step starts one task per prefix and waits
                // for all of them, so a step lasts as long as its slowest host. The progress bar
                // value runs from 0 to 255, matching the 255 used when there is nothing to scan.
                for (int scanIndex = 0; scanIndex <= 255; scanIndex++)
                {
                    try
                    {
                        // Checked once per step. Close_search, picking a result and a newer search
                        // all end this loop after the step in progress.
                        if (Scanning == false || scanNumber != ScanNumber)
                        {
                            break;
                        }

                        var taskList = new List<Task>();
                        
                        for (int i = 0; i < prefixList.Count; ++i)
                        {
                            var task = GetPingTask(prefixList[i], scanIndex, ipAddresses[i]);
                            taskList.Add(task);
                            task.Start();
                        }
                        
                        Task.WaitAll(taskList.ToArray());

                        // Invoke is synchronous, so the captured loop variable is read before the
                        // for loop advances it, and the bar shows the step just finished.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar_Search.Value = scanIndex;
                            
                            RefreshLayout();
                        }));
                        
                        System.Threading.Thread.Sleep(10);
                    }
                    catch{} //Do nothing
                }

                // A newer search owns the list, the Search button and the flag now.
                if (scanNumber != ScanNumber)
                {
                    return "Replaced by a newer search";
                }
                
                // Reached only by the latest search. Search is re-enabled on the UI thread before
                // Scanning is cleared. The strings returned by this task are not read by
                // ScanNetwork.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Button_Search.IsEnabled = true;

                    RefreshLayout();
                }));

                Scanning = false;
                return "Completed long task";
            });
        }

        /// <summary>
        /// Copies only the project name and the network MAC into their controls; the URL box is not
        /// touched.
        /// </summary>
        private void updateProjectInfo()
        {
            projectName.Content = viStationData.Info.ProjectName;
            mac.Text = viStationData.Network.MAC;
        }
        
        /// <summary>
        /// Saves the typed URL into the entry and asks mVerifyIsVistation whether it answers as a
        /// ViSTATION. On success, updateNameAndMac refreshes the name and MAC and fetches the
        /// project information. The name and image are taken from that information, a confirmation
        /// dialog is shown, and the entry is saved. Any other result resets the entry's device data
        /// and reports that the page was not found.
        /// </summary>
        private async void button_refresh_Click(object sender, RoutedEventArgs e)
        {
           viStationData.Network.URL = url.Text;

            var info = await mVerifyIsVistation.CheckUrlAsync(url.Text);
            switch (info.result)
            {
                case VerifyIsVistation.Result.IsViStation:
                    // Only the success flag and the response text are used; the middle value is
                    // discarded.
                    var (projectInfoOk, _, projectInfoJson) = await updateNameAndMac(info);
                    if (projectInfoOk)
                    {
                        try
                        {
                            // The JSON is read dynamically by the member names name, image and
                            // base64. If parsing or a conversion throws, the message only goes to
                            // the console, and any field assigned before the throw keeps its new
                            // value.
                            dynamic projectInfo = JsonConvert.DeserializeObject(projectInfoJson);
                            viStationData.Info.ProjectName = projectInfo.name;
                            // The image source is taken only together with base64. Without base64,
                            // both go back to the default picture, so the source and the picture
                            // never disagree.
                            if (projectInfo.base64 != null)
                            {
                                viStationData.Info.ProjectImgSrc = projectInfo.image;
                                viStationData.Info.ProjectImgBase64 =
                                    projectInfo.base64;
                            }
                            else
                            {
                                viStationData.Info.ProjectImgSrc = "../Resources/default_vistation_image.jpg";
                                viStationData.Info.ProjectImgBase64 = "../Resources/default_vistation_image.jpg";
                            }

                            new Window
                            {
                                Content = new CustomDialog
                                {
                                    DialogText =
                                        (string) FindResource("settings_vistation___info_has_been_updated___new_vistation")
                                },
                                SizeToContent = SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                ShowInTaskbar = false,
                                Topmost = true,
                                Owner = Application.Current.MainWindow,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            }.ShowDialog();
                        } catch(Exception ex) {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        Console.WriteLine("get_project_name: failed");
                    }

                    // Saved even when project info could not be fetched, so name and MAC changes
                    // made in updateNameAndMac are kept either way.
                    Preferences.Save();
                    // The fallback path written above contains "default", so it gets the bundled
                    // picture. Any other source is decoded from ProjectImgBase64. A device image
                    // source whose text happens to contain "default" also gets the bundled
                    // picture.
                    Dispatcher.Invoke(() =>
                    {
                        if (viStationData.Info.ProjectImgSrc.Contains("default"))
                        {
                            mProjectImage.ImageSource =
                                new BitmapImage(
                                    ImageConverter.ResourceAccessor
                                        .Get("./Resources/default_vistation_image.jpg"));

                            new Window
                            {
                                Content = new CustomDialog
                                {
                                    DialogText =
                                        (string) FindResource("settings_vistation___info_has_been_updated___new_vistation")
                                },
                                SizeToContent = SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                ShowInTaskbar = false,
                                Topmost = true,
                                Owner = Application.Current.MainWindow,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            }.ShowDialog();
                        }
                        else
                        {
                            mProjectImage.ImageSource =
                                ImageConverter.loadImage(viStationData.Info.ProjectImgBase64);
                        }
                    });
                    break;
                default:
                    Console.WriteLine(url.Text + " is not a ViStation");
                    // Only the device's network and project data are cleared, so the typed URL is
                    // written back afterwards; the login and remote access data stay. The
                    // placeholder name then marks the entry as not being a ViSTATION.
                    viStationData.Network = new ViStationData.NetworkData();
                    viStationData.Info = new ViStationData.InfoData();
                    viStationData.Network.URL = url.Text;
                    viStationData.Info.ProjectName = ViStationData.NAME_NO_VISTATION;
                    Preferences.Save();
                    updateProjectInfo();
                    // Modal, so the handler returns only after the user has closed the not-found
                    // message.
                    new Window
                    {
                        Content = new CustomDialog
                        {
                            DialogText =
                                (string) FindResource("page_not_found___local_error")
                        },
                        SizeToContent = SizeToContent.WidthAndHeight,
                        ResizeMode = ResizeMode.NoResize,
                        ShowInTaskbar = false,
                        Topmost = true,
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// The stored MAC is compared ordinally with the check result, and the network name is
        /// compared as well. If either differs, both are overwritten. The project name is replaced
        /// by the network name only while it is still the default name or the not-a-device
        /// placeholder, so a name the user set survives. The project info request is sent to the
        /// stored URL in every case, and the HttpHandler result is returned unchanged.
        /// </summary>
        private async Task<(bool, int, string)> updateNameAndMac(VerifyIsVistation.Info info)
        {
            var mac_differs = !string.Equals(viStationData.Network.MAC, info.mac, StringComparison.Ordinal);
            var name_differs = !string.Equals(viStationData.Network.Name, info.name);
            if (mac_differs || name_differs)
            {
                viStationData.Network.MAC = info.mac;
                viStationData.Network.Name = info.name;
                if (string.Equals(viStationData.Info.ProjectName, ViStationData.DEFAULT_NAME) ||
                    string.Equals(viStationData.Info.ProjectName, ViStationData.NAME_NO_VISTATION))
                {
                    viStationData.Info.ProjectName = viStationData.Network.Name;
                }

                updateProjectInfo();
            }

            var httpHandler = new HttpHandler(viStationData.Network.URL);
            return await httpHandler.SendPOST("?get_project_info=true");
        }

        /// <summary>
        /// Performs the same check and update as button_refresh_Click but shows no dialog. It is
        /// async void, so elementLostFocus regains control at the first await. The check, save and
        /// image update finish later, possibly after saveBeforeClose has already loaded another
        /// view.
        /// </summary>
        private async void leaveWithUpdate()
        {
            viStationData.Network.URL = url.Text;

            var info = await mVerifyIsVistation.CheckUrlAsync(url.Text);
            switch (info.result)
            {
                case VerifyIsVistation.Result.IsViStation:
                    var (projectInfoOk, _, projectInfoJson) = await updateNameAndMac(info);
                    if (projectInfoOk)
                    {
                        try
                        {
                            dynamic projectInfo = JsonConvert.DeserializeObject(projectInfoJson);
                            viStationData.Info.ProjectName = projectInfo.name;
                            if (projectInfo.base64 != null)
                            {
                                viStationData.Info.ProjectImgSrc = projectInfo.image;
                                viStationData.Info.ProjectImgBase64 =
                                    projectInfo.base64;
                            }
                            else
                            {
                                viStationData.Info.ProjectImgSrc = "../Resources/default_vistation_image.jpg";
                                viStationData.Info.ProjectImgBase64 = "../Resources/default_vistation_image.jpg";
                            }
                        } catch(Exception ex) {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        Console.WriteLine("get_project_name: failed");
                    }
                    
                    Preferences.Save();
                    Dispatcher.Invoke(() =>
                    {
                        if (viStationData.Info.ProjectImgSrc.Contains("default"))
                        {
                            mProjectImage.ImageSource =
                                new BitmapImage(
                                    ImageConverter.ResourceAccessor
                                        .Get("./Resources/default_vistation_image.jpg"));
                        }
                        else
                        {
                            mProjectImage.ImageSource =
                                ImageConverter.loadImage(viStationData.Info.ProjectImgBase64);
                        }
                    });
                    break;
                // As in the refresh button, the network and project data are replaced, the typed
                // URL is kept, and the placeholder name marks the entry. No dialog is shown here.
                default:
                    Console.WriteLine(url.Text + " is not a ViStation");
                    viStationData.Network = new ViStationData.NetworkData();
                    viStationData.Info = new ViStationData.InfoData();
                    viStationData.Network.URL = url.Text;
                    viStationData.Info.ProjectName = ViStationData.NAME_NO_VISTATION;
                    Preferences.Save();
                    updateProjectInfo();
                    break;
            }
        }

        /// <summary>
        /// ActivateSearchMode runs first, so the old rows are cleared, Search is disabled and
        /// Scanning is set before any ping task can add a row.
        /// </summary>
        private void button_search_Click(object sender, RoutedEventArgs e)
        {
            progressBar_Search.Value = 0;
            ActivateSearchMode();
            ScanNetwork();
        }

        private void ListViewScanResults_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ListViewScanResults.SelectedItem as SearchListViewItem;

            // Clearing the list in DeactivateSearchMode raises this event again with no selected
            // item; this check makes that call do nothing.
            if (item != null)
            {
                url.Text = "http://" + item.IPAddress;
                viStationData.Network.URL = "http://" + item.IPAddress;

                new Window
                {
                    Content = new CustomDialog
                    {
                        DialogText =
                            (string) FindResource("settings___list_view_click___url__taken_over")
                    },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
                Button_Search.IsEnabled = true;
                progressBar_Search.Margin = new Thickness(0);
                DeactivateSearchMode();
            }
        }

        /// <summary>
        /// Removes the entry through EditVistation and then replaces the page content with the
        /// Settings view, so the deleted entry is no longer on screen.
        /// </summary>
        private void button_delete_Click(object sender, RoutedEventArgs e)
        {
            EditVistation.deleteVistation(viStationData);
            showSettingView();
        }

        /// <summary>
        /// The same button toggles between setting up and resetting remote access, depending on the
        /// current state, matching the icon chosen in Initialize.
        /// </summary>
        private void AccessRemote(object sender, RoutedEventArgs e)
        {
            if(viStationData.RemoteAccess.IsConfigured())
            {
                resetRemoteAccess();
            } else {
                setUpRemoteAccess();
            }
        }

        /// <summary>
        /// Works on the current entry read again from Preferences, which hides the field of the
        /// same name inside this method. It shows a yes/no message box and then resets remote
        /// access, saves and refreshes the labels.
        /// </summary>
        private void ResetRemoteAccess()
        {
            var viStationData = Preferences.CurrentVistation.get();
            MessageBox.Show("Die Verknüpfung der APP mit der ViSTATION ist unabhängig von den Anmeldedaten (Benutze, Passwort).", "Fernzugriff zurücksetzen?", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            
            viStationData.RemoteAccess.Reset();
            Preferences.Save();
            updateProjectInfo();
        }
        
        /// <summary>
        /// The dialog is modal, so the state is checked only after it closes. The label and icon
        /// change only when the dialog left remote access configured; otherwise the old status
        /// stays.
        /// </summary>
        private void setUpRemoteAccess()
        {
            var window = new Window
            {
                Content = new DialogRegisterRemoteAccess(), 
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize, 
                ShowInTaskbar = false,
                Topmost = true,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner};
                window.ShowDialog();
            
            if(viStationData.RemoteAccess.IsConfigured())
            {
                AccessStatus.Content = "OK";
                remoteActive.Source = new BitmapImage(new Uri("/Resources/button_delete.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// The mirror of setUpRemoteAccess: the status switches to not configured only when the
        /// dialog actually cleared remote access.
        /// </summary>
        private void resetRemoteAccess()
        {
            var window = new Window
            {   Content = new DialogResetRemoteAccess(), 
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize, 
                ShowInTaskbar = false,
                Topmost = true,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner};
                window.ShowDialog();
            
            if(!viStationData.RemoteAccess.IsConfigured())
            {
                AccessStatus.Content = "nicht eingerichtet";
                remoteActive.Source = new BitmapImage(new Uri("/Resources/edit.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// URL and MAC are always copied from the boxes. With user and password filled in, the
        /// login is stored and the entry is added (new) or saved (editing), and then the Settings
        /// view is shown. With either one empty, a warning dialog appears and markers show which
        /// field is missing.
        /// </summary>
        private void Button_back_Click(object sender, RoutedEventArgs e)
        {
            viStationData.Network.URL = url.Text;
            viStationData.Network.MAC = mac.Text;

            if (string.IsNullOrEmpty(user.Text) || string.IsNullOrEmpty(passwordBox.Password))
            {
                var warnDialog = new WarnDialog
                {
                    WarnText = (string) FindResource("settings_vistation___input_incomplete_msg")
                };

                var dialogWindow = new Window
                {
                    Content = warnDialog,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ShowInTaskbar = false,
                    Topmost = true,
                    ResizeMode = ResizeMode.NoResize,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                userNameWarning.Visibility = string.IsNullOrEmpty(user.Text) ? Visibility.Visible : Visibility.Hidden;
                PasswordWarning.Visibility =
                    string.IsNullOrEmpty(passwordBox.Password) ? Visibility.Visible : Visibility.Hidden;

                // Handlers are attached before ShowDialog, because ShowDialog blocks. On Yes the
                // entry is stored without copying the login boxes, so it keeps whatever login it
                // had before.
                warnDialog.YesIsClicked += () =>
                {
                    if (!Preferences.Edit_Active)
                    {
                        Preferences.addViStation(viStationData);
                    }
                    else
                    {
                        Preferences.Save();
                    }

                    showSettingView();

                    dialogWindow.Close();
                };
                    
                // No returns to the form for correction and hides both markers again.
                warnDialog.NoIsClicked += () =>
                {
                    userNameWarning.Visibility = Visibility.Hidden;
                    PasswordWarning.Visibility = Visibility.Hidden;
                    dialogWindow.Close();
                };

                dialogWindow.ShowDialog();
            }
            else
            {
                userNameWarning.Visibility = Visibility.Hidden;
                PasswordWarning.Visibility = Visibility.Hidden;

                viStationData.Login.User = user.Text;
                viStationData.Login.Password = passwordBox.Password;

                if (!Preferences.Edit_Active)
                {
                    Preferences.addViStation(viStationData);
                }
                else
                {
                    Preferences.Save();
                }

                showSettingView();
            }
        }

        /// <summary>
        /// A new Settings view replaces this page's content, and this page is no longer shown.
        /// </summary>
        private void showSettingView()
        {
            Settings settingsView = new Settings();
            ProjectContent.Content = settingsView; //Settings Seite anzeigen
        }

        private void Close_search_Click(object sender, RoutedEventArgs e)
        {
            DeactivateSearchMode();
        }

        /// <summary>
        /// Hides the login and remote rows and the warnings while the results list is shown, and
        /// clears the rows left from an earlier search.
        /// </summary>
        private void ActivateSearchMode()
        {
            Scanning = true;
            Button_Search.IsEnabled = false;
            SearchMode.Visibility = closeSearch.Visibility = Visibility.Visible;
            userField.Visibility = passwordField.Visibility = remoteField.Visibility =
                userNameWarning.Visibility = PasswordWarning.Visibility = Visibility.Collapsed;
            ListViewScanResults.Items.Clear();
        }

        /// <summary>
        /// Setting Scanning to false here is what stops a running scan from the Close button or a
        /// picked result. The remote row returns only if the development preference enables it.
        /// </summary>
        private void DeactivateSearchMode()
        {
            Scanning = false;
            Button_Search.IsEnabled = true;
            SearchMode.Visibility = closeSearch.Visibility = Visibility.Collapsed;
            userField.Visibility = passwordField.Visibility = Visibility.Visible;
            remoteField.Visibility = Preferences.development.GetEnableRemoteAccess() ? Visibility.Visible : Visibility.Hidden;
            userNameWarning.Visibility = PasswordWarning.Visibility = Visibility.Hidden;
            ListViewScanResults.Items.Clear();
        }

        /// <summary>
        /// The placeholder is visible only while the box is empty. The literal "Password" only
        /// produces a status message; it does not stop the save paths from storing it.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordPlaceholder.Visibility = string.IsNullOrEmpty(passwordBox.Password) ? Visibility.Visible : Visibility.Collapsed;

            if (passwordBox.Password == "Password")
            {
                statusText.Text = "'Password' is not allowed as a password.";
            }
            else
            {
                statusText.Text = string.Empty;
            }
        }

        /// <summary>
        /// The login is saved synchronously first. The URL check then runs asynchronously and may
        /// finish after the page has changed.
        /// </summary>
        private void elementLostFocus(object sender, RoutedEventArgs e)
        {
            saveBeforeClose();
            leaveWithUpdate();
        }

        /// <summary>
        /// Hides the markers and stores the login from the boxes, even when they are empty.
        /// </summary>
        private void saveBeforeClose()
        {
            userNameWarning.Visibility = Visibility.Hidden;
            PasswordWarning.Visibility = Visibility.Hidden;

            viStationData.Login.User = user.Text;
            viStationData.Login.Password = passwordBox.Password;

            // A new entry enters the list on the first call; later calls only save it.
            if (!Preferences.Edit_Active)
            {
                Preferences.addViStation(viStationData);
            }
            else
            {
                Preferences.Save();
            }

            // Focus is lost before the click on the home icon is handled. When the mouse is
            // directly over that icon, edit mode is ended here and the Home view is loaded.
            if (Application.Current.MainWindow is MainWindow mainWindow)
            {
                if (mainWindow.imageHomeGray.IsMouseDirectlyOver & mainWindow != null)
                {
                    Preferences.Edit_Active = false;
                    mainWindow.LoadView(MainWindow.Menu.Home);
                }
            }
        }

        /// <summary>
        /// A public counterpart of Button_back_Click, with the same completeness check and the same
        /// saving. It navigates the main window to Home instead of showing Settings. mainWindow is
        /// null when the application's main window is not a MainWindow, and then no navigation
        /// happens.
        /// </summary>
        public void TriggerClick()
        {
            var mainWindow = (Application.Current.MainWindow as MainWindow);

            viStationData.Network.URL = url.Text;
            viStationData.Network.MAC = mac.Text;

            if (string.IsNullOrEmpty(user.Text) || string.IsNullOrEmpty(passwordBox.Password))
            {
                var warnDialog = new WarnDialog
                {
                    WarnText = (string)FindResource("settings_vistation___input_incomplete_msg"),
                };

                var dialogWindow = new Window
                {
                    Content = warnDialog,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ShowInTaskbar = false,
                    Topmost = true,
                    ResizeMode = ResizeMode.NoResize,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                userNameWarning.Visibility = string.IsNullOrEmpty(user.Text) ? Visibility.Visible : Visibility.Hidden;
                PasswordWarning.Visibility =
                    string.IsNullOrEmpty(passwordBox.Password) ? Visibility.Visible : Visibility.Hidden;

                // As in Button_back_Click, Yes stores the entry without the login from the boxes.
                // It then goes Home and closes the modal warning.
                warnDialog.YesIsClicked += () =>
                {
                    if (!Preferences.Edit_Active)
                    {
                        Preferences.addViStation(viStationData);
                    }
                    else
                    {
                        Preferences.Save();
                    }

                    if (mainWindow != null)
                    {
                        mainWindow.LoadView(MainWindow.Menu.Home);
                    }

                    dialogWindow.Close();
                };

                warnDialog.NoIsClicked += () =>
                {
                    userNameWarning.Visibility = Visibility.Hidden;
                    PasswordWarning.Visibility = Visibility.Hidden;
                    dialogWindow.Close();
                };

                dialogWindow.ShowDialog();
            }
            else
            {
                userNameWarning.Visibility = Visibility.Hidden;
                PasswordWarning.Visibility = Visibility.Hidden;

                viStationData.Login.User = user.Text;
                viStationData.Login.Password = passwordBox.Password;

                if (!Preferences.Edit_Active)
                {
                    Preferences.addViStation(viStationData);
                }
                else
                {
                    Preferences.Save();
                }

                if (mainWindow != null)
                {
                    mainWindow.LoadView(MainWindow.Menu.Home);
                }
            }
        }
    }
}
