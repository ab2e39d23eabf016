/*
 * Exposes two bindable strings, Item and SubItem, both empty by default, as dependency properties
 * that can be set from XAML or data binding. The control has no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ViSTATION.View.UserControls
{
    /// <summary>
    /// Interaction logic for DeviceButton.xaml
    /// </summary>
    public partial class DeviceButton : UserControl
    {
        public static readonly DependencyProperty ItemProperty =
           DependencyProperty.Register("Item", typeof(string), typeof(DeviceButton),
           new PropertyMetadata(""));

        public static readonly DependencyProperty SubItemProperty =
           DependencyProperty.Register("SubItem", typeof(string), typeof(DeviceButton),
           new PropertyMetadata(""));

        public DeviceButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This wrapper only forwards to the dependency property. Bindings set the value directly
        /// and bypass this setter.
        /// </summary>
        public string Item
        {
            get { return (string)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public string SubItem
        {
            get { return (string)GetValue(SubItemProperty); }
            set { SetValue(SubItemProperty, value); }
        }
    }
}
