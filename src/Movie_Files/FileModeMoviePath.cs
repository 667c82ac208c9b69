/*
 * Derives a movie title from a movie file's path, taking either a folder name or the cleaned file
 * name depending on the FOLDER_IS_MOVIETITLE setting. Parse runs the chosen parser and stores the
 * result, which ParsedMovieTitle and HasParseFailed then read. Each parser re-reads the ignore
 * list XML in the info folder on every call: folder entries for folders, file entries for file
 * names. Equality and hashing go by the path alone, compared after lower-casing.
 */
using System;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using HomeMedia_Main.logging;

namespace HomeMedia_Main.Movie_Files
{
    public class FileModeMoviePath
    {
        #region Fields

        string _path;

        string _movieTitle;
        #endregion

        #region Properties

        public string Path
        {
            get { return _path; }
        }

        public string ParsedMovieTitle
        {
            get { return _movieTitle; }
        }

        public bool HasParseFailed
        {
            get { return String.IsNullOrEmpty(_movieTitle); }
        }

        #endregion

        #region Constructors

        public FileModeMoviePath(string path)
        {
            _path = path;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Must be called before ParsedMovieTitle is read, which is null until then. Any exception
        /// from either parser is logged rather than thrown and leaves the title empty, so
        /// HasParseFailed reports true.
        /// </summary>
        public void Parse()
        {
            string parsedMovie = "";
            try
            {
                // If ignorelist does not exist, create it.
                if (!File.Exists(GlobalSettings.INFO_FOLDER + "\\ignorelist.xml"))
                {
                    GlobalSettings.CreateDefaultIgnoreList();
                }

                // If folder is moviename then parse folder.
                if (HomeMedia_Main.Properties.Settings.Default.FOLDER_IS_MOVIETITLE)
                {
                    parsedMovie = ParseFolder();
                }
                else // Else movie is filename, parse filename.
                {
                    parsedMovie = ParseFileName();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("FileModeMoviePath.Parse; An error occurred while trying to parse movie file'", ex);
            }

            _movieTitle = parsedMovie;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Walks up the path from the file's own folder and skips any folder whose whole name is
        /// removed by the ignore patterns. The ignore list only decides whether a folder is
        /// skipped, and the name returned is the folder's original text. Example: C:\Movies\Alien
        /// (1979)\CD1\alien.avi with a folder entry CD/number/ splits into five parts. Index 2
        /// gives CD1, which the pattern CD[0-9]* reduces to nothing. Index 3 then gives Alien
        /// (1979), which survives and is returned.
        /// </summary>
        private string ParseFolder()
        {
            String foldername = "";

            // Split path into array
            string[] split = _path.Split(System.IO.Path.DirectorySeparatorChar);
            int length = split.Length;

            // Start at index-2 in folders.
            int index = 2;

            if (File.Exists(GlobalSettings.INFO_FOLDER + "\\ignorelist.xml"))
            {
                StringCollection ignoreList = new StringCollection();

                // Read list of movie folders to ignore.
                using (XmlReader xmlReader = new XmlTextReader(GlobalSettings.INFO_FOLDER + "\\ignorelist.xml") { XmlResolver = null })
                {
                    try
                    {
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                if (xmlReader.Name.Equals("folder"))
                                {
                                    // Moves from the folder element to its text node so that Value
                                    // holds the entry's text.
                                    xmlReader.Read();
                                    // Escape string inputted by user, so it doesn't cause any
                                    // problems with the regex.
                                    string s = Regex.Escape(xmlReader.Value);

                                    // Replace /number/ with the valid expression [0-9]* so numbers
                                    // will be ignored.
                                    s = Regex.Replace(s, "/number/", @"[0-9]*",
                                    RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

                                    // Add to collection.
                                    ignoreList.Add(s);
                                }
                            }
                        }
                    }
                    catch (XmlException ex)
                    {
                        // A malformed file stops reading here, and the entries collected before
                        // the error are still applied below.
                        ErrorLogger.Log("FileModeMoviePath.ParseFolder(); An error occurred while trying to read 'info\\ignorelist.xml'", ex);
                    }
                    finally
                    {
                        xmlReader.Close();
                    }
                }

                // Loop until foldername is not parsed as empty.
                for (string result = ""; String.IsNullOrEmpty(result.Trim()) && !result.Equals(Directory.GetDirectoryRoot(_path)) && index < length; index++)
                {

                    // The loop runs only while index is below length, so the first part is never
                    // tried and a path of fewer than three parts yields an empty name. If every
                    // folder tried is ignored, the last one tried is still returned.
                    result = foldername = split[length - index];

                    foreach (string ignoreItem in ignoreList)
                    {
                        // Patterns are applied in file order, each to the output of the one
                        // before, so several entries together can empty a folder name.
                        result = Regex.Replace(result, ignoreItem, "", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline).Trim();

                        // Stop when nothing of the folder name is left.
                        if (result.Equals(String.Empty))
                        {
                            // An emptied name keeps the loop condition true, which moves one
                            // folder up.
                            break;
                        }
                    }
                }
            }
            else if (length >= 2)
            {
                foldername = split[length - 2];
            }

            return foldername;
        }

        /// <summary>
        /// Normalises the file name into space-separated words, then cuts out each file entry of
        /// the ignore list as a whole word. Example: The.Matrix.1999.720p.mkv becomes The Matrix
        /// 1999 720p, and an entry 720p then leaves The Matrix.
        /// </summary>
        private string ParseFileName()
        {
            // Only the last extension is dropped, so dots inside the name remain for the next
            // step, which keeps a dot at the end or before whitespace.
            string filename = System.IO.Path.GetFileNameWithoutExtension(_path);

            // Replace all dots, not followed by a whitespace, with a space.
            filename = Regex.Replace(filename, @"\.(?<1>[^\s])", " $1", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline).Trim();

            // Replace all whitespace characters (should not match [ ]) with ' '.         
            filename = Regex.Replace(filename, @"\s*[^\S]", " ", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline).Trim();

            // Read list of movies to ignore.
            if (File.Exists(GlobalSettings.INFO_FOLDER + "\\ignorelist.xml"))
            {

                // Each file entry is applied to filename as soon as it is read, so removals happen
                // in the order the entries appear.
                using (XmlReader xmlReader = new XmlTextReader(GlobalSettings.INFO_FOLDER + "\\ignorelist.xml") { XmlResolver = null })
                {
                    try
                    {
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                if (xmlReader.Name.Equals("file"))
                                {
                                    xmlReader.Read();
                                    // Escape string inputted by user, so it doesn't cause any
                                    // problems with the regex.
                                    string s = Regex.Escape(xmlReader.Value);

                                    // Replace /number/ with the valid expression [0-9]* so numbers
                                    // will be ignored.
                                    s = Regex.Replace(s, "/number/", @"[0-9]*",
                                        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

                                    // Match only whole words.
                                    s = String.Format(@"(\s|^){0}(\s|$)", s);

                                    // Replacing with a space keeps the neighbouring words apart
                                    // when the entry sits between them, and Trim removes that
                                    // space at either end.
                                    filename = Regex.Replace(filename, s, " ", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline).Trim();
                                }
                            }
                        }
                    }
                    catch (XmlException ex)
                    {
                        // On malformed XML, entries already applied stay removed and the partly
                        // filtered name is returned.
                        ErrorLogger.Log("FileModeMoviePath.ParseFileName(); An error occurred while trying to read 'info\\ignorelist.xml'", ex);
                    }
                    finally
                    {
                        xmlReader.Close();
                    }
                }
            }

            return filename;
        }

        #endregion

        #region Object Overrides

        /// <summary>
        /// Accepts a plain path string as well as another instance, comparing lower-cased paths in
        /// both cases.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is string)
            {
                return ((string)other).ToLower().Equals(_path.ToLower());
            }
            else if (other is FileModeMoviePath)
            {
                return ((FileModeMoviePath)other)._path.ToLower().Equals(_path.ToLower());
            }
            return false;
        }

        public override int GetHashCode()
        {
            return _path.ToLower().GetHashCode();
        }

        #endregion
    }
}
