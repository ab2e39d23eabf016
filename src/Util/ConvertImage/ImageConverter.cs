using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
namespace ViSTATION.Util.ConvertImage
{
    public class ImageConverter
    {

        /// <summary>
        /// Decodes base64 into a frozen-ready BitmapImage; invalid base64 throws FormatException to
        /// the caller.
        /// </summary>
        public static BitmapImage loadImage(string input)

        {

            byte[] bytes = System.Convert.FromBase64String(input);

            BitmapImage image = new BitmapImage();

            using (var stream = new MemoryStream(bytes))

            {

                image.BeginInit();

                image.StreamSource = stream;

                // OnLoad decodes the whole image during EndInit, which is what allows the stream
                // to be disposed when the using block ends.
                image.CacheOption = BitmapCacheOption.OnLoad;

                image.EndInit();

            }

            return image;
        }

        /// <summary>
        /// A helper class used to load local resources in a convenient manner.
        /// </summary>
        internal static class ResourceAccessor
        {
            /// <summary> 
            /// Returns an URI for the given path assumed to be within the current assembly. 
            /// Use of this method assumes that the mentioned resource has a Build Action of "Resource". 
            /// </summary> 
            public static Uri Get(string resourcePath)
            {
                return new Uri(string.Format("pack://application:,,,/{0};component/{1}", Assembly.GetExecutingAssembly().GetName().Name, resourcePath));
            }
        }
    }
}
