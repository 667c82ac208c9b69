/*
 * Static file helpers: collecting files that match a search pattern from a folder tree, creating
 * and deleting temp files, and turning a local or downloaded image into a resized, hidden JPEG.
 * The methods share no state and do not call each other. Failures are logged through ErrorLogger
 * or swallowed, and the caller gets an empty string or false in place of an exception.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using HomeMedia_Main.logging;

namespace HomeMedia_Main.Common_Files
{
  public class FileUtil
  {
    #region Methods for Tree Navigation

    /// <summary>
    /// Adds matches from each immediate subfolder recursively, then matches directly in path. An
    /// exception stops the walk, but files already added stay in the collection.
    /// </summary>
    public static void AddFilesTo(string path, string ext, ref StringCollection files)
    {
      try
      {
        DirectoryInfo d;

        foreach (string s in Directory.GetDirectories(path))
        {
          d = new DirectoryInfo(s);
          // Only direct children are checked for the System flag; System folders deeper down are
          // still searched by AllDirectories.
          if ((d.Attributes & FileAttributes.System) != FileAttributes.System)
          {
            files.AddRange(Directory.GetFiles(s, ext, SearchOption.AllDirectories));
          }
        }
        files.AddRange(Directory.GetFiles(path, ext, SearchOption.TopDirectoryOnly));
      }
      catch (Exception e)
      {
        ErrorLogger.Log(
          String.Format(
            "FileUtil.AddFilesTo(p, e, f); An error occurred while trying to get files with extension '{0}'",
            ext), e);
      }
    }

    #endregion

    public static string GetTempFileName()
    {
      try
      {
        // This creates an empty file on disk, while the fallback below only builds a random name
        // and creates nothing.
        return Path.GetTempFileName();
      }
      catch
      {
        return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      }
    }

    /// <summary>
    /// Returns true even when nothing was deleted because the file is missing or lies outside the
    /// temp folder. It returns false only for a null or empty path or an exception.
    /// </summary>
    public static bool DeleteTempFile(string path)
    {
      try
      {
        if (string.IsNullOrEmpty(path))
        {
          return false;
        }

        var tempDir = Path.GetTempPath();
        var pathDir = Path.GetDirectoryName(path);

        // Trimming the trailing separator makes "C:\Temp\" and "C:\Temp" compare equal; the
        // comparison also ignores case.
        tempDir = Path.GetFullPath(tempDir).TrimEnd(Path.DirectorySeparatorChar);
        pathDir = Path.GetFullPath(pathDir).TrimEnd(Path.DirectorySeparatorChar);

        if (string.Compare(tempDir, pathDir, StringComparison.InvariantCultureIgnoreCase) == 0 && File.Exists(path))
        {
          File.Delete(path);
        }
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Resize an image and save it to a file.
    /// </summary>
    /// <param name="destination">The directory to save the file to.</param>
    /// <param name="source">The source image.</param>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="maxWidth">The maximum width.</param>
    /// <param name="maxHeight">The maximum height.</param>
    /// <returns>The full path to the new file.</returns>
    public static string ResizeAndSaveImage(string destination, string source, string fileName, int maxWidth, int maxHeight)
    {
      MemoryStream memoryStream = null;
      FileStream fileStream = null;
      string path = Path.Combine(destination, fileName);
      bool hasError = false;

      try
      {
        try
        {
          if (string.IsNullOrEmpty(source))
          {
            return string.Empty;
          }

          // URLs are downloaded through HtmlUtil; any other source is read fully into memory as a
          // local file.
          if (source.StartsWith("http://") || source.StartsWith("https://"))
          {
            memoryStream = HtmlUtil.DownloadCover(source);

            if (memoryStream == null)
            {
              return string.Empty;
            }
          }
          else
          {
            if (!File.Exists(source))
            {
              return string.Empty;
            }

            memoryStream = new MemoryStream(File.ReadAllBytes(source));
          }

          var bi = new BitmapImage();

          bi.BeginInit();
          bi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;

          if (memoryStream != null)
          {
            bi.StreamSource = memoryStream;
          }
          else
          {
            bi.UriSource = new Uri(source);
          }

          // When only one of these is set, WPF keeps the aspect ratio; when both are set, the
          // image is scaled to exactly that size.
          if (maxWidth > 0)
          {
            bi.DecodePixelWidth = maxWidth;
          }

          if (maxHeight > 0)
          {
            bi.DecodePixelHeight = maxHeight;
          }

          bi.EndInit();
          // Freezing makes the decoded bitmap read-only so the encoder can use it.
          bi.Freeze();

          var bitmapFrame = BitmapFrame.Create(bi);
          bitmapFrame.Freeze();

          if (!Directory.Exists(destination))
          {
            Directory.CreateDirectory(destination);
          }

          // The old file must go first, because FileMode.Create throws on an existing hidden file,
          // and the output is marked hidden below.
          File.Delete(path);

          fileStream = new FileStream(path, FileMode.Create);

          var encoder = new JpegBitmapEncoder { Frames = { bitmapFrame }, QualityLevel = 60 };

          encoder.Save(fileStream);

          fileStream.Close();
          File.SetAttributes(path, FileAttributes.Hidden);
          bi = null;
        }
        catch (Exception ex)
        {
          ErrorLogger.Log(
            String.Format(
              "FileUtil.ResizeAndSaveImage(d, s, f, m); An error occurred while trying to create the image thumb (source={0}; destination={1})",
              source, path), ex);
          hasError = true;
        }
      }
      finally
      {
        // This runs for the early returns as well, so both streams are released on every path.
        if (fileStream != null)
        {
          fileStream.Close();
          fileStream.Dispose();
        }

        if (memoryStream != null)
        {
          memoryStream.Close();
          memoryStream.Dispose();
        }
      }

      // After a failure, a partly written file is removed. Errors during that cleanup are ignored,
      // and the caller gets an empty string.
      if (hasError)
      {
        try
        {
          if (Directory.Exists(destination))
          {
            File.Delete(path);
          }
        }
        catch
        {
        }

        return string.Empty;
      }

      return path;
    }
  }
}
