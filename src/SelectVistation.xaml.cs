/*
 * Code-behind for a startup view whose handlers each open one fixed link from Const through
 * Utils.OpenWebsite. The view keeps no state of its own.
 */
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ViSTATION.Preference;
using ViSTATION.Util.http;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Cursors = System.Windows.Input.Cursors;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Panel = System.Windows.Controls.Panel;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace ViSTATION
{
    /// <summary>
    /// Interaction logic for SelectVistation.xaml
    /// </summary>
    /*START OF STARTUP*/

    public partial class SelectVistation : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// There are no fields; besides building the XAML content, the view depends only on the
        /// static links in Const.
        /// </summary>
        public SelectVistation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The website constant has no scheme, so the string passed here differs in form from the
        /// other four links.
        /// </summary>
        private void ButtonWebsiteClick(object sender, RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___website);
        }

        /// <summary>
        /// This handler and the ones below follow the same pattern and neither read nor change any
        /// state, so they can fire repeatedly and in any order.
        /// </summary>
        private void ButtonFacebookClick(object sender, RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___facebook);
        }

        private void ButtonXingClick(object sender, RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___xing);
        }

        private void ButtonLinkedinClick(object sender, RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___linked_in);
        }

        private void ButtonYoutubeClick(object sender, RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___youtube);
        }
    }

    /*END OF STARTUP*/
}
