/*
 * Loads images for WPF bindings from an http or https address or from a local file path, with an
 * optional decode width passed as the converter parameter. Convert hands the bound value's text to
 * GetImageFrom, which can also be called directly. Conversion back is not supported and returns
 * null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using HomeMedia_Main.logging;

namespace HomeMedia_Main.wpf
{
    public class ImageConverter
        : IValueConverter
    {
        public Object Convert(Object value,
                                Type targetType,
                                Object parameter,
                                System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            else
            {
                string path = value.ToString();
                return GetImageFrom(path, parameter as string);
            }
        }

        public Object ConvertBack(Object value,
                                    Type targetType,
                                    Object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Returns null for an empty path, for a local path that does not exist, and for any
        /// exception, which is logged.
        /// </summary>
        public static ImageSource GetImageFrom(string path, string parameter)
        {
            try
            {
                if (!String.IsNullOrEmpty(path))
                {
                    if (path.StartsWith("http://") || path.StartsWith("https://") || File.Exists(path))
                    {
                        MemoryStream stream = null;
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        if (path.StartsWith("http://") || path.StartsWith("https://"))
                        {
                            image.UriSource = new Uri(path);
                        }
                        else
                        {
                            // Reading the bytes up front means no file handle stays open while the
                            // image is in use.
                            byte[] buffer = File.ReadAllBytes(path);
                            stream = new MemoryStream(buffer);
                            image.StreamSource = stream;
                        }
                        image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        // OnLoad decodes the whole image at EndInit, which is what lets the memory
                        // stream be disposed right afterwards.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        int decodeWidth = 0;
                        // A parameter such as 200 decodes the image 200 pixels wide, which uses
                        // less memory. Text that is not a number is ignored and the full size is
                        // used.
                        if (parameter != null && Int32.TryParse(parameter, out decodeWidth))
                        {
                            image.DecodePixelWidth = decodeWidth;
                        }
                        image.EndInit();
                        if (stream != null)
                        {
                            stream.Dispose();
                            stream.Close();
                        }
                        return image;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(String.Format("ImageConverter.GetImageFrom ({0});", path), ex);
                return null;
            }
        }
    }
}
