/*
 * Binds the control to the current station's data while editing is active, otherwise to a fresh
 * ViStationData. The choice is made once, when the control is created.
 */
using System.Windows;
using System.Windows.Controls;

namespace ViSTATION.View.UserControls
{
    /// <summary>
    /// Interaction logic for RoundedCornerImage.xaml
    /// </summary>
    /// 
    public partial class RoundedCornerImage : UserControl
    {
        private Preference.ViStationData viStationData = Preferences.Edit_Active == true ? Preferences.CurrentVistation.get() : new Preference.ViStationData();
        public RoundedCornerImage()
        {
            InitializeComponent();
            DataContext = viStationData;
        }
    }
}
