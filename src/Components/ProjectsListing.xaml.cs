/*
 * Shows the stored station list and turns clicks into navigation. A click on an item makes that
 * station current and opens the home view. An item's edit button makes it current, turns on edit
 * mode and opens the edit view. Both handlers do nothing when the application's main window is not
 * a MainWindow.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViSTATION.View.UserControls;
using ViSTATION.Preference;


namespace ViSTATION.Components
{
    /// <summary>
    /// Interaction logic for ProjectsListing.xaml
    /// </summary>
    public partial class ProjectsListing : UserControl
    {
        public ObservableCollection<ViStationData> list { get; set; }
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public ProjectsListing()
        {
            InitializeComponent();

            list = Preferences.getVistationList();
            // Set after list is filled, so the bindings first evaluate against the loaded
            // collection.
            this.DataContext = this;
        }

        //Item Mouse Down
        private void Item_MouseDown(object sender, MouseButtonEventArgs e)

        {

            // The sender is the Border that wraps each CustomProject in the item template; its id
            // label holds a boxed int.
            int id = (int)((sender as Border).Child as CustomProject).id.Content;

            if(mainWindow != null)

            {

                Preferences.CurrentVistation.initialize(id);

                mainWindow.LoadView(MainWindow.Menu.Home);

            }

        }


        private void CustomProject_EditButtonClick(object sender, RoutedEventArgs e)

        {

            // The button's DataContext is the ViStationData item it was templated for, so its ID
            // identifies the row whose button was pressed.
            int vistationId = ((e.Source as Button).DataContext as ViStationData).ID;

            if (mainWindow != null)

            {

                Preferences.CurrentVistation.initialize(vistationId);

                // Set before LoadView, so the flag is already on when the edit view is loaded.
                Preferences.Edit_Active = true;

                mainWindow.LoadView(MainWindow.Menu.Edit);
            }

        }
    }
}
