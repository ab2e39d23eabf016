/*
 * Plain data holder pairing a project name with an IP string; both properties can be set freely.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;

namespace ViSTATION
{
    public class ProjectInfo
    {
        public string Name { get; set; }
        public string Ip { get; set; }

        public ProjectInfo() {}
    }
}
