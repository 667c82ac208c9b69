/*
 * Checks the shared file helpers and the sorted collection. Each fact builds its own temp folder
 * or collection. FileUtil.AddFilesTo is expected to append the matching files of a whole folder
 * tree to an existing list, and to log rather than throw when the folder is missing.
 * DeleteTempFile is expected to remove a file from GetTempFileName, to leave a file elsewhere in
 * place while still returning true, and to return false for an empty path.
 * SortedObservableCollection is expected to insert each item at its sorted index and to raise
 * Reset whenever it is re-sorted.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using HomeMedia_Main.Common_Files;
using Xunit;

namespace HomeMedia_Main.Tests
{
    public class CommonFilesTests
    {
        [Fact]
        public void FilesOfAFolderTreeAreCollected()
        {
            // A fresh GUID in the name keeps this run from sharing a folder with other or earlier
            // runs.
            string root = Path.Combine(Path.GetTempPath(), "addfiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Alien", "CD1"));
            Directory.CreateDirectory(Path.Combine(root, "Heat"));
            // Only the three .avi files should match: the .txt and .jpg prove that the pattern
            // filters, and CD1 proves that the search enters nested folders.
            foreach (string file in new[] { "top.avi", "top.txt", "Alien/CD1/alien.avi", "Alien/cover.jpg", "Heat/heat.avi" })
                File.WriteAllText(Path.Combine(root, file), "");

            StringCollection files = new StringCollection { "/already/there.avi" };
            FileUtil.AddFilesTo(root, "*.avi", ref files);

            // Paths are cut to root-relative form and sorted ordinally, so the check does not
            // depend on the order the file system returns. The seed entry comes first because '/'
            // sorts before letters.
            Assert.Equal(new[] { "/already/there.avi", "Alien/CD1/alien.avi", "Heat/heat.avi", "top.avi" },
                files.Cast<string>().Select(f => f.StartsWith(root) ? f.Substring(root.Length + 1) : f).OrderBy(f => f, StringComparer.Ordinal));
            Directory.Delete(root, true);
        }

        [Fact]
        public void AMissingFolderLeavesTheFilesAndIsLogged()
        {
            string missing = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N"));
            StringCollection files = new StringCollection { "/already/there.avi" };

            FileUtil.AddFilesTo(missing, "*.mkv", ref files);

            Assert.Equal(new[] { "/already/there.avi" }, files.Cast<string>());
            // The error log in INFO_FOLDER is shared across facts, so the check looks only for
            // this message and this folder, not for the whole file.
            string log = File.ReadAllText(Path.Combine(GlobalSettings.INFO_FOLDER, "error.log"));
            Assert.Contains("FileUtil.AddFilesTo(p, e, f); An error occurred while trying to get files with extension '*.mkv'", log);
            Assert.Contains(missing, log);
        }

        [Fact]
        public void OnlyTempFilesAreDeleted()
        {
            string temp = FileUtil.GetTempFileName();
            Assert.True(File.Exists(temp));
            Assert.True(FileUtil.DeleteTempFile(temp));
            Assert.False(File.Exists(temp));

            // A file outside the temp folder is left in place, yet the call still reports true.
            string kept = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "kept.tmp");
            File.WriteAllText(kept, "");
            Assert.True(FileUtil.DeleteTempFile(kept));
            Assert.True(File.Exists(kept));
            File.Delete(kept);

            // An empty path gives false.
            Assert.False(FileUtil.DeleteTempFile(""));
        }

        [Fact]
        public void ItemsAreInsertedInOrder()
        {
            var collection = new SortedObservableCollection<int>();
            var added = new List<Tuple<int, int>>();
            // Records each added item together with the index it was inserted at, so the fact sees
            // where each item landed and not only the final order.
            collection.CollectionChanged += (s, e) => added.Add(Tuple.Create((int)e.NewItems[0], e.NewStartingIndex));

            foreach (int i in new[] { 5, 1, 3, 9, 3 })
                collection.Add(i);

            Assert.Equal(new[] { 1, 3, 3, 5, 9 }, collection);
            // Trace: 5 goes to index 0 of the empty list and 1 goes before it at 0. The first 3
            // goes between them at 1, and 9 goes after all three at 3. The second 3 goes to 2,
            // after the existing 3 and before 5.
            Assert.Equal(new[] { Tuple.Create(5, 0), Tuple.Create(1, 0), Tuple.Create(3, 1), Tuple.Create(9, 3), Tuple.Create(3, 2) }, added);
        }

        [Fact]
        public void SortReordersAndNotifiesAReset()
        {
            // The list given to the constructor comes out sorted, before any handler is attached.
            var collection = new SortedObservableCollection<string>(new List<string> { "c", "a", "b" });
            Assert.Equal(new[] { "a", "b", "c" }, collection);
            var actions = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (s, e) => actions.Add(e.Action);

            collection.Sort();
            Assert.Equal(new[] { "a", "b", "c" }, collection);
            collection.Sort(Comparer<string>.Create((x, y) => string.CompareOrdinal(y, x)));
            Assert.Equal(new[] { "c", "b", "a" }, collection);
            // Each Sort call raises one Reset, including the first call, which leaves the order
            // unchanged.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset }, actions.ToArray());
        }
    }
}
