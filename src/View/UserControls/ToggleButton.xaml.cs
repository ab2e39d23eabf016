/*
 * Wraps a bindable IsToggled flag, false by default, and reports each change through both the
 * Toggled event and the virtual OnIsToggledChanged hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ViSTATION.View.UserControls
{
    /// <summary>
    /// Interaction logic for ToggleButton.xaml
    /// </summary>
    public partial class ToggleButton : UserControl
    {
        public ToggleButton()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty IsToggledProperty =
           DependencyProperty.Register("IsToggled", typeof(bool), typeof(ToggleButton),
           new PropertyMetadata(false, OnIsToggledChanged));

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes. The event is raised before the
        /// hook, and the hook receives the new value.
        /// </summary>
        private static void OnIsToggledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ToggleButton)d;
            control.Toggled?.Invoke(control, EventArgs.Empty);
            control.OnIsToggledChanged((bool)e.NewValue);
        }

        public event EventHandler Toggled;

        /// <summary>
        /// Empty here; subclasses override it to react to a change.
        /// </summary>
        protected virtual void OnIsToggledChanged(bool newValue)
        {
        }
    }
}
