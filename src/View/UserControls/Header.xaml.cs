/*
 * Exposes HeaderText as a bindable dependency property. Until a value is set, it reads "Default
 * Header Text" rather than an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace ViSTATION.View.UserControls
{
    /// <summary>
    /// Interaction logic for Header.xaml
    /// </summary>
    public partial class Header : UserControl
    {
        public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register("HeaderText", typeof(string), typeof(Header),
        new PropertyMetadata("Default Header Text"));

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        public Header()
        {
            InitializeComponent();
        }
    }
}
