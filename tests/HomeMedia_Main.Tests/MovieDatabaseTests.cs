/*
 * Exercises MovieDatabase against a real database file: each fact starts from a deleted
 * MovieDatabase.db3 and a fresh connection, and Dispose disconnects. Most facts store a movie
 * through the Save helper, which builds the movie, its files, one director and its actors from
 * plain strings with -1 ids. SaveMovie then returns the stored movie with real ids. Together the
 * facts pin down how saving, reading, filtering, counting and deleting behave. A movie goes when
 * its last file or its genre goes, and people and genres that no remaining movie uses go with it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using HomeMedia_Main.Common_Files.DatabaseObjects;
using HomeMedia_Main.Movie_Files;
using HomeMedia_Main.Movie_Files.DatabaseObjects;
using Xunit;
using File = HomeMedia_Main.Movie_Files.DatabaseObjects.File;

namespace HomeMedia_Main.Tests
{
    public class MovieDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each fact, so each fact gets its own MovieDatabase
        /// and its own newly created file.
        /// </summary>
        private readonly MovieDatabase db = new MovieDatabase();

        /// <summary>
        /// Deleting the file first makes Connect build the schema and language table anew, so no
        /// rows carry over from an earlier fact.
        /// </summary>
        public MovieDatabaseTests()
        {
            TestFolders.DeleteDatabase("MovieDatabase.db3");
            db.Connect();
        }

        /// <summary>
        /// Facts that disconnect on their own lead to a second Disconnect here.
        /// </summary>
        public void Dispose()
        {
            db.Disconnect();
        }

        /// <summary>
        /// The id -1 marks a new movie, and the files and people built below get -1 too. The movie
        /// takes the database's default language, so it counts under that language in
        /// GetLanguages(true). The rating is always 7.5.
        /// </summary>
        private Movie Save(string title, int year, bool watched, int genreId, string[] paths, string director, string[] actors)
        {
            var movie = new Movie(-1, title, new List<File>(), new List<Person>(), new List<Person>())
            {
                Year = year,
                Watched = watched,
                GenreId = genreId,
                LangId = db.GetDefaultLanguageId(),
                Rating = 7.5
            };
            // The last two arguments are null. The facts read stored ids from the returned movie,
            // not from the one built here.
            return db.SaveMovie(movie, paths.Select(p => new File(-1, p)).ToList(),
                new List<Person> { new Person(-1, director) }, actors.Select(a => new Person(-1, a)).ToList(), null, null);
        }

        [Fact]
        public void ConnectCreatesTheDatabaseAndFillsTheLanguages()
        {
            // Besides opening the database, Connect is expected to write paths.xml under
            // INFO_FOLDER, create the database under DATABASE_FOLDER and fill the language table.
            Assert.True(db.IsConnected);
            Assert.True(System.IO.File.Exists(Path.Combine(GlobalSettings.INFO_FOLDER, "paths.xml")));
            Assert.True(System.IO.File.Exists(Path.Combine(GlobalSettings.DATABASE_FOLDER, "MovieDatabase.db3")));
            Assert.NotEmpty(db.GetLanguages(false));

            db.Disconnect();
            Assert.False(db.IsConnected);
        }

        [Fact]
        public void AThumbsFolderThatCannotBeMadeKeepsTheDatabaseFolder()
        {
            // A plain file named 'file' sits where the thumbs path needs a folder, so creating
            // '<folder>/file/thumbs' cannot succeed.
            string folder = Path.Combine(Path.GetTempPath(), "homemedia-" + Guid.NewGuid().ToString("N"));
            string paths = Path.Combine(GlobalSettings.INFO_FOLDER, "paths.xml");
            Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(Path.Combine(folder, "file"), "");
            // paths.xml is written before Connect so that the database and thumbs folders are
            // taken from it.
            System.IO.File.WriteAllText(paths, string.Format("<paths><database>{0}</database><thumbs>{0}/file/thumbs</thumbs></paths>", folder));
            var custom = new MovieDatabase();
            try
            {
                custom.Connect();
                // Even though the thumbs folder cannot be made, the database lands in the custom
                // folder and paths.xml still names that folder.
                Assert.True(System.IO.File.Exists(Path.Combine(folder, "MovieDatabase.db3")));
                Assert.Contains("<database>" + folder + "</database>", System.IO.File.ReadAllText(paths));
            }
            finally
            {
                custom.Disconnect();
                // Removing paths.xml makes later facts fall back to the default folders.
                System.IO.File.Delete(paths);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SavedMoviesAreReadBackWithTheirFilesAndPeople()
        {
            // AddGenre returns the genre with its stored id, and the two ids are positive and
            // distinct.
            int action = db.AddGenre(new Genre(-1, "Action")).Id;
            int drama = db.AddGenre(new Genre(-1, "Drama")).Id;
            Assert.True(action > 0);
            Assert.NotEqual(action, drama);

            Movie alien = Save("Alien", 1979, false, action, new[] { "/m/alien.avi" }, "Ridley Scott", new[] { "Sigourney Weaver", "Tom Skerritt" });
            Movie blade = Save("Blade Runner", 1982, true, drama, new[] { "/m/blade-cd1.avi", "/m/blade-cd2.avi" }, "Ridley Scott", new[] { "Harrison Ford" });
            Assert.True(alien.Id > 0);
            Assert.NotEqual(alien.Id, blade.Id);

            Movie read = db.GetMovie(blade.Id);
            Assert.Equal("Blade Runner", read.Title);
            Assert.Equal(1982, read.Year);
            Assert.True(read.Watched);
            Assert.Equal(7.5, read.Rating);
            Assert.Equal(drama, read.GenreId);
            // File order is not relied on, hence the sort.
            Assert.Equal(new[] { "/m/blade-cd1.avi", "/m/blade-cd2.avi" }, read.Files.Select(f => f.Path).OrderBy(p => p));
            Assert.Equal("Ridley Scott", Assert.Single(read.Director).Name);
            Assert.Equal("Harrison Ford", Assert.Single(read.Actors).Name);

            // With no arguments, GetMovies returns both movies in this order.
            Assert.Equal(new[] { "Alien", "Blade Runner" }, db.GetMovies().Select(m => m.Title));
            // The overloads take a genre id (-1 for any genre), an optional watched flag and an
            // order such as 'title' or 'year DESC'. With 'year DESC', 1982 comes before 1979.
            Assert.Equal("Alien", Assert.Single(db.GetMovies(action, "title")).Title);
            Assert.Equal(new[] { "Blade Runner", "Alien" }, db.GetMovies(-1, "year DESC").Select(m => m.Title));
            // Watched true keeps only the second movie. The drama genre with watched false finds
            // nothing, because its one movie is watched.
            Assert.Equal("Blade Runner", Assert.Single(db.GetMovies(-1, true, "title")).Title);
            Assert.Empty(db.GetMovies(drama, false, "title"));

            int scott = read.Director[0].Id;
            // The director's name, saved with two movies, is a single person row. Filtering by
            // that id as director finds both movies, and as actor finds none.
            Assert.Equal(2, db.GetMovies(scott, PersonRole.Director, "title").Count);
            Assert.Empty(db.GetMovies(scott, PersonRole.Actor, "title"));
            // Adding watched false leaves only the first movie, which is unwatched.
            Assert.Equal("Alien", Assert.Single(db.GetMovies(scott, PersonRole.Director, false, "title")).Title);

            // an edit dialog hands back its own objects with the stored ids
            db.SaveMovie(read, read.Files.Select(f => new File(f.Id, f.Path)).ToList(), new List<Person> { new Person(scott, "Sir Ridley Scott") },
                read.Actors.Select(a => new Person(a.Id, a.Name)).ToList(), null, null);
            // Saving with the stored ids updates the rows in place: the director is renamed
            // without a second director being added, and the two files are not duplicated.
            read = db.GetMovie(blade.Id);
            Assert.Equal(2, read.Files.Count);
            Assert.Equal("Sir Ridley Scott", Assert.Single(read.Director).Name);
            Assert.Equal("Harrison Ford", Assert.Single(read.Actors).Name);

            // the time of the change is read back whatever time separator the culture uses
            CultureInfo culture = CultureInfo.CurrentCulture;
            // A clone of the invariant culture is made because the invariant culture itself is
            // read-only; the clone writes times with dots, and UpdatedOn must still read back as
            // today.
            var dotted = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            dotted.DateTimeFormat.TimeSeparator = ".";
            CultureInfo.CurrentCulture = dotted;
            try
            {
                Assert.Equal(DateTime.Today, db.GetMovie(Save("Aliens", 1986, false, action, new[] { "/m/aliens.avi" }, "James Cameron", new string[0]).Id).UpdatedOn.Date);
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assertion from leaving the
                // dotted culture on this thread for other facts.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UpdatingWatchedAndRatingClampsTheRating()
        {
            Movie movie = Save("Alien", 1979, false, 1, new[] { "/m/alien.avi" }, "Ridley Scott", new string[0]);

            // SaveMovie(id, watched, rating) updates only those two fields, and 12 is clamped down
            // to 10.
            db.SaveMovie(movie.Id, true, 12.0);
            Movie read = db.GetMovie(movie.Id);
            Assert.True(read.Watched);
            Assert.Equal(10, read.Rating);

            // A null watched flag leaves the stored flag as it was, and -3 is clamped up to 0.
            db.SaveMovie(movie.Id, null, -3.0);
            read = db.GetMovie(movie.Id);
            Assert.True(read.Watched);
            Assert.Equal(0, read.Rating);
        }

        [Fact]
        public void DeletingByPathKeepsAMovieWithAnotherFile()
        {
            int genre = db.AddGenre(new Genre(-1, "Drama")).Id;
            Movie movie = Save("Blade Runner", 1982, false, genre, new[] { "/m/cd1.avi", "/m/cd2.avi" }, "Ridley Scott", new[] { "Harrison Ford" });
            int firstFile = movie.Files.Single(f => f.Path == "/m/cd1.avi").Id;

            int movieId, fileId;
            // Deleting by path reports the owning movie and the file's id through the out values,
            // and the movie keeps its other file.
            db.DeleteMovie("/m/cd1.avi", out movieId, out fileId);
            Assert.Equal(movie.Id, movieId);
            Assert.Equal(firstFile, fileId);
            Assert.Equal("/m/cd2.avi", Assert.Single(db.GetMovie(movie.Id).Files).Path);

            // Removing the last file takes the movie with it, along with its files, its actors and
            // its now unused genre.
            db.DeleteMovie("/m/cd2.avi", out movieId, out fileId);
            Assert.Equal(movie.Id, movieId);
            Assert.Null(db.GetMovie(movie.Id));
            Assert.Empty(db.GetAllFiles());
            Assert.Empty(db.GetPersons(PersonRole.Actor));
            Assert.Null(db.GetGenre(genre));

            // An unknown path deletes nothing and reports -1 for both ids.
            db.DeleteMovie("/m/unknown.avi", out movieId, out fileId);
            Assert.Equal(-1, movieId);
            Assert.Equal(-1, fileId);
        }

        [Fact]
        public void DeletingAMovieRemovesItsFilesPeopleAndUnusedGenre()
        {
            int shared = db.AddGenre(new Genre(-1, "Action")).Id;
            int own = db.AddGenre(new Genre(-1, "Drama")).Id;
            // Two movies share the first genre and an actor, while the third has its own genre and
            // actor, so deleting it shows what is kept and what goes.
            Movie alien = Save("Alien", 1979, false, shared, new[] { "/m/alien.avi" }, "Ridley Scott", new[] { "Sigourney Weaver" });
            Save("Aliens", 1986, false, shared, new[] { "/m/aliens.avi" }, "James Cameron", new[] { "Sigourney Weaver" });
            Movie blade = Save("Blade Runner", 1982, false, own, new[] { "/m/blade.avi" }, "Ridley Scott", new[] { "Harrison Ford" });

            // DeleteMovie by object removes the file, the genre only this movie used and its only
            // actor. The director stays, because another movie still has them.
            db.DeleteMovie(blade);
            Assert.Null(db.GetMovie(blade.Id));
            Assert.Null(db.GetGenre(own));
            Assert.False(db.IsFileInDB(new File(-1, "/m/blade.avi")));
            Assert.DoesNotContain("Harrison Ford", db.GetPersons(PersonRole.Actor).Select(p => p.Name));
            Assert.Contains("Ridley Scott", db.GetPersons(PersonRole.Director).Select(p => p.Name));

            // The shared genre survives through the remaining movie, while the deleted movie's
            // director has no movie left and goes.
            db.DeleteMovie(alien);
            Assert.NotNull(db.GetGenre(shared));
            Assert.Equal(new[] { "James Cameron" }, db.GetPersons(PersonRole.Director).Select(p => p.Name));
        }

        [Fact]
        public void FilesAndPersonsAreListedWithTheirCounts()
        {
            Save("Alien", 1979, true, 1, new[] { "/m/b.avi" }, "Ridley Scott", new[] { "Sigourney Weaver" });
            Save("Aliens", 1986, false, 1, new[] { "/m/a.avi" }, "James Cameron", new[] { "Sigourney Weaver", "Michael Biehn" });

            // GetAllFiles lists a.avi first even though it was saved second.
            Assert.Equal(new[] { "/m/a.avi", "/m/b.avi" }, db.GetAllFiles().Select(f => f.Path));
            Assert.True(db.IsFileInDB(new File(-1, "/m/a.avi")));
            Assert.False(db.IsFileInDB(new File(-1, "/m/c.avi")));
            // '/m_a.avi' must not match '/m/a.avi', so an underscore is not taken as matching any
            // single character.
            Assert.False(db.IsFileInDB(new File(-1, "/m_a.avi")));

            List<Person> actors = db.GetPersons(PersonRole.Actor);
            // Actors come back sorted by name, each with the number of movies they appear in. The
            // actor in both movies counts 2.
            Assert.Equal(new[] { "Michael Biehn", "Sigourney Weaver" }, actors.Select(p => p.Name));
            Assert.Equal(new[] { 1, 2 }, actors.Select(p => p.Count));

            // The watched flag limits both the list and the counts to watched movies, which leaves
            // one actor with count 1.
            List<Person> watched = db.GetPersons(PersonRole.Actor, true);
            Assert.Equal("Sigourney Weaver", Assert.Single(watched).Name);
            Assert.Equal(1, watched[0].Count);
        }

        [Fact]
        public void GenresAreAddedCountedAndDeletedWithTheirMovies()
        {
            Genre action = db.AddGenre(new Genre(-1, "Action"));
            Genre empty = db.AddGenre(new Genre(-1, "Western"));
            Save("Alien", 1979, true, action.Id, new[] { "/m/alien.avi" }, "Ridley Scott", new string[0]);
            Save("Aliens", 1986, false, action.Id, new[] { "/m/aliens.avi" }, "James Cameron", new string[0]);

            Assert.Equal("Action", db.GetGenre(action.Id).Name);
            // Count is the number of movies in the genre.
            Assert.Equal(2, db.GetGenre(action.Id).Count);
            // GetGenres(false) lists every genre, with 0 for unused ones, while true lists only
            // genres that have movies. The second true limits the counts to watched movies, so the
            // count drops from 2 to 1.
            Assert.Equal(new[] { "Action", "Western" }, db.GetGenres(false).Select(g => g.Name));
            Assert.Equal(new[] { 2, 0 }, db.GetGenres(false).Select(g => g.Count));
            Assert.Equal("Action", Assert.Single(db.GetGenres(true)).Name);
            Assert.Equal(1, Assert.Single(db.GetGenres(true, true)).Count);

            // DeleteGenre removes the genre together with its movies, their files and their
            // people, and the unused genre remains.
            db.DeleteGenre(action.Id);
            Assert.Equal(empty.Id, Assert.Single(db.GetGenres(false)).Id);
            Assert.Empty(db.GetMovies());
            Assert.False(db.IsFileInDB(new File(-1, "/m/alien.avi")));
            Assert.Empty(db.GetPersons(PersonRole.Director));
        }

        [Fact]
        public void LanguagesHaveADefaultAndCanBeRecreated()
        {
            // Connect fills the language table, and the default id names one of its rows, which
            // GetLanguage reads back with the same name.
            List<Language> languages = db.GetLanguages(false);
            int defaultId = db.GetDefaultLanguageId();
            Assert.Contains(languages, l => l.Id == defaultId);
            Assert.Equal(languages.First(l => l.Id == defaultId).Name, db.GetLanguage(defaultId).Name);
            // GetLanguages(true) lists only languages that some movie uses, so it is empty before
            // any save.
            Assert.Empty(db.GetLanguages(true));

            Save("Alien", 1979, false, 1, new[] { "/m/alien.avi" }, "Ridley Scott", new string[0]);
            // Save uses the default language, so that language appears with count 1.
            Language used = Assert.Single(db.GetLanguages(true));
            Assert.Equal(defaultId, used.Id);
            Assert.Equal(1, used.Count);

            // RecreateLanguageTable yields the same names, in the same order, as the first fill.
            db.RecreateLanguageTable();
            Assert.Equal(languages.Select(l => l.Name), db.GetLanguages(false).Select(l => l.Name));

            // a culture whose language is not in the list takes English as the default
            db.Disconnect();
            // The file is deleted while disconnected, so the next Connect rebuilds and fills the
            // languages under the changed culture.
            TestFolders.DeleteDatabase("MovieDatabase.db3");
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The culture is changed only around Connect, since that is when the default language
            // is chosen.
            CultureInfo.CurrentCulture = new CultureInfo("sr-Latn-RS");
            try
            {
                db.Connect();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // The default becomes the language whose name equals the DisplayName of the 'en'
            // culture.
            Assert.Equal(new CultureInfo("en").DisplayName, db.GetLanguage(db.GetDefaultLanguageId()).Name);
        }
    }
}
