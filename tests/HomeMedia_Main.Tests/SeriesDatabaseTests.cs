/*
 * Exercises SeriesDatabase against a real SQLite file. xUnit builds a new instance per test, so
 * the constructor deletes SeriesDatabase.db3 and connects to an empty database, and Dispose
 * disconnects. Insert fills a series with seasons and episodes, and Watched flattens their watched
 * flags into one array. With these the tests check reading, saving, the watched flag moving
 * through the tree, cascading deletes, the stored previous time and importing from a second SQLite
 * database. OpenHandles relies on Linux's /proc.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using HomeMedia_Main.Series_Files;
using HomeMedia_Main.Series_Files.DatabaseObjects;
using Xunit;

namespace HomeMedia_Main.Tests
{
    public class SeriesDatabaseTests : IDisposable
    {
        private readonly SeriesDatabase db = new SeriesDatabase();

        public SeriesDatabaseTests()
        {
            TestFolders.DeleteDatabase("SeriesDatabase.db3");
            db.Connect();
        }

        public void Dispose()
        {
            db.Disconnect();
        }

        /// <summary>
        /// Builds one series with one season per entry of episodesPerSeason, each entry giving that
        /// season's episode count. Season ids are seriesId * 10 + s and episode ids are seasonId *
        /// 10 + e. For example, Insert(10, "Lost", 2, 1) makes seasons 101 and 102 and episodes
        /// 1011, 1012 and 1021; episode 1012 sits at C:\Series\Lost\Season 1\Lost S01E02.avi. The
        /// local id -1 is replaced by the database, as the read-back test's Id &gt; 0 shows.
        /// </summary>
        private void Insert(int seriesId, string title, params int[] episodesPerSeason)
        {
            db.InsertSeries(new Series(-1, title, new ObservableCollection<Season>()) { OnlineId = seriesId, Plot = title + " plot" });
            for (int s = 1; s <= episodesPerSeason.Length; s++)
            {
                int seasonId = seriesId * 10 + s;
                db.InsertSeason(new Season(-1, s, new ObservableCollection<Episode>()) { OnlineId = seasonId, SeriesId = seriesId });
                for (int e = 1; e <= episodesPerSeason[s - 1]; e++)
                {
                    string path = string.Format("C:\\Series\\{0}\\Season {1}\\{0} S0{1}E0{2}.avi", title, s, e);
                    db.InsertEpisode(new Episode(-1, "Episode " + e, e, path) { OnlineId = seasonId * 10 + e, SeasonId = seasonId }, seriesId);
                }
            }
        }

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>
        /// Counts the process's open descriptors whose link target ends with the file name.
        /// readlink writes no terminating zero, so only the returned length is decoded from the
        /// shared buffer. A failed call returns -1, which the length check skips.
        /// </summary>
        private static int OpenHandles(string fileName)
        {
            var buffer = new byte[4096];
            return Directory.GetFiles("/proc/self/fd").Count(fd =>
            {
                int length = readlink(fd, buffer, buffer.Length);
                return length > 0 && Encoding.UTF8.GetString(buffer, 0, length).EndsWith(fileName);
            });
        }

        /// <summary>
        /// Orders the flags as the series, then each season in turn, then every episode season by
        /// season. For Insert(10, "Lost", 2, 1) that is series, 101, 102, 1011, 1012, 1021.
        /// </summary>
        private bool[] Watched(int seriesId)
        {
            Series series = db.GetSeries(seriesId);
            return new[] { series.Watched }
                .Concat(series.Seasons.Select(s => s.Watched))
                .Concat(series.Seasons.SelectMany(s => s.Episodes).Select(e => e.Watched)).ToArray();
        }

        [Fact]
        public void ConnectAndDisconnect()
        {
            Assert.True(db.IsConnected);
            Assert.True(File.Exists(Path.Combine(GlobalSettings.DATABASE_FOLDER, "SeriesDatabase.db3")));
            // A second Connect on an open database is accepted, and one Disconnect must still
            // close the file, leaving no descriptor on it.
            db.Connect();
            db.Disconnect();
            Assert.False(db.IsConnected);
            Assert.Equal(0, OpenHandles("SeriesDatabase.db3"));
        }

        [Fact]
        public void InsertedSeriesAreReadBack()
        {
            Insert(10, "Lost", 2, 1);
            Insert(20, "Firefly", 1);

            Series lost = db.GetSeries(10);
            Assert.True(lost.Id > 0);
            Assert.Equal("Lost", lost.Title);
            Assert.Equal("Lost plot", lost.Plot);
            Assert.Equal(new[] { 1, 2 }, lost.Seasons.Select(s => s.Number));
            Assert.Equal(new[] { "Episode 1", "Episode 2" }, lost.Seasons[0].Episodes.Select(e => e.Title));
            Assert.Equal("Lost", db.GetSeriesOfSeason(102).Title);

            // Series come back sorted by title. With true, each series carries a Count: 1 for
            // Firefly and 2 for Lost, matching their numbers of seasons. A second argument of true
            // returns nothing while no series is watched.
            Assert.Equal(new[] { "Firefly", "Lost" }, db.GetSeries(false).Select(s => s.Title));
            Assert.Equal(new[] { 1, 2 }, db.GetSeries(true).Select(s => s.Count));
            Assert.Equal(2, db.GetSeries(false, false).Count);
            Assert.Empty(db.GetSeries(true, true));

            Season season = db.GetSeason(101);
            Assert.Equal(10, season.SeriesId);
            Assert.Equal(2, season.Episodes.Count);
            // Passing true yields null here while season 101 is unwatched.
            Assert.Null(db.GetSeason(101, true));
            // The counts 2 and 1 are the episodes of seasons 101 and 102; with false the episodes
            // themselves are loaded.
            Assert.Equal(new[] { 2, 1 }, db.GetSeasonsFor(true, 10).Select(s => s.Count));
            Assert.Equal(new[] { 2, 1 }, db.GetSeasonsFor(false, 10).Select(s => s.Episodes.Count));
            Assert.Equal(2, db.GetSeasonsFor(false, 10, false).Count);

            Episode episode = db.GetEpisode(1012);
            Assert.Equal("Episode 2", episode.Title);
            Assert.Equal(2, episode.Number);
            Assert.Equal(101, episode.SeasonId);
            Assert.Equal("C:\\Series\\Lost\\Season 1\\Lost S01E02.avi", episode.Path);
            Assert.Equal(new[] { 1011, 1012 }, db.GetEpisodesFor(101).Select(e => e.OnlineId));
            Assert.Empty(db.GetEpisodesFor(101, true));
            // The four files are Lost's three and Firefly's one, and Firefly's file is listed
            // first.
            Assert.Equal(4, db.GetAllEpisodeFiles().Count);
            Assert.Equal("C:\\Series\\Firefly\\Season 1\\Firefly S01E01.avi", db.GetAllEpisodeFiles()[0].Path);

            Assert.True(db.IsSeriesInDatabase(20));
            Assert.False(db.IsSeriesInDatabase(30));
            Assert.True(db.IsSeasonInDatabase(102));
            Assert.False(db.IsSeasonInDatabase(103));
            Assert.True(db.IsEpisodeInDB(1021));
            Assert.False(db.IsEpisodeInDB(1022));
            // A path lookup needs the exact stored path, so Season_2 in place of Season 2 is not
            // found.
            Assert.True(db.IsEpisodeInDB("C:\\Series\\Lost\\Season 2\\Lost S02E01.avi"));
            Assert.False(db.IsEpisodeInDB("C:\\Series\\Lost\\Season 2\\Lost S02E02.avi"));
            Assert.False(db.IsEpisodeInDB("C:\\Series\\Lost\\Season_2\\Lost S02E01.avi"));
        }

        [Fact]
        public void SavingChangesWhatItSays()
        {
            Insert(10, "Lost", 2);

            Series series = db.GetSeries(10);
            series.Title = "Lost (2004)";
            series.Plot = "Survivors";
            db.SaveSeries(series, false, null, null, null);
            Assert.Equal("Lost (2004)", db.GetSeries(10).Title);
            Assert.Equal("Survivors", db.GetSeries(10).Plot);

            Season season = db.GetSeason(101);
            season.Number = 5;
            // Saving the season with true also marks every episode of it watched.
            db.SaveSeason(season, true, null);
            Assert.Equal(5, db.GetSeason(101).Number);
            Assert.True(db.GetEpisodesFor(101).All(e => e.Watched));

            Episode episode = db.GetEpisode(1011);
            episode.Title = "Pilot";
            episode.Plot = "The crash";
            episode.Number = 7;
            episode.Path = "C:\\Series\\Lost\\pilot.avi";
            // Saving with false clears the watched mark that the season save set, and the season
            // turns unwatched again.
            db.SaveEpisode(episode, false, null);
            Episode read = db.GetEpisode(1011);
            Assert.Equal(new object[] { "Pilot", "The crash", 7, "C:\\Series\\Lost\\pilot.avi", false },
                new object[] { read.Title, read.Plot, read.Number, read.Path, read.Watched });
            Assert.False(db.GetSeason(101).Watched);
        }

        [Fact]
        public void WatchedMarksMoveUpAndDownTheTree()
        {
            Insert(10, "Lost", 2, 1);

            // Marking 1011 changes only that episode. Adding 1012 completes season 101, which
            // turns watched, while season 102 keeps the series unwatched. Marking season 102
            // completes everything. Unmarking 1021 then unwatches its season and the series but
            // leaves season 101 watched.
            db.MarkEpisodeWatched(1011, true);
            Assert.Equal(new[] { false, false, false, true, false, false }, Watched(10));
            db.MarkEpisodeWatched(1012, true);
            Assert.Equal(new[] { false, true, false, true, true, false }, Watched(10));
            db.MarkSeasonWatched(102, true, true);
            Assert.Equal(new[] { true, true, true, true, true, true }, Watched(10));
            db.MarkEpisodeWatched(1021, false);
            Assert.Equal(new[] { false, true, false, true, true, false }, Watched(10));

            // The first call marks the whole tree, so the series comes back from GetSeries(false,
            // true). The second call clears only the series' own flag, and seasons and episodes
            // stay watched.
            db.MarkSeriesWatched(10, true, true);
            Assert.True(Watched(10).All(w => w));
            Assert.Equal("Lost", Assert.Single(db.GetSeries(false, true)).Title);
            db.MarkSeriesWatched(10, false, false);
            Assert.Equal(new[] { false, true, true, true, true, true }, Watched(10));

            // a watched episode or season inserted beside unwatched ones leaves their season and series unwatched
            Insert(20, "Firefly", 1);
            db.InsertEpisode(new Episode(-1, "Episode 2", 2, "C:\\Series\\Firefly\\1x02.avi") { OnlineId = 2012, SeasonId = 201, Watched = true }, 20);
            db.InsertSeason(new Season(-1, 2, new ObservableCollection<Episode>()) { OnlineId = 202, SeriesId = 20, Watched = true });
            // Series 20 reads as unwatched series, unwatched season 201, watched season 202,
            // unwatched episode 2011 and watched episode 2012.
            Assert.Equal(new[] { false, false, true, false, true }, Watched(20));
        }

        [Fact]
        public void DeletingCascadesUpAndDown()
        {
            Insert(10, "Lost", 2, 1);
            Insert(20, "Firefly", 1);
            // This leaves 1021 as Lost's only unwatched episode.
            db.MarkSeasonWatched(101, true, true);

            // the last unwatched episode of a series: its season goes and the series becomes watched
            db.DeleteEpisode(1021);
            Assert.False(db.IsSeasonInDatabase(102));
            Assert.True(db.GetSeries(10).Watched);

            int seriesId;
            // An unknown path deletes nothing and returns null.
            Assert.Null(db.DeleteEpisode("C:\\Series\\Lost\\Season_1\\Lost S01E02.avi", out seriesId));
            Assert.True(db.IsEpisodeInDB(1012));
            // A matching path returns the removed episode and sets the id of its series.
            Episode deleted = db.DeleteEpisode("C:\\Series\\Lost\\Season 1\\Lost S01E02.avi", out seriesId);
            Assert.Equal(1012, deleted.OnlineId);
            Assert.Equal(10, seriesId);
            Assert.False(db.IsEpisodeInDB(1012));

            // Deleting the last season also removes its episode 1011 and the now empty series.
            db.DeleteSeason(101, true);
            Assert.False(db.IsEpisodeInDB(1011));
            Assert.False(db.IsSeriesInDatabase(10));

            // Deleting a series takes its seasons and episodes with it, leaving no episode files
            // at all.
            db.DeleteSeries(20, true);
            Assert.False(db.IsSeriesInDatabase(20));
            Assert.False(db.IsSeasonInDatabase(201));
            Assert.Empty(db.GetAllEpisodeFiles());
        }

        [Fact]
        public void PreviousTimeIsStored()
        {
            // The time is kept as a string, and a second call replaces the first value.
            db.SetPreviousTime("1300000000");
            Assert.Equal("1300000000", db.GetPreviousTime());
            db.SetPreviousTime("1400000000");
            Assert.Equal("1400000000", db.GetPreviousTime());
        }

        [Fact]
        public void ImportsAnMpTvSeriesDatabase()
        {
            // A unique temporary folder keeps the source database apart from other runs. The
            // folder is also passed to Import and removed at the end.
            string folder = Path.Combine(Path.GetTempPath(), "mptvseries-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string mpDatabase = Path.Combine(folder, "TVSeriesDatabase4.db3");
            using (var connection = new SQLiteConnection("Data Source=" + mpDatabase))
            {
                connection.Open();
                using (var command = new SQLiteCommand(connection))
                {
                    // Two series with one season each. Lost has three online episodes but only two
                    // local files, and the missing one, Tabula Rasa, is not imported. The imported
                    // season's OnlineId matches online_episodes.SeasonID, 14701, not the text id
                    // of the season table. Pilot (1) and Serenity are watched; Pilot (2) is not.
                    command.CommandText =
                        "CREATE TABLE online_series (ID INTEGER, Pretty_Name TEXT, Summary TEXT, UnwatchedItems INTEGER, CurrentBannerFileName TEXT, PosterBannerFileName TEXT, EpisodeCount INTEGER, lastupdated TEXT);" +
                        "CREATE TABLE season (ID TEXT, SeriesID INTEGER, SeasonIndex INTEGER, UnwatchedItems INTEGER, CurrentBannerFileName TEXT);" +
                        "CREATE TABLE online_episodes (EpisodeID INTEGER, SeriesID INTEGER, SeasonID INTEGER, SeasonIndex INTEGER, EpisodeIndex INTEGER, EpisodeName TEXT, Summary TEXT, Watched INTEGER, thumbFilename TEXT, lastupdated TEXT);" +
                        "CREATE TABLE local_episodes (EpisodeFilename TEXT, SeriesID INTEGER, SeasonIndex INTEGER, EpisodeIndex INTEGER);" +
                        "INSERT INTO online_series VALUES (73739, 'Lost', 'Survivors', 1, '', '', 2, '1300000500'), (78874, 'Firefly', 'Space', 0, '', '', 1, '1200000000');" +
                        "INSERT INTO season VALUES ('73739_1', 73739, 1, 1, ''), ('78874_1', 78874, 1, 0, '');" +
                        "INSERT INTO online_episodes VALUES " +
                        "(127131, 73739, 14701, 1, 1, 'Pilot (1)', 'Crash', 1, '', '1300000000'), (127132, 73739, 14701, 1, 2, 'Pilot (2)', 'Island', 0, '', '1300000100'), " +
                        "(127133, 73739, 14701, 1, 3, 'Tabula Rasa', 'Kate', 0, '', '1300000200'), (297989, 78874, 8421, 1, 1, 'Serenity', 'Mal', 1, '', '1300000300');" +
                        "INSERT INTO local_episodes VALUES ('/tv/Lost/1x01.avi', 73739, 1, 1), ('/tv/Lost/1x02.avi', 73739, 1, 2), ('/tv/Firefly/1x01.avi', 78874, 1, 1);";
                    command.ExecuteNonQuery();
                }
            }
            // Clearing the pools closes any pooled connection, so the file is released before
            // Import opens it.
            SQLiteConnection.ClearAllPools();

            // The count, 3, matches the rows of local_episodes.
            int count = db.GetCountOfImportSeries(mpDatabase);
            var progress = new List<int>();
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            // Reports may arrive on other threads and after Import returns, hence the lock here
            // and the wait for three reports below.
            worker.ProgressChanged += (s, e) => { lock (progress) progress.Add(e.ProgressPercentage); };

            Assert.True(db.Import(worker, mpDatabase, folder));

            Assert.Equal(new[] { "Firefly", "Lost" }, db.GetSeries(false).Select(s => s.Title));
            Series lost = db.GetSeries(73739);
            Assert.Equal("Survivors", lost.Plot);
            Season season = Assert.Single(lost.Seasons);
            Assert.Equal(14701, season.OnlineId);
            Assert.Equal(1, season.Number);
            Assert.Equal(new[] { "Pilot (1)", "Pilot (2)" }, season.Episodes.Select(e => e.Title));
            Assert.Equal(new[] { "/tv/Lost/1x01.avi", "/tv/Lost/1x02.avi" }, season.Episodes.Select(e => e.Path));
            Assert.Equal(new[] { true, false }, season.Episodes.Select(e => e.Watched));
            Assert.False(lost.Watched || season.Watched);
            Series firefly = db.GetSeries(78874);
            Assert.True(firefly.Watched && Assert.Single(firefly.Seasons).Watched);
            Assert.False(db.IsEpisodeInDB(127133));
            Assert.True(db.GetEpisode(297989).Watched);
            // The stored previous time equals Firefly's lastupdated, the lowest value in
            // online_series.
            Assert.Equal("1200000000", db.GetPreviousTime());

            // one report an imported episode, counted from 0 up to one less than the count of the import
            for (int i = 0; i < 100 && progress.Count < 3; i++)
                System.Threading.Thread.Sleep(20);
            // Arrival order is not relied on, so the reports are sorted before comparing.
            lock (progress)
                Assert.Equal(new[] { 0, 1, 2 }, progress.OrderBy(p => p));
            Assert.Equal(3, count);

            Directory.Delete(folder, true);
        }
    }
}
