/*
 * Code-behind for a user control whose five click handlers each open one external page through
 * Utils.OpenWebsite. Each address comes from a Const field named after the site, no state is kept,
 * and every click is independent of the others.
 */
using System.Windows;
using System.Windows.Controls;

namespace ViSTATION.View.UserControls
{
    public partial class ContactMethods : UserControl
    {
        public ContactMethods()
        {
            InitializeComponent();
        }

        private void ButtonWebsiteClick(object sender, RoutedEventArgs e)
        {
            Utils.OpenWebsite(Const.url___find_us_on___website);
        }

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
}
