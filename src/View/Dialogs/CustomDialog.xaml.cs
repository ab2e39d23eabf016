/*
 * Shows a message set through the DialogText dependency property, which is empty by default, and
 * closes its hosting window when OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace ViSTATION.View.Dialogs
{
    /// <summary>
    /// Interaction logic for CustomDialog.xaml
    /// </summary>
    public partial class CustomDialog : UserControl
    {
        public CustomDialog()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty DialogTextProperty =
            DependencyProperty.Register("DialogText", typeof(string), typeof(CustomDialog),
            new PropertyMetadata(string.Empty));
        public string DialogText
        {
            get { return (string)GetValue(DialogTextProperty); }
            set { SetValue(DialogTextProperty, value); }
        }
        /// <summary>
        /// Closes the whole enclosing window, not just this control, so the dialog has to sit
        /// inside its own window.
        /// </summary>
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            window.Close();
        }
    }
}
