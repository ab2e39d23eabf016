/*
 * Shows a warning text and turns the Yes and No clicks into the YesIsClicked and NoIsClicked
 * events. It does not close or hide itself, so subscribers decide what each answer does.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ViSTATION.View.Dialogs
{
    /// <summary>
    /// Interaction logic for WarnDialog.xaml
    /// </summary>
    public partial class WarnDialog : UserControl
    {
        public event Action YesIsClicked;
        public event Action NoIsClicked;
        public WarnDialog()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty WarnTextProperty =
            DependencyProperty.Register("WarnText", typeof(string), typeof(WarnDialog),
            new PropertyMetadata(string.Empty));
        public string WarnText
        {
            get { return (string)GetValue(WarnTextProperty); }
            set { SetValue(WarnTextProperty, value); }
        }
        /// <summary>
        /// With no subscriber, the click does nothing.
        /// </summary>
        public void No_Click(object sender, RoutedEventArgs e)
        {
            NoIsClicked?.Invoke();
        }

        public void Yes_Click(object sender, RoutedEventArgs e)
        {
            YesIsClicked?.Invoke();
        }
    }
}
