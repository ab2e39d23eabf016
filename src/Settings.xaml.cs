/*
 * Code-behind for the settings screen: menu clicks swap a new page into SettingContent, one
 * handler starts setup of a new station, and a hidden click counter toggles development mode.
 * After eight clicks, the handler flips the development flags, saves them through
 * Preferences.Save, and opens a popup that a three-second timer closes again. The screen shares
 * Preferences.development directly, so its toggles change the app-wide object. mainWindow is null
 * when the main window is not a MainWindow, and the constructor then skips updating the dev bar.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ViSTATION.Preference;

namespace ViSTATION
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        /// <summary>
        /// Counts clicks on the hidden trigger. It is reset only after reaching 8, not after a
        /// pause, so the clicks may be spread over any length of time.
        /// </summary>
        private int mouse_counter = 0;

        /// <summary>
        /// OnApplyTemplate looks up PART_Border and PART_ContentPresenter by name and skips either
        /// one the applied template lacks.
        /// </summary>
        public class ImageButton : Button
        {
            public ICommand ClickCommand { get; set; }
            public ImageSource ImageSource { get; set; }
            /// <summary>
            /// Plain CLR properties with no change notification; the default radius is 5.
            /// </summary>
            public CornerRadius CornerRadius { get; set; } = new CornerRadius(5);

            public ImageButton()
            {
                Template = new ControlTemplate(typeof(ImageButton));
            }

            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();

                Border option = (Border)GetTemplateChild("PART_Border");
                if (option != null)
                {
                    option.CornerRadius = CornerRadius;
                }

                ContentPresenter contentImage = (ContentPresenter)GetTemplateChild("PART_ContentPresenter");
                if (contentImage != null)
                {
                    // ImageSource is read only when the template is applied, so assigning it later
                    // does not change the picture.
                    contentImage.Content = new Image
                    {
                        Source = ImageSource
                    };
                }
            }
        }

        public ProjectInfo ProjectInfo { get; set; }

        /// <summary>
        /// Set before the popup opens, because myPopup_Opened copies it into the popup text.
        /// </summary>
        private string modeNotification = "";
        /// <summary>
        /// Same instance as Preferences.development, so changes here are seen app-wide and saved by
        /// Preferences.Save.
        /// </summary>
        private PreferencesDevelopment preferencesDevelopment = Preferences.development;

        //If we run from app mainWindow = MainWindow
        //If we run cmd CMD (CMD is derivation of main window not isntance of MainWindow)
        //mainWindow is func as execution: execution.LoadView(MainWindow.Menu.UseCloud)... will use UseCloudView as execution (polymorphism)
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public Settings()
        {
            if (mainWindow != null)
            {
                // Updates controls on the main window, not on this control, so it can run before
                // InitializeComponent.
                mainWindow.DevBar.checkbox.IsChecked = preferencesDevelopment.GetAlwaysUseCloud();
                mainWindow.DevBar.selectedServer.Text = preferencesDevelopment.GetSelectedCloudServerString();
            }
            InitializeComponent();
            developmentItem.Visibility = preferencesDevelopment.GetShowMenu() ? Visibility.Visible : Visibility.Collapsed;
        }

        private void addSettings(object sender, RoutedEventArgs e)
        {
        }

        private void CustomProject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Preferences.Edit_Active = false;
            // Edit_Active false marks setup of a new station rather than an edit; the fresh
            // ViStationData becomes current but is not placed in the station list here.
            Preferences.CurrentVistation.set(new ViStationData());
            mainWindow.LoadView(MainWindow.Menu.Edit);
        }

        private void MeatballButton_Click(object sender, RoutedEventArgs e)
        {
            // PlacementTarget is set before opening so the menu is positioned next to the button.
            MeatballContextMenu.PlacementTarget = MeatballButton;
            MeatballContextMenu.IsOpen = true;
        }

        private void AppInfo_Click(object sender, RoutedEventArgs e)
        {
            // Each menu click builds a new page instance, so no page state carries over between
            // visits.
            var page = new SettingsAbout();
            SettingContent.Content = page;
        }

        private void Hilfe_Click(object sender, RoutedEventArgs e)
        {
            var page = new ViewContact();
            SettingContent.Content = page;
        }

        private void Development_Click(object sender, RoutedEventArgs e)
        {
            var page = new SettingsDevelopment();
            SettingContent.Content = page;
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            var page = new ViewSettings();
            SettingContent.Content = page;
        }

        private void click_MouseClick(object sender, MouseButtonEventArgs e)
        {
            mouse_counter++;
            if(mouse_counter >= 8)
            {
                // The two flags are flipped separately, so a mismatch persists: menu on with bar
                // off becomes menu off with bar on.
                preferencesDevelopment.SetShowMenu(!preferencesDevelopment.GetShowMenu());
                preferencesDevelopment.SetShowUseCloudBar(!preferencesDevelopment.GetShowUseCloudBar());

                modeNotification = preferencesDevelopment.GetShowMenu() ? "DEVELOPMENT MODE ENABLED" : "DEVELOPMENT MODE disabled";
                developmentItem.Visibility = preferencesDevelopment.GetShowMenu() ? Visibility.Visible : Visibility.Collapsed;

                // Leaving development mode also clears always-use-cloud; entering it does not set
                // that flag.
                if (!preferencesDevelopment.GetShowMenu())
                {
                    preferencesDevelopment.SetAlwaysUseCloud(false);
                }

                preferencesDevelopment.ControlCloudBar();

                // Opening the popup raises Opened, which reads modeNotification, so the text must
                // be set first; Save then also calls development.Save.
                myPopup.IsOpen = true;
                Preferences.Save();
                mouse_counter = 0;
            }
        }

        private void myPopup_Opened(Object sender, EventArgs e)
        {
            StartCloseTimer();
            myPopup.IsOpen = true;
            popupText.Text = modeNotification;
        }

        private void StartCloseTimer()
        {
            // A new timer is created for each opening and closes the popup after three seconds.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Tick += new EventHandler(TimerTick);
            timer.Start();
        }

        private void TimerTick(Object sender, EventArgs e)
        {
            System.Windows.Threading.DispatcherTimer timer =
                (System.Windows.Threading.DispatcherTimer)sender;

            // Stopping and unhooking makes the timer one-shot; without this it would tick and
            // close the popup every three seconds.
            timer.Stop();
            timer.Tick -= new EventHandler(TimerTick);

            myPopup.IsOpen = false;
        }
    }
}
