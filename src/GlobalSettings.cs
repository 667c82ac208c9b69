using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace HomeMedia_Main
{
    public static class GlobalSettings
    {
        #region Folders

        /// <summary>
        /// Folder of the settings files (paths.xml, ignorelist.xml) and the error log
        /// </summary>
        public static readonly string INFO_FOLDER = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "info");

        /// <summary>
        /// Default folder of the databases
        /// </summary>
        public static readonly string DATABASE_FOLDER = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "database");

        /// <summary>
        /// Default folder of the thumbnails
        /// </summary>
        public static readonly string THUMBS_FOLDER = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "thumbs");

        #endregion

        /// <summary>
        /// Version of the library, sent with the update check
        /// </summary>
        public static readonly string VERSION = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Writes 'info\ignorelist.xml' with the folder names and file name parts that the movie file name parser ignores
        /// </summary>
        public static void CreateDefaultIgnoreList()
        {
            string[] folders = { "CD/number/", "DVD/number/", "Disc /number/", "Disc/number/", "VIDEO_TS", "BDMV" };
            string[] files = { "CD/number/", "DVD/number/", "720p", "1080p", "DVDRip", "BDRip", "BRRip", "BluRay", "HDTV", "XviD", "DivX", "x264", "AC3", "DTS" };

            if (!Directory.Exists(INFO_FOLDER))
            {
                Directory.CreateDirectory(INFO_FOLDER);
            }

            using (XmlTextWriter writer = new XmlTextWriter(INFO_FOLDER + "\\ignorelist.xml", System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("ignorelist");

                foreach (string folder in folders)
                {
                    writer.WriteElementString("folder", folder);
                }

                foreach (string file in files)
                {
                    writer.WriteElementString("file", file);
                }

                writer.WriteEndElement();
                writer.Flush();
            }
        }
    }
}
