/*
 * Hosts the main shell window. It loads preferences and sets the dark-mode caption colour, the
 * language and theme dictionaries, the tray icon, and the window placement for the tray,
 * taskbar-docked or desktop run mode. It then swaps page views into mainContent through LoadView.
 * Child views get delegates back into this window (LoadView, ShowNavigationBar,
 * WindowsPreferencesChanged, LanguageChangedListener), so navigation and preference changes return
 * here. Window_SizeChanged saves the size only while WindowsSizeChangedListenerEnabled is true,
 * and the placement methods clear that flag while they resize the window. In docked mode the
 * window follows the cursor when restored and minimises itself when it loses focus.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ViSTATION.Preference;

namespace ViSTATION
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Callback signatures handed to child views; each matches one handler method of this
        /// window.
        /// </summary>
        public delegate void DelegateLanguageChanged();
        public delegate void DelegateLoadView(Menu menu);
        public delegate void DelegateShowNavigationBar(bool show);
        public delegate void DelegateWindowsPreferencesChanged();

        /// <summary>
        /// Pages LoadView can show: Home lights the home icon, Settings and Edit both light the
        /// info icon, and Development loads a ViewSettings page rather than the Settings view.
        /// </summary>
        public enum Menu
        {
            Home = 0,
            Settings = 1,
            Development = 2,
            Edit = 3
        }

        /// <summary>
        /// Attribute id for DwmSetWindowAttribute's caption colour, used only in the constructor
        /// when dark mode is on.
        /// </summary>
        private const int DWMWA_CAPTION_COLOR = 35;

        /// <summary>
        /// Desktop Window Manager interop; the value goes in as an int array with its byte size,
        /// here one int.
        /// </summary>
        [DllImport("DwmApi", EntryPoint = "DwmSetWindowAttribute")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, int[] attrValue, int attrSize);

        /// <summary>
        /// Set by LanguageChangedListener and consumed once by the next LoadView, which then offers
        /// a restart.
        /// </summary>
        private bool languageHasChanged;
        /// <summary>
        /// Page currently in mainContent; only LoadView writes it, while menuHomeClick and
        /// ToggleButtonClick branch on it.
        /// </summary>
        private Menu CurrentMenu;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Time focus was last lost, or null once OnActivated has handled it; lets OnActivated
        /// rebuild Home after more than 30 seconds away.
        /// </summary>
        private DateTime? _deactivatedTime;
        /// <summary>
        /// While false, Window_SizeChanged does not save sizes and the docked-mode focus and
        /// restore handlers do nothing, so placement code can move the window without side effects.
        /// </summary>
        private bool WindowsSizeChangedListenerEnabled = true;
        /// <summary>
        /// Development flags read by LoadView and ToggleButtonClick.
        /// </summary>
        private PreferencesDevelopment preferencesDevelopment = Preferences.development;
        private ViStationData viStationData = Preferences.CurrentVistation.get();

        /// <summary>
        /// Order matters here: preferences are loaded before anything reads them, the tray icon
        /// exists before SetLanguage writes its menu text, and InitializeComponent runs before
        /// named elements such as mainContent, menuView or DevBar are used.
        /// </summary>
        public MainWindow()
        {
            // Local handler that writes preferences to XML on close; attached at the end of the
            // constructor.
            void MainWindow_Closing(object sender, CancelEventArgs args)
            {
                Preferences.SavePreferencesXML();
            }

            Preferences.Load();
            if (Preferences.preferencesSettings.GetDarkMode())
            {
                // EnsureHandle creates the native window now, before it is shown, so DWM has a
                // handle to recolour.
                IntPtr handle = new WindowInteropHelper(this).EnsureHandle();
                int[] captionColor = new int[] { 5789784 };
                DwmSetWindowAttribute(handle, DWMWA_CAPTION_COLOR, captionColor, sizeof(int));
            }

            // Runs before InitializeComponent, so the browser profile's language is rewritten
            // before the XAML is built.
            InitializeWebView2Language();
            // Must precede SetLanguage, which ends in UpdateSystemTrayLanguage and would
            // dereference a null notifyIcon otherwise.
            InititalizeSystemTray();
            InitializeComponent();
            SetAddRemoveProgramsIcon();
            InititializeWindowApperance();
            SetLanguage(Preferences.LanguageCode);

            // Tray mode starts hidden until the tray icon is clicked, docked mode starts minimised
            // on the taskbar, and desktop mode shows normally.
            switch (Preferences.RunAppAs)
            {
                case Preferences.RunAs.SystemTray:
                    Visibility = Visibility.Hidden;
                    break;
                case Preferences.RunAs.TaskbarDocked:
                    WindowState = WindowState.Minimized;
                    break;
                case Preferences.RunAs.DesktopApp:
                    break;
            }

            LoadView(Menu.Home);
            // In docked mode each restore repositions the window under the cursor.
            StateChanged += MainWindow_StateChanged;
            Utils.GetLocalIPAddress();
            // The development bar's refresh request reuses ToggleButtonClick, which rebuilds Home
            // only when Home is the current page.
            DevBar.RefreshRequested += ToggleButtonClick;

            // Clears the application's own resource entries and adds the dark or light theme
            // chosen by the dark-mode preference.
            ResourceDictionary themeDictionary = CreateThemeDictionary();
            Application.Current.Resources.Clear();
            Application.Current.Resources.MergedDictionaries.Add(themeDictionary);
            Application.Current.MainWindow.Closing += MainWindow_Closing;
        }

        /// <summary>
        /// Builds a new dictionary on every call, so the constructor and SetLanguage each merge
        /// their own instance: Dark.xaml when dark mode is set, else Light.xaml.
        /// </summary>
        private static ResourceDictionary CreateThemeDictionary()
        {
            Uri themeUri = Preferences.preferencesSettings.GetDarkMode()
                ? new Uri("./Themes/Dark.xaml", UriKind.Relative)
                : new Uri("./Themes/Light.xaml", UriKind.Relative);
            return new ResourceDictionary { Source = themeUri };
        }

        /// <summary>
        /// Each navigation to Home creates a new ViewHome wired to LoadView and ShowNavigationBar;
        /// no instance is reused.
        /// </summary>
        private ViewHome CreateHomeView()
        {
            return new ViewHome(new DelegateLoadView(LoadView), new DelegateShowNavigationBar(ShowNavigationBar));
        }

        /// <summary>
        /// Subscribed to DevBar.RefreshRequested; when Home is showing it logs the always-use-cloud
        /// flag and replaces the home view with a new one.
        /// </summary>
        private void ToggleButtonClick(object sender, EventArgs e)
        {
            if (CurrentMenu == Menu.Home)
            {
                Console.WriteLine(string.Format("[MainWindow]: {0}", preferencesDevelopment.GetAlwaysUseCloud()));
                mainContent.Content = CreateHomeView();
            }
        }

        /// <summary>
        /// Overwrites the intl section of the WebView2 profile's JSON Preferences file under
        /// Utils.BaseDir and does nothing if the file is absent. For example, LanguageCode "de"
        /// gives selected_languages and accept_languages both "de", and the file's other keys are
        /// written back unchanged.
        /// </summary>
        private void InitializeWebView2Language()
        {
            string preferencesPath = Utils.BaseDir + "\\BRANELIX ViSTATION.exe.WebView2\\EBWebView\\Default\\Preferences";
            if (!File.Exists(preferencesPath))
            {
                return;
            }

            string json = File.ReadAllText(preferencesPath);
            JObject preferences = JObject.Parse(json);
            // The code is spliced into JSON text and parsed, and the whole intl object is
            // replaced, so any other keys it held are dropped.
            preferences["intl"] = JObject.Parse("{\"selected_languages\": \"" + Preferences.LanguageCode + "\",\"accept_languages\": \"" + Preferences.LanguageCode + "\"}");
            json = JsonConvert.SerializeObject(preferences);
            File.WriteAllText(preferencesPath, json);
        }

        /// <summary>
        /// In docked mode, each restore to Normal centres the window horizontally on the cursor and
        /// sets Top to the work-area bottom minus Height plus 6. Example: cursor at 500 units and
        /// width 300 give left 500 - 150 = 350; with the cursor at 100, 100 is not above 150, so
        /// left clamps to 0.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            Debug.Print("MainWindow_StateChanged: " + WindowState.ToString());
            if (WindowsSizeChangedListenerEnabled
                && Preferences.RunAppAs == Preferences.RunAs.TaskbarDocked
                && WindowState == WindowState.Normal)
            {
                System.Drawing.Point cursor = System.Windows.Forms.Cursor.Position;
                // Cursor.Position is in screen pixels; scaling converts it to WPF units so it
                // compares with Width.
                Point scaling = GetScalingFactor(this);
                double left = cursor.X * scaling.X;
                double halfWidth = Width / 2d;
                left = left > halfWidth ? left - halfWidth : 0d;
                Left = left;
                Top = SystemParameters.WorkArea.Bottom - Height + 6d;
            }
        }

        /// <summary>
        /// Acts only after a recorded deactivation. If more than 30 seconds passed and Home is
        /// showing (its red icon is visible), Home is rebuilt: away 45 seconds rebuilds, away 20
        /// does nothing. The timestamp is then cleared so the next activation needs a new
        /// deactivation.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (!_deactivatedTime.HasValue)
            {
                return;
            }

            if ((DateTime.Now - _deactivatedTime.Value).TotalSeconds > 30d)
            {
                Console.WriteLine("On Activated");
                if (imageHomeRed.Visibility == Visibility.Visible)
                {
                    Console.WriteLine("Home View Reactivated");
                    mainContent.Content = CreateHomeView();
                }
            }
            _deactivatedTime = null;
        }

        /// <summary>
        /// Records when focus was lost, then in docked mode decides whether to minimise. A cursor
        /// above the window or beyond its left or right edge minimises at once. Otherwise, with the
        /// cursor over the window or below it (for example on the taskbar), it waits 200 ms and
        /// minimises only if the window has not been activated again.
        /// </summary>
        protected override async void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            _deactivatedTime = DateTime.Now;
            Debug.Print("OnDeactivated: " + WindowState.ToString());

            // Message boxes and owned dialogs steal focus; while one is shown, the docked window
            // must not minimise.
            if (!WindowsSizeChangedListenerEnabled
                || Preferences.RunAppAs != Preferences.RunAs.TaskbarDocked
                || MsgBox.isShown || OwnedWindows.Count > 0)
            {
                return;
            }

            System.Drawing.Point cursor = System.Windows.Forms.Cursor.Position;
            Point scaling = GetScalingFactor(this);
            // Converted to WPF units so the point compares with Left, Top and Width.
            Point mouse = new Point(cursor.X * scaling.X, cursor.Y * scaling.Y);
            Debug.Print($"   OnDeactivated: mouse( {(int)mouse.X}, {(int)mouse.Y} ), window( left: {(int)Left}, top: {(int)Top}, width: {(int)Width}, height: {(int)Height} )");

            // No bottom-edge test: a cursor below the window falls through to the delayed check.
            if (mouse.Y < Top || mouse.X < Left || mouse.X > Left + Width)
            {
                WindowState = WindowState.Minimized;
                return;
            }

            await Task.Delay(200);
            if (WindowState != WindowState.Minimized && !IsActive)
            {
                WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Measures how many screen pixels 100 WPF units span and returns the inverse per axis. At
        /// 150% scaling the points land 150 px apart, giving 100/150 ≈ 0.667, so a cursor at 900 px
        /// maps to 600 units. PointToScreen throws when the window has no presentation source, and
        /// then 1:1 is assumed.
        /// </summary>
        private Point GetScalingFactor(Window window)
        {
            try
            {
                Point origin = window.PointToScreen(new Point(0d, 0d));
                Point offset = window.PointToScreen(new Point(100d, 100d));
                return new Point(100d / (offset.X - origin.X), 100d / (offset.Y - origin.Y));
            }
            catch (Exception ex)
            {
                Debug.Print("GetScalingFactor EXCEPTION: " + ex.ToString());
                return new Point(1d, 1d);
            }
        }

        /// <summary>
        /// Passed to ViewSettings as a delegate: shows the tray icon only in tray mode, resets the
        /// stored size to the mode's default, then places the window again.
        /// </summary>
        public void WindowsPreferencesChanged()
        {
            notifyIcon.Visible = Preferences.RunAppAs == Preferences.RunAs.SystemTray;
            SetDefaultWindowsSize();
            InititializeWindowApperance();
        }

        /// <summary>
        /// Writes default sizes into Preferences only, not onto the window. In tray and docked
        /// modes the height is half the work area and the width is height / 1.6, so a work area
        /// 1040 high gives 520 × 325; desktop mode uses 800 × 600.
        /// </summary>
        private void SetDefaultWindowsSize()
        {
            WindowsSizeChangedListenerEnabled = false;
            switch (Preferences.RunAppAs)
            {
                case Preferences.RunAs.SystemTray:
                case Preferences.RunAs.TaskbarDocked:
                    Preferences.WindowHeight = SystemParameters.WorkArea.Height / 2d;
                    Preferences.WindowWidth = Preferences.WindowHeight / 1.6;
                    break;
                case Preferences.RunAs.DesktopApp:
                    Preferences.WindowHeight = 600d;
                    Preferences.WindowWidth = 800d;
                    break;
            }
            WindowsSizeChangedListenerEnabled = true;
        }

        /// <summary>
        /// Sizes and places the window for the run mode from the stored size, falling back to the
        /// defaults when either stored dimension is 100 or less. The listener flag is cleared
        /// meanwhile, so any SizeChanged raised during placement is not saved.
        /// </summary>
        private void InititializeWindowApperance()
        {
            Rect workArea = SystemParameters.WorkArea;
            if (Preferences.WindowWidth <= 100d || Preferences.WindowHeight <= 100d)
            {
                SetDefaultWindowsSize();
            }

            WindowsSizeChangedListenerEnabled = false;
            switch (Preferences.RunAppAs)
            {
                // Tray mode: borderless, off the taskbar, in the bottom-right of the work area,
                // extending 6 units past its right and bottom edges.
                case Preferences.RunAs.SystemTray:
                    ShowInTaskbar = false;
                    WindowStyle = WindowStyle.None;
                    WindowState = WindowState.Normal;
                    Height = Preferences.WindowHeight;
                    Width = Preferences.WindowWidth;
                    Left = workArea.Right - Width + 6d;
                    Top = workArea.Bottom - Height + 6d;
                    break;
                // Desktop mode: centred using the work area's width and height; a 1920 × 1040 area
                // and an 800 × 600 window give left 560 and top 220.
                case Preferences.RunAs.DesktopApp:
                    ShowInTaskbar = true;
                    WindowStyle = WindowStyle.SingleBorderWindow;
                    Height = Preferences.WindowHeight;
                    Width = Preferences.WindowWidth;
                    Left = workArea.Width / 2d - Width / 2d;
                    Top = workArea.Height / 2d - Height / 2d;
                    break;
                // Docked mode: bottom edge as in tray mode, centred on the first quarter of the
                // width; width 1920 and window 325 give 480 - 162.5 = 317.5.
                case Preferences.RunAs.TaskbarDocked:
                    ShowInTaskbar = true;
                    WindowStyle = WindowStyle.SingleBorderWindow;
                    Height = Preferences.WindowHeight;
                    Width = Preferences.WindowWidth;
                    Left = workArea.Width / 4d - Width / 2d;
                    Top = workArea.Bottom - Height + 6d;
                    break;
            }
            WindowsSizeChangedListenerEnabled = true;
        }

        /// <summary>
        /// Saves user resizes into Preferences unless placement code has cleared the flag.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (WindowsSizeChangedListenerEnabled)
            {
                Preferences.WindowHeight = Height;
                Preferences.WindowWidth = Width;
            }
        }

        /// <summary>
        /// Disposing removes the tray icon; the field is then null, so tray methods must not run
        /// after close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            notifyIcon.Dispose();
            notifyIcon = null;
        }

        /// <summary>
        /// Creates the tray icon with a left-click toggle and a one-item context menu; it is
        /// visible only in tray mode.
        /// </summary>
        private void InititalizeSystemTray()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.MouseClick += NotifyIcon_MouseClick;
            notifyIcon.Icon = ViSTATION.Properties.Resources.SystemTrayIcon;
            notifyIcon.Visible = Preferences.RunAppAs == Preferences.RunAs.SystemTray;
            CreateContextMenu();
        }

        /// <summary>
        /// Assumes the close item is item 0, which holds because CreateContextMenu adds only that
        /// one item.
        /// </summary>
        private void UpdateSystemTrayLanguage()
        {
            notifyIcon.ContextMenuStrip.Items[0].Text = Utils.ResourceString("button_close");
        }

        /// <summary>
        /// Left click hides the window if it is visible, else shows and activates it; other buttons
        /// are ignored, so right-click only opens the context menu.
        /// </summary>
        private void NotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }

            if (IsVisible)
            {
                Hide();
                return;
            }
            Show();
            Activate();
        }

        private void CreateContextMenu()
        {
            notifyIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            notifyIcon.ContextMenuStrip.Items.Add(Utils.ResourceString("button_close")).Click += (s, args) => ExitApplication();
        }

        private void ExitApplication()
        {
            Close();
        }

        /// <summary>
        /// Leaving the Edit page is blocked while its user or password field is empty: the edit
        /// view's TriggerClick runs instead and navigation stops.
        /// </summary>
        private void menuHomeClick(object sender, RoutedEventArgs e)
        {
            Console.WriteLine(CurrentMenu);
            if (CurrentMenu == Menu.Edit)
            {
                SettingsEditVistation editView = mainContent.Content as SettingsEditVistation;
                if (string.IsNullOrEmpty(editView.user.Text) || string.IsNullOrEmpty(editView.passwordBox.Password))
                {
                    editView.TriggerClick();
                    return;
                }
            }
            LoadView(Menu.Home);
        }

        private void menuDevelopmentClick(object sender, RoutedEventArgs e)
        {
            LoadView(Menu.Development);
        }

        private void menuEditClick(object sender, RoutedEventArgs e)
        {
            LoadView(Menu.Edit);
        }

        private void showSettings(object sender, RoutedEventArgs e)
        {
            LoadView(Menu.Settings);
        }

        /// <summary>
        /// Central navigation. It pulls the menu down if the cloud bar is hidden and offers a
        /// restart once after a language change. It then records the page, copies the development
        /// preferences into DevBar, swaps the red and gray icons, clears the static Scanning flag
        /// and puts a new view in mainContent.
        /// </summary>
        public void LoadView(Menu menu)
        {
            Thickness menuMargin = menuView.Margin;
            if (!preferencesDevelopment.GetShowUseCloudBar())
            {
                // With the cloud bar hidden, the menu's bottom margin is set to -40; this is an
                // absolute value, so repeated calls do not accumulate.
                menuView.Margin = new Thickness(menuMargin.Left, menuMargin.Top, menuMargin.Right, -40d);
            }

            // The flag is cleared before asking, so the prompt appears once per change; Yes starts
            // a new process and shuts this one down, while No keeps the dictionaries SetLanguage
            // already loaded.
            if (languageHasChanged)
            {
                languageHasChanged = false;
                if (System.Windows.Forms.MessageBox.Show(Utils.ResourceString("language_changed"), Utils.ResourceString("app_name"), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    System.Windows.Forms.Application.Restart();
                    Application.Current.Shutdown();
                }
            }

            CurrentMenu = menu;
            DevBar.Visibility = preferencesDevelopment.GetShowUseCloudBar() ? Visibility.Visible : Visibility.Collapsed;
            DevBar.checkbox.IsChecked = preferencesDevelopment.GetAlwaysUseCloud();
            DevBar.selectedServer.Text = preferencesDevelopment.GetSelectedCloudServer().ToString();

            // Edit counts as a settings page for the icon highlight.
            bool homeSelected = CurrentMenu == Menu.Home;
            bool settingsSelected = CurrentMenu == Menu.Settings || CurrentMenu == Menu.Edit;
            imageHomeRed.Visibility = homeSelected ? Visibility.Visible : Visibility.Hidden;
            imageHomeGray.Visibility = homeSelected ? Visibility.Hidden : Visibility.Visible;
            imageInfoRed.Visibility = settingsSelected ? Visibility.Visible : Visibility.Hidden;
            imageInfoGray.Visibility = settingsSelected ? Visibility.Hidden : Visibility.Visible;

            SettingsEditVistation.Scanning = false;

            switch (CurrentMenu)
            {
                case Menu.Home:
                    mainContent.Content = CreateHomeView();
                    break;
                case Menu.Settings:
                    mainContent.Content = new Settings();
                    break;
                case Menu.Edit:
                    mainContent.Content = new SettingsEditVistation();
                    break;
                case Menu.Development:
                    mainContent.Content = new ViewSettings(new DelegateWindowsPreferencesChanged(WindowsPreferencesChanged), new DelegateLanguageChanged(LanguageChangedListener));
                    break;
            }
        }

        /// <summary>
        /// Shown: the menu is 24 high and the content sits flush. Hidden: the menu height becomes 0
        /// and the content's bottom margin is the menu's bottom margin minus 10 with the cloud bar,
        /// or minus 8 without it; with LoadView's -40 margin that gives -48.
        /// </summary>
        private void ShowNavigationBar(bool show)
        {
            Thickness menuMargin = menuView.Margin;
            double bottomOffset = Preferences.development.GetShowUseCloudBar() ? 10d : 8d;
            mainContent.Margin = show
                ? new Thickness(0d, 0d, 0d, 0d)
                : new Thickness(0d, 0d, 0d, menuMargin.Bottom - bottomOffset);
            menuView.Height = show ? 24d : 0d;
        }

        /// <summary>
        /// Applies the new language at once and flags it so the next LoadView asks about
        /// restarting.
        /// </summary>
        public void LanguageChangedListener()
        {
            SetLanguage(Preferences.LanguageCode);
            languageHasChanged = true;
        }

        /// <summary>
        /// Returns null instead of throwing when the XAML cannot be loaded, which lets SetLanguage
        /// fall back.
        /// </summary>
        private static ResourceDictionary TryLoadDictionary(string path)
        {
            try
            {
                return (ResourceDictionary)Application.LoadComponent(new Uri(path, UriKind.Relative));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Tries the language file first (code "fr" gives "..\Languages\fr.xaml") and then
        /// Language.xaml. When one loads, the merged dictionaries become language then theme, and
        /// theme keys win duplicates because later merged dictionaries take precedence. If neither
        /// loads, resources stay as they are; the tray text is refreshed either way.
        /// </summary>
        private void SetLanguage(string languageCode)
        {
            ResourceDictionary languageDictionary = TryLoadDictionary("..\\Languages\\" + languageCode + ".xaml")
                ?? TryLoadDictionary(".\\Language.xaml");

            if (languageDictionary != null)
            {
                ResourceDictionary themeDictionary = CreateThemeDictionary();
                Application.Current.Resources.MergedDictionaries.Clear();
                Application.Current.Resources.MergedDictionaries.Add(languageDictionary);
                Application.Current.Resources.MergedDictionaries.Add(themeDictionary);
            }
            UpdateSystemTrayLanguage();
        }

        /// <summary>
        /// On the first run of a ClickOnce network deployment, points the matching per-user
        /// uninstall entry's DisplayIcon at AppIcon.ico beside the executable. The first subkey
        /// whose DisplayName equals the app's name wins, and any exception is swallowed so startup
        /// continues.
        /// </summary>
        private void SetAddRemoveProgramsIcon()
        {
            if (!ApplicationDeployment.IsNetworkDeployed || !ApplicationDeployment.CurrentDeployment.IsFirstRun)
            {
                return;
            }

            try
            {
                string iconPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "AppIcon.ico");
                if (!File.Exists(iconPath))
                {
                    return;
                }

                using (RegistryKey uninstallKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
                {
                    if (uninstallKey == null)
                    {
                        return;
                    }

                    foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                    {
                        // Opened writable so DisplayIcon can be set; the using blocks close each
                        // key.
                        using (RegistryKey programKey = uninstallKey.OpenSubKey(subKeyName, true))
                        {
                            object displayName = programKey.GetValue("DisplayName");
                            if (displayName != null && displayName.ToString() == "BRANELIX ViSTATION")
                            {
                                programKey.SetValue("DisplayIcon", iconPath);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
