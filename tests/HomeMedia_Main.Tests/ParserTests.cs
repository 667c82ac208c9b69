/*
 * Checks how movie and episode paths are parsed into titles, season and episode numbers, and how
 * path objects compare. The parsers read their switches from Settings.Default, and the tests
 * change those switches. xUnit builds a new instance for each test, so the fields capture the
 * settings before the test body runs, and Dispose writes them back afterwards. Both helpers call
 * Parse before any parsed value is read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using HomeMedia_Main.Movie_Files;
using HomeMedia_Main.Properties;
using HomeMedia_Main.Series_Files;
using Xunit;

namespace HomeMedia_Main.Tests
{
    public class ParserTests : IDisposable
    {
        private readonly bool folderIsMovieTitle = Settings.Default.FOLDER_IS_MOVIETITLE;
        private readonly bool builtInRegex = Settings.Default.BUILT_IN_REGEX;
        private readonly StringCollection episodeRegex = Settings.Default.EPISODE_REGEX;

        public void Dispose()
        {
            Settings.Default.FOLDER_IS_MOVIETITLE = folderIsMovieTitle;
            Settings.Default.BUILT_IN_REGEX = builtInRegex;
            // Restoring the saved reference undoes a test only if the test assigns a new
            // collection, as the user-pattern test does; items added to the saved collection
            // itself would remain.
            Settings.Default.EPISODE_REGEX = episodeRegex;
        }

        private static string ParseMovie(string path)
        {
            var moviePath = new FileModeMoviePath(path);
            moviePath.Parse();
            return moviePath.ParsedMovieTitle;
        }

        private static FileModeEpisodePath ParseEpisode(string path)
        {
            var episodePath = new FileModeEpisodePath(path);
            episodePath.Parse();
            return episodePath;
        }

        [Fact]
        public void MovieFolderNamesSkipTheIgnoredFoldersOfTheDefaultList()
        {
            // Deleting the ignore list makes the first Parse in folder mode write a fresh one,
            // which the following assertion checks. Folder names such as CD1 and VIDEO_TS are then
            // passed over, so the title falls back to the movie's own folder.
            string ignoreList = Path.Combine(GlobalSettings.INFO_FOLDER, "ignorelist.xml");
            if (File.Exists(ignoreList))
                File.Delete(ignoreList);
            Settings.Default.FOLDER_IS_MOVIETITLE = true;

            Assert.Equal("Alien (1979)", ParseMovie("/media/Movies/Alien (1979)/CD1/alien-cd1.avi"));
            Assert.True(File.Exists(ignoreList));
            Assert.Equal("Heat (1995)", ParseMovie("/media/Movies/Heat (1995)/VIDEO_TS/VTS_01_1.VOB"));
            // A file lying directly in the movie folder takes that folder's name too.
            Assert.Equal("Heat (1995)", ParseMovie("/media/Movies/Heat (1995)/heat.avi"));
        }

        [Fact]
        public void MovieFileNamesLoseDotsAndListedTagsAsWholeWords()
        {
            Settings.Default.FOLDER_IS_MOVIETITLE = false;

            // In file-name mode the extension goes, dots become spaces, and tags such as 720p,
            // DVDRip, XviD and CD2 are dropped; divxers stays whole because only whole words are
            // matched.
            Assert.Equal("the matrix 1999", ParseMovie("/media/Movies/the.matrix.1999.720p.mkv"));
            Assert.Equal("Heat 1995", ParseMovie("/media/Movies/Heat.1995.DVDRip.XviD.avi"));
            Assert.Equal("Alien", ParseMovie("/media/Movies/Alien CD2.avi"));
            Assert.Equal("the divxers", ParseMovie("/media/Movies/the.divxers.avi"));
        }

        [Fact]
        public void AnEmptyMoviePathFailsWithoutAnException()
        {
            // The same object is parsed in both modes, and an empty path must set HasParseFailed
            // instead of throwing.
            var moviePath = new FileModeMoviePath("");
            Settings.Default.FOLDER_IS_MOVIETITLE = true;
            moviePath.Parse();
            Assert.True(moviePath.HasParseFailed);
            Settings.Default.FOLDER_IS_MOVIETITLE = false;
            moviePath.Parse();
            Assert.True(moviePath.HasParseFailed);
        }

        [Fact]
        public void EpisodesAreParsedWithTheBuiltInPattern()
        {
            Settings.Default.BUILT_IN_REGEX = true;

            // With BUILT_IN_REGEX on, S01E02 gives season 1 and episode 2, and the episode title
            // is the text after " - " without the extension.
            FileModeEpisodePath episode = ParseEpisode("C:\\Series\\Lost\\Season 1\\Lost S01E02 - Pilot Part 2.avi");
            Assert.False(episode.HasParseFailed);
            Assert.Equal("Lost", episode.ParsedSeriesTitle);
            Assert.Equal(1, episode.ParsedSeason);
            Assert.Equal(2, episode.ParsedEpisode);
            Assert.Equal("Pilot Part 2", episode.ParsedEpisodeTitle);

            // An episode number of 0 is rejected.
            Assert.True(ParseEpisode("C:\\Series\\Lost\\Season 1\\Lost S01E00 - Special.avi").HasParseFailed);
        }

        [Fact]
        public void EpisodesAreParsedWithTheUsersPatterns()
        {
            Settings.Default.BUILT_IN_REGEX = false;
            // With the built-in pattern off, the user patterns are tried. Here <series> takes the
            // folder name, the backslash separates it from the file name, <season>x<episode> reads
            // 1x02 as 1 and 2, and <title> runs up to the dot before the extension that <*> takes.
            Settings.Default.EPISODE_REGEX = new StringCollection { "<series>\\<season>x<episode> - <title>.<*>" };

            FileModeEpisodePath episode = ParseEpisode("C:\\Series\\Firefly\\1x02 - The Train Job.avi");
            Assert.False(episode.HasParseFailed);
            Assert.Equal("Firefly", episode.ParsedSeriesTitle);
            Assert.Equal(1, episode.ParsedSeason);
            Assert.Equal(2, episode.ParsedEpisode);
            Assert.Equal("The Train Job", episode.ParsedEpisodeTitle);
            // A file name without the season-and-episode part matches no pattern and fails.
            Assert.True(ParseEpisode("C:\\Series\\Firefly\\The Train Job.avi").HasParseFailed);

            // With the built-in pattern off and an empty list, even a well-formed name fails.
            Settings.Default.EPISODE_REGEX = new StringCollection();
            Assert.True(ParseEpisode("C:\\Series\\Firefly\\1x02 - The Train Job.avi").HasParseFailed);
        }

        [Fact]
        public void PathsAreEqualIgnoringCase()
        {
            // Equals takes either a path string or another path object and ignores case; any other
            // type, such as an int, gives false.
            Assert.True(new FileModeMoviePath("C:\\Movies\\Alien.avi").Equals("c:\\movies\\alien.AVI"));
            Assert.True(new FileModeMoviePath("C:\\Movies\\Alien.avi").Equals(new FileModeMoviePath("C:\\MOVIES\\alien.avi")));
            Assert.False(new FileModeMoviePath("C:\\Movies\\Alien.avi").Equals(new FileModeMoviePath("C:\\Movies\\Aliens.avi")));
            Assert.True(new FileModeEpisodePath("C:\\Series\\Lost\\1x01.avi").Equals("c:\\series\\lost\\1X01.avi"));
            Assert.True(new FileModeEpisodePath("C:\\Series\\Lost\\1x01.avi").Equals(new FileModeEpisodePath("c:\\SERIES\\lost\\1x01.avi")));
            Assert.False(new FileModeEpisodePath("C:\\Series\\Lost\\1x01.avi").Equals(42));
            // HashSet lookups need GetHashCode to agree with the case-insensitive Equals, so
            // differently cased paths must hash alike.
            Assert.Contains(new FileModeMoviePath("c:\\movies\\alien.AVI"), new HashSet<FileModeMoviePath> { new FileModeMoviePath("C:\\Movies\\Alien.avi") });
            Assert.Contains(new FileModeEpisodePath("c:\\series\\lost\\1X01.avi"), new HashSet<FileModeEpisodePath> { new FileModeEpisodePath("C:\\Series\\Lost\\1x01.avi") });
        }
    }
}
