using System.IO;
using Xunit;

// The databases share info\paths.xml and the settings: run the tests one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HomeMedia_Main.Tests
{
    internal static class TestFolders
    {
        /// <summary>
        /// Removes a database file, so that the next Connect starts on an empty database
        /// </summary>
        public static void DeleteDatabase(string fileName)
        {
            // A missing file is left alone, so calling this twice, or on a fresh folder, does
            // nothing.
            string path = Path.Combine(GlobalSettings.DATABASE_FOLDER, fileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
