/*
 * Displays one project item. When its data context becomes station data, it shows that project's
 * picture, and it re-raises its edit button click as EditButtonClick with this control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using static ViSTATION.Util.ConvertImage.ImageConverter;

namespace ViSTATION.View.UserControls
{
    /// <summary>
    /// Interaction logic for CustomProject.xaml
    /// </summary>
    public partial class CustomProject : UserControl
    {
        public CustomProject()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler EditButtonClick;

        /// <summary>
        /// Any ProjectImgBase64 containing "default" selects the bundled default image instead of
        /// being decoded. A data context of another type leaves the image as it was.
        /// </summary>
        private void ItemDesign_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is Preference.ViStationData data)
            {
                if (data.Info.ProjectImgBase64.Contains("default"))
                {
                    this.mProjectImage.ImageSource = new BitmapImage(ResourceAccessor.Get("../../Resources/default_vistation_image.jpg"));
                }
                else
                {
                    this.mProjectImage.ImageSource = loadImage(data.Info.ProjectImgBase64);
                }
            }
        }

        private void edit_Click(object sender, RoutedEventArgs e)
        {
            EditButtonClick?.Invoke(this, e);
        }
    }
}
