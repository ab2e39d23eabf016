/*
 * Code-behind for the AddButton user control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ViSTATION.View.UserControls
{
    public partial class AddButton : UserControl
    {
        public AddButton()
        {
            InitializeComponent();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
