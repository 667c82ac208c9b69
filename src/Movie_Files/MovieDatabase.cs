/*
 * Stores a home movie catalogue in a SQLite file and maps its rows to Movie, File, Person, Genre
 * and Language objects. Connect must run first: it settles the database and thumbnail folders from
 * paths.xml, creates the file if needed, then builds or migrates the tables and fills the language
 * list. Every later query runs on the one shared connection field. Saves run in a fixed order: the
 * movie row first to learn its id, then file links, person links and resized thumbnails, while
 * deletes also remove genre and person rows that no other movie still uses. Most errors are logged
 * and swallowed, so callers get empty lists, null or default values instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;
using HomeMedia_Main.Common_Files;
using HomeMedia_Main.Common_Files.DatabaseObjects;
using HomeMedia_Main.logging;
using HomeMedia_Main.Movie_Files.DatabaseObjects;
using File = HomeMedia_Main.Movie_Files.DatabaseObjects.File;
using HomeMedia_Main.Properties;

namespace HomeMedia_Main.Movie_Files
{
    /// <summary>
    /// One instance owns one connection: Connect opens it, Disconnect closes and drops it, and
    /// every other method assumes it is open, logging the resulting error when it is not.
    /// </summary>
    public class MovieDatabase
    {
        public bool IsImporting { get; set; }
        public bool IsConnected
        {
            // True only while a connection object exists and is open; Disconnect sets the field to
            // null, so this reads false afterwards until Connect runs again.
            get { return connection != null && connection.State == ConnectionState.Open; }
        }

        /// <summary>
        /// Created without a connection string in the constructor; CreateDatabase and DropDatabase
        /// replace it with one pointing at MovieDatabase.db3 under PATH_TO_DB and open it.
        /// </summary>
        private SQLiteConnection connection;

        /// <summary>
        /// Folder that holds MovieDatabase.db3, taken from paths.xml or from
        /// GlobalSettings.DATABASE_FOLDER.
        /// </summary>
        private string PATH_TO_DB;
        /// <summary>
        /// Thumbnail folder. Connect appends "\\Movies" once the base folder has been checked, and
        /// the images inside are named by movie id, e.g. 12.jpg for the cover and 12_backdrop.jpg
        /// for the backdrop of movie 12.
        /// </summary>
        private string PATH_TO_THUMBS;

        public MovieDatabase()
        {
            connection = new SQLiteConnection();
            IsImporting = false;
        }

        /// <summary>
        /// Returns the sort attribute, or "title" if it is empty or not a plain list of columns
        /// </summary>
        private static string GetSortBy(string sortBy)
        {
            if (string.IsNullOrEmpty(sortBy))
                return "title";

            // The value is pasted straight into ORDER BY, so only letters, digits, underscore,
            // space, comma and dot may pass. For example "year DESC, title" is returned unchanged,
            // while "year; x" contains a semicolon and falls back to "title".
            foreach (char c in sortBy)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != ' ' && c != ',' && c != '.')
                    return "title";
            }

            return sortBy;
        }

        //#TABLE_movie
        #region SELECT

        private Movie GetMovie(SQLiteDataReader reader)
        {
            // Turns the reader's current row into a Movie; the caller must already have called
            // Read. It runs further queries for the movie's files and persons while the outer
            // reader is still positioned on the row. A parse failure in any required column (id,
            // year, runtime, watched, genreId, langId) lands in the outer catch and yields null,
            // which the list methods skip.
            try
            {
                if (!reader.HasRows)
                    return null;

                // The id is read first because the nested file and person queries and both
                // thumbnail names depend on it.
                int id = int.Parse(reader["id"].ToString());
                Movie movie = new Movie(id, reader["title"].ToString(), GetFilesFor(id),
                                        GetPersonsFor(id, PersonRole.Director), GetPersonsFor(id, PersonRole.Actor));
                movie.Tagline = reader["tagline"].ToString();
                movie.Plot = reader["plot"].ToString();
                try
                {
                    // Column 4 is rating in the column order CreateDatabase defines (id, title,
                    // tagline, plot, rating, ...). If reading it as a string fails, the named
                    // column is parsed from its text form instead, and if that also fails the
                    // rating keeps its default.
                    movie.Rating = double.Parse(reader.GetString(4));
                }
                catch
                {
                    try
                    {
                        movie.Rating = double.Parse(reader["rating"].ToString());
                    }
                    catch
                    {
                    }
                }
                movie.Year = int.Parse(reader["year"].ToString());
                movie.Runtime = int.Parse(reader["runtime"].ToString());
                // bool.Parse accepts only the text "True" or "False" (ignoring case), so the
                // watched value must read back in that form through ToString or the whole row is
                // dropped.
                movie.Watched = bool.Parse(reader["watched"].ToString());
                movie.GenreId = int.Parse(reader["genreId"].ToString());
                movie.Type = reader["type"].ToString();
                movie.LangId = int.Parse(reader["langId"].ToString());
                movie.Certification = reader["certification"].ToString();

                string date;
                try
                {
                    // Column 8 is updatedOn in the CreateDatabase column order. The pattern, with
                    // a colon before the milliseconds, is the one SaveMovie writes; a value in any
                    // other shape, such as the plain CURRENT_DATE default, fails ParseExact and
                    // leaves UpdatedOn unset.
                    date = reader.GetString(8);
                    movie.UpdatedOn = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss:fff",
                                                          CultureInfo.InvariantCulture);
                }
                catch
                {
                }

                // Both image paths are built from the id whether or not the files exist, so every
                // movie gets a CoverPath and BackdropPath.
                string path = string.Format("{0}\\{1}.jpg", PATH_TO_THUMBS, id);
                movie.CoverPath = path;

                path = string.Format("{0}\\{1}_backdrop.jpg", PATH_TO_THUMBS, id);
                movie.BackdropPath = path;

                return movie;
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetMovie(r); An error occurred while reading database", ex);
            }
            return null;
        }

        /// <summary>
        /// Looks up one movie by id; the loop keeps the last row read, which for a unique id is the
        /// only one, and the result is null when no row matches or an error was logged.
        /// </summary>
        public Movie GetMovie(int movieId)
        {
            Movie movie = null;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                // SELECT * returns the CreateDatabase column order, which GetMovie's positional
                // reads of columns 4 and 8 depend on.
                command.CommandText = "SELECT * FROM movie WHERE id = " + movieId;

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    movie = GetMovie(reader);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetMovie(i); An error occurred while getting a specific movie", ex);
            }
            finally
            {
                // The reader is closed before its command is disposed; every query method below
                // repeats this cleanup, and it also runs after the early returns inside the try.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return movie;
        }

        /// <summary>
        /// Selects all movies from database
        /// </summary>
        /// <returns>List of movies</returns>
        public List<Movie> GetMovies()
        {
            // Rows that fail to map come back null from GetMovie and are dropped, so the list can
            // be shorter than the table; after a query error it holds whatever was read before the
            // failure.
            List<Movie> movies = new List<Movie>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                // Fixed title order; the GetMovies overloads taking sortBy return the same set in
                // a chosen order when their filter id is negative.
                command.CommandText = "SELECT * FROM movie ORDER BY title";

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Movie movie = GetMovie(reader);
                    if (movie != null)
                        movies.Add(movie);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetMovies(); An error occurred while getting all movies", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return movies;
        }

        /// <summary>
        /// Selects all movies from database
        /// fill collection directly instead of returning list
        /// </summary>
        public void GetMoviesFilling(ObservableCollection<Movie> movies)
        {
            // Unlike GetMovies, this adds each movie to the given collection as soon as it is
            // read, so a bound view fills in gradually; with a null collection nothing is queried.
            if (movies == null)
                return;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = "SELECT * FROM movie ORDER BY title";

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Movie movie = GetMovie(reader);
                    if (movie != null)
                    {
                        // Without a running WPF application there is no dispatcher to hand the add
                        // to, so reading stops here; the finally block still closes the reader and
                        // command.
                        if (Application.Current == null)
                            return;

                        // Invoke is synchronous: this thread waits until the UI thread has added
                        // the item before it reads the next row, so the ObservableCollection is
                        // only changed on its dispatcher thread.
                        Application.Current.Dispatcher.Invoke(new Action(() => movies.Add(movie)));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetMoviesFilling(); An error occurred while getting all movies", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }
        }

        /// <summary>
        /// Selects all movies from database with specific genre
        /// </summary>
        /// <param name="genreId">Genre id of movies</param>
        /// <param name="sortBy">Attribute to sort results by</param>
        /// <returns>List of movies</returns>
        public List<Movie> GetMovies(int genreId, string sortBy)
        {
            List<Movie> movies = new List<Movie>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                // A negative genre id means no genre filter; e.g. -1 with sortBy "year" lists
                // every movie ordered by year.
                if (genreId < 0)
                {
                    command.CommandText = string.Format("SELECT * FROM movie ORDER BY {0}", GetSortBy(sortBy));
                }
                else
                {
                    // Only the sort text comes from the caller as a string, and it has passed
                    // GetSortBy; the genre id is an int and formats as digits.
                    command.CommandText = string.Format("SELECT * FROM movie WHERE genreId = {0} ORDER BY {1}", genreId, GetSortBy(sortBy));
                }
                
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Movie movie = GetMovie(reader);
                    if (movie != null)
                        movies.Add(movie);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetMovies(g, s); An error occurred while getting all movies of a specific genre", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return movies;
        }

        /// <summary>
        /// Selects all movies from database with specific genre and watched state
        /// </summary>
        /// <param name="genreId">Genre id of movies</param>
        /// <param name="watched">Determines whether to select (un)watched movies</param>
        /// <param name="sortBy">Attribute to sort results by</param>
        /// <returns>List of movies</returns>
        public List<Movie> GetMovies(int genreId, bool watched, string sortBy)
        {
            List<Movie> movies = new List<Movie>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                int w = watched ? 1 : 0; //convert manually, because string conversion doesn't work
                command = new SQLiteCommand(connection);
                if (genreId < 0)
                {
                    // Example: genre -1, watched true and an empty sortBy give "SELECT * FROM
                    // movie WHERE watched = 1 ORDER BY title".
                    command.CommandText = string.Format("SELECT * FROM movie WHERE watched = {0} ORDER BY {1}", w, GetSortBy(sortBy));
                }
                else
                {
                    // Example: genre 3, watched false and sortBy "rating" give "... WHERE genreId
                    // = 3 AND watched = 0 ORDER BY rating".
                    command.CommandText = string.Format("SELECT * FROM movie WHERE genreId = {0} AND  watched = {1} ORDER BY {2}", genreId, w, GetSortBy(sortBy));
                }

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Movie movie = GetMovie(reader);
                    if (movie != null)
                        movies.Add(movie);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetMovies(g, w, s); An error occurred while trying to get all (un)watched movies of a specific genre", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return movies;
        }

        /// <summary>
        /// Selects all movies from database with a specific person with specific role
        /// </summary>
        /// <param name="personId">Person id of persons in movies</param>
        /// <param name="role">Role of person</param>
        /// <param name="sortBy">Attribute to sort results by</param>
        /// <returns>List of movies</returns>
        public List<Movie> GetMovies(int personId, PersonRole role, string sortBy)
        {
            List<Movie> movies = new List<Movie>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                // A negative person id drops both the person and the role filter; otherwise the
                // subquery picks the movies linked to that person in that role.
                if (personId < 0)
                {
                    command.CommandText = string.Format("SELECT * FROM movie ORDER BY {0}", GetSortBy(sortBy));
                }
                else
                {
                    // Roles are stored as the lowercased enum name, so PersonRole.Director becomes
                    // 'director'; LIKE with no wildcards matches it while ignoring ASCII case.
                    command.CommandText = string.Format("SELECT * FROM movie WHERE id IN (SELECT movieId FROM movielinkperson WHERE role LIKE '{0}' AND personId = {1}) ORDER BY {2}", role.ToString().ToLower(), personId, GetSortBy(sortBy));
                }

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Movie movie = GetMovie(reader);
                    if (movie != null)
                        movies.Add(movie);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetMovies(p, r, s); An error occurred while getting all movies of a specific person", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return movies;
        }

        /// <summary>
        /// Selects all movies from database with a specific person with specific role and watched state
        /// </summary>
        /// <param name="personId">Person id of persons in movies</param>
        /// <param name="role">Role of person</param>
        /// <param name="watched">Determines whether to select (un)watched movies</param>
        /// <param name="sortBy">Attribute to sort results by</param>
        /// <returns>List of movies</returns>
        public List<Movie> GetMovies(int personId, PersonRole role, bool watched, string sortBy)
        {
            List<Movie> movies = new List<Movie>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                int w = watched ? 1 : 0; //convert manually, because string conversion doesn't work
                command = new SQLiteCommand(connection);
                if (personId < 0)
                {
                    command.CommandText = string.Format("SELECT * FROM movie WHERE watched = {0} ORDER BY {1}", w, GetSortBy(sortBy));
                }
                else
                {
                    // The watched filter applies even when the person filter is skipped; e.g.
                    // person -1 with watched false returns every unwatched movie.
                    command.CommandText = string.Format("SELECT * FROM movie WHERE watched = {0} AND id IN (SELECT movieId FROM movielinkperson WHERE role LIKE '{1}' AND personId = {2}) ORDER BY {3}", w, role.ToString().ToLower(), personId, GetSortBy(sortBy));
                }

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Movie movie = GetMovie(reader);
                    if (movie != null)
                        movies.Add(movie);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetMovies(p, r, w, s); An error occurred while trying to get all (un)watched movies of a specific person", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return movies;
        }

        #endregion

        #region INSERT & UPDATE

        /// <summary>
        /// Inserts the movie when its Id is negative and writes the new row id back into movie.Id;
        /// otherwise it updates the existing row. Both branches stamp updatedOn with the current
        /// local time in the pattern GetMovie parses. On any error the failure is logged and, for
        /// an insert, Id stays unchanged.
        /// </summary>
        private void SaveMovie(ref Movie movie)
        {
            try
            {
                //Make sure no null values are inserted
                if (movie.Title == null)
                    movie.Title = "";
                if (movie.Tagline == null)
                    movie.Tagline = "";
                if (movie.Plot == null)
                    movie.Plot = "";
                if (movie.Type == null)
                    movie.Type = "";
                if (movie.Certification == null)
                    movie.Certification = "";

                // Ratings are written with at least one fractional digit: under a culture whose
                // currency decimal separator is '.', 7 becomes "7.0" while 7.5 stays "7.5". The
                // text uses the current culture, which is also what GetMovie's double.Parse reads
                // it back with.
                string rating = movie.Rating.ToString();
                if (!rating.Contains(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator))
                    rating = string.Format("{0}{1}0", rating, NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);

                SQLiteCommand command = new SQLiteCommand(connection);
                // A negative Id marks a movie that has no row yet.
                if (movie.Id < 0)
                {
                    // Single quotes in text fields are doubled so they stay inside the SQL string
                    // literals, e.g. it's becomes it''s; numbers are formatted directly and
                    // watched as 1 or 0.
                    command.CommandText =
                        string.Format(
                            "INSERT INTO movie (title, tagline, plot, rating, year, runtime, watched, updatedOn, genreId, type, langId, certification) VALUES ('{0}', '{1}', '{2}', '{3}', {4}, {5}, '{6}', '{7}', {8}, '{9}', {10}, '{11}')",
                            movie.Title.Replace("'", "''"),
                            movie.Tagline.Replace("'", "''"),
                            movie.Plot.Replace("'", "''"),
                            rating,
                            movie.Year,
                            movie.Runtime,
                            movie.Watched ? 1 : 0,
                            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff", CultureInfo.InvariantCulture),
                            movie.GenreId,
                            movie.Type.Replace("'", "''"),
                            movie.LangId,
                            movie.Certification.Replace("'", "''"));

                    command.ExecuteNonQuery();

                    // last_insert_rowid reports the rowid of the insert just run on this
                    // connection, which for this table is the id column.
                    command.CommandText = "SELECT last_insert_rowid()";
                    SQLiteDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        movie.Id = int.Parse(reader[0].ToString());
                    }
                    reader.Close();

                    // If that gave no positive id, the table's AUTOINCREMENT counter in
                    // sqlite_sequence is read instead; its seq holds the largest id handed out for
                    // movie.
                    if (movie.Id <= 0)
                    {
                        command.CommandText = "SELECT seq FROM sqlite_sequence WHERE name = 'movie'";
                        using (reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                movie.Id = int.Parse(reader[0].ToString());
                            }
                        }
                    }

                    reader.Dispose();
                }
                else
                {
                    //clean up genre table
                    command.CommandText =
                        string.Format(
                            "DELETE FROM genre WHERE id NOT IN (SELECT genreId FROM movie WHERE id != {0}) AND id = (SELECT genreId FROM movie WHERE id = {0}) AND id != {1}", movie.Id, movie.GenreId);
                    // This runs before the UPDATE because the subquery reads the movie's old
                    // genreId. Example: movie 5 moves from genre 3 to genre 4; if no other movie
                    // uses genre 3 that genre row is deleted, while a movie that keeps genre 3
                    // deletes nothing because id != 3 fails.
                    command.ExecuteNonQuery();

                    //Update movie
                    command.CommandText =
                        string.Format(
                            "UPDATE movie SET title = '{0}', tagline = '{1}', plot = '{2}', rating = '{3}', year = {4}, runtime = {5}, watched = '{6}', updatedOn = '{7}', genreId = {8} , type = '{9}', langId = {10}, certification = '{11}' WHERE id = {12}",
                            movie.Title.Replace("'", "''"),
                            movie.Tagline.Replace("'", "''"),
                            movie.Plot.Replace("'", "''"),
                            rating,
                            movie.Year,
                            movie.Runtime,
                            movie.Watched ? 1 : 0,
                            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff", CultureInfo.InvariantCulture),
                            movie.GenreId,
                            movie.Type.Replace("'", "''"),
                            movie.LangId,
                            movie.Certification.Replace("'", "''"),
                            movie.Id);

                    command.ExecuteNonQuery();
                }
                command.Dispose();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.SaveMovie(m); An error occurred while trying to save the movie", ex);
            }
        }

        /// <summary>
        /// Saves a movie and everything it owns in order: the row first, so a new movie gets its
        /// id; then files and persons, whose link rows need that id; then thumbnails named after
        /// it. The file and person lists are reloaded at the end, so the returned object carries
        /// the ids assigned to new files and persons.
        /// </summary>
        public Movie SaveMovie(Movie movie, List<File> files, List<Person> directors, List<Person> actors, string coverPath, string backdropPath)
        {
            //Save movie
            SaveMovie(ref movie);

            //Save files
            UpdateFiles(ref movie, files);

            //save persons
            UpdatePersons(movie.Id, directors, movie.Director, PersonRole.Director);
            // movie.Director and movie.Actors act as the stored lists and are changed in place by
            // UpdatePersons; both are replaced by fresh queries further down.
            UpdatePersons(movie.Id, actors, movie.Actors, PersonRole.Actor);

            //Save cover / backdrop
            if (!Directory.Exists(PATH_TO_THUMBS))
            {
                // Falls back to the default thumbnail folder with the same "\\Movies" suffix
                // Connect appends, keeping the image names inside the movie subfolder.
                PATH_TO_THUMBS = string.Format("{0}\\Movies", GlobalSettings.THUMBS_FOLDER);
            }

            // A cover is written only when a source path is given, it differs from the current
            // cover path and the movie has an id, so saving again with the existing thumbnail path
            // skips resizing. The cover passes -1 for width and the configured poster height; the
            // backdrop below passes -1 for both.
            if (!string.IsNullOrEmpty(coverPath) && !coverPath.Equals(movie.CoverPath) && movie.Id != -1)
            {
                movie.CoverPath = FileUtil.ResizeAndSaveImage(PATH_TO_THUMBS, coverPath, movie.Id + ".jpg",
                                                              -1, Settings.Default.THUMB_POSTER_HEIGHT);
            }

            if (!string.IsNullOrEmpty(backdropPath) && !backdropPath.Equals(movie.BackdropPath) && movie.Id != -1)
            {
                movie.BackdropPath = FileUtil.ResizeAndSaveImage(PATH_TO_THUMBS, backdropPath, movie.Id + "_backdrop.jpg",
                                                                 -1, -1);
            }

            movie.Files = GetFilesFor(movie.Id);
            movie.Director = GetPersonsFor(movie.Id, PersonRole.Director);
            movie.Actors = GetPersonsFor(movie.Id, PersonRole.Actor);

            return movie;
        }

        /// <summary>
        /// Updates the watched and rating state of the movie in data base
        /// </summary>
        /// <param name="movieId">Movie id</param>
        /// <param name="newWatched">New watched state or null, if not intended to change</param>
        /// <param name="newRating">New rating or null, if not intended to change</param>
        public void SaveMovie(int movieId, bool? newWatched, double? newRating)
        {
            try
            {
                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    //create content text string
                    string content = string.Empty;
                    string rating;
                    // Each non-null argument adds one assignment to the SET list. Example: watched
                    // true and rating 12 produce "watched = '1', rating = '10.0'" under a '.'
                    // separator, while two nulls leave content empty and no statement runs.
                    if (newWatched != null)
                        content = string.Format("watched = '{0}'", newWatched.Value ? 1 : 0);
                    if (newRating != null)
                    {
                        // Ratings are clamped to the range 0 to 10, e.g. -2 is stored as 0 and 12
                        // as 10.
                        if (newRating > 10 && newRating != null)
                            newRating = 10;
                        else if (newRating < 0 && newRating != null)
                            newRating = 0;
                        rating = newRating.ToString();
                        if (!rating.Contains(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator))
                            rating = string.Format("{0}{1}0", rating, NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);

                        if (!string.IsNullOrEmpty(content))
                            content += ", ";
                        content += string.Format("rating = '{0}'", rating);
                    }

                    //execute statement
                    if (!string.IsNullOrEmpty(content))
                    {
                        command.CommandText = string.Format("UPDATE movie SET {0} WHERE id = {1}", content, movieId);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.SaveMovie(m,n,n); An error occurred while trying to save the movie's watched and rating field", ex);
            }
        }

        #endregion

        #region DELETE
        /// <summary>
        /// Deletes a movie
        /// </summary>
        /// <param name="movie">Movie to delete</param>
        public void DeleteMovie(Movie movie)
        {
            //#TABLE_movie
            SQLiteCommand command = null;
            // The movie row is removed first; if that fails the method returns, leaving files,
            // genre, persons and images as they were.
            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = "DELETE FROM movie WHERE id = " + movie.Id;
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.DeleteMovie(m); An error occurred while trying to delete the movie", ex);
                return;
            }

            //#TABLE_file
            DeleteFiles(movie.Files);

            //#TABLE_genre
            try
            {
                // Runs after the movie's listed files have been removed above; the genre is
                // deleted only when no other movie still has it.
                command.CommandText =
                    string.Format(
                        "DELETE FROM genre WHERE id = {0} AND id NOT IN (SELECT genreId FROM movie WHERE movie.id != {1})",
                        movie.GenreId, movie.Id);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.DeleteMovie(m); An error occurred while trying to delete the genre of the movie", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            //#TABLE_person
            DeletePersonsOf(movie.Id);

            //Delete cover image / backdrop image
            try
            {
                // By this point DeletePersonsOf has removed the movie's person links. Images are
                // found by the same id-based names GetMovie assigns and are deleted only if
                // present, so a movie without images is not an error.
                string path = string.Format("{0}\\{1}.jpg", PATH_TO_THUMBS, movie.Id);
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                path = string.Format("{0}\\{1}_backdrop.jpg", PATH_TO_THUMBS, movie.Id);
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.DeleteMovie(m); An error occurred while trying to delete the movie cover and backdrop", ex);
            }
        }

        /// <summary>
        /// Deletes a movie based on a file path
        /// </summary>
        /// <param name="path">File path</param>
        /// <param name="movieId">Movie id of movie which was deleted (-1 if no movie was deleted)</param>
        /// <param name="fileId">File id of file which was deleted (-1 if no file was deleted)</param>
        public void DeleteMovie(string path, out int movieId, out int fileId)
        {
            // Both outputs start at -1 and are set together once the file's row is found, whether
            // or not the movie itself ends up deleted; they stay -1 when the lookup fails.
            movieId = -1;
            fileId = -1;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                if (string.IsNullOrEmpty(path))
                    path = "";
                //Get MOVIE, FILE and genre id, movie id and file id
                command = new SQLiteCommand(connection);
                // link is the file's single movielinkfile row (fileId is UNIQUE) and link2 joins
                // one row per file of the same movie, so count is the movie's number of files:
                // deleting by one path of a three-file movie gives count 3. Without GROUP BY the
                // aggregate always yields one row; for an unknown path its id is NULL, int.Parse
                // throws, and the catch leaves both outputs at -1.
                command.CommandText = string.Format("SELECT id, genreId, link.fileId, COUNT(link.movieId) as count "
                                                    + "FROM movie, movielinkfile link "
                                                    + "LEFT JOIN movielinkfile link2 ON movie.id = link2.movieId "
                                                    + "WHERE link.fileId = (SELECT id FROM file WHERE path = '{0}') "
                                                    + "AND movie.id = link.movieId",
                                                    path.Replace("'", "''"));
                reader = command.ExecuteReader();

                if (!reader.Read())
                    return;

                movieId = int.Parse(reader["id"].ToString());
                int genreId = int.Parse(reader["genreId"].ToString());
                fileId = int.Parse(reader["fileId"].ToString());
                int fileCount = int.Parse(reader["count"].ToString());

                //Release reader (because there is no multiple result sets support in ADO.NET)
                reader.Close();
                reader.Dispose();

                //Delete file
                List<File> files = new List<File>();
                // DeleteFiles uses only the id; the path just fills the File constructor.
                files.Add(new File(fileId, path));
                DeleteFiles(files);

                //Delete MOVIE
                if (fileCount <= 1)
                {
                    // When this was the movie's last file the movie goes too. A stub with an empty
                    // file list is enough: the file is already deleted, and DeleteMovie needs only
                    // Id and GenreId for the genre cleanup, persons and images.
                    Movie movie = new Movie(movieId, "unimportant", new List<File>(), null, null);
                    movie.GenreId = genreId;
                    DeleteMovie(movie);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.DeleteMovie(p); An error occurred while trying to delete the movie by path", ex);
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }
        }

        #endregion

        //#TABLE_file
        #region SELECT

        /// <summary>
        /// Selects all files in database
        /// </summary>
        /// <returns>List of files</returns>
        public List<FileModeMoviePath> GetAllFiles()
        {
            // Returns every stored path in path order wrapped as FileModeMoviePath; a row whose
            // wrapper cannot be built is logged and skipped without ending the loop.
            List<FileModeMoviePath> files = new List<FileModeMoviePath>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = "SELECT path FROM file ORDER BY path";

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    try
                    {
                        files.Add(new FileModeMoviePath(reader[0].ToString()));
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.Log("MovieDatabase.GetAllFiles(); An error occurred while trying to get all movie files", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetAllFiles(); (2)An error occurred while trying to get all movie files", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return files;
        }

        /// <summary>
        /// Check if the file is in database
        /// </summary>
        /// <param name="file">File path to search for</param>
        /// <returns>Boolean value representing whether the file path is already in database or not</returns>
        public bool IsFileInDB(File file)
        {
            // Starts as true, so a failed lookup reports the file as already stored.
            bool contained = true;
            SQLiteCommand command = null;

            try
            {
                // A null or empty path is stored back on the File as "" and searched as such; = on
                // TEXT compares exactly, including letter case.
                if (string.IsNullOrEmpty(file.Path))
                    file.Path = "";
                command = new SQLiteCommand(connection);
                command.CommandText = string.Format("SELECT COUNT(*) FROM file WHERE path = '{0}'", file.Path.Replace("'", "''"));
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    reader.Read();
                    contained = int.Parse(reader[0].ToString()) != 0;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.IsFileInDB(f); An error occurred while trying to determine if file is in database", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            return contained;
        }

        /// <summary>
        /// Lists the files linked to one movie; the bare id resolves to file.id because
        /// movielinkfile has only movieId and fileId. Each row is parsed on its own, so one bad row
        /// is logged and skipped while the rest are returned.
        /// </summary>
        private List<File> GetFilesFor(int movieId)
        {
            List<File> files = new List<File>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = string.Format("SELECT id, path FROM movielinkfile, file WHERE movieId = {0} AND fileId = id", movieId);
                
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    try
                    {
                        files.Add(new File(int.Parse(reader[0].ToString()), reader[1].ToString()));
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.Log("MovieDatabase.GetFilesFor(m); An error occurred while trying to get all files for the movie", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetFilesFor(m); (2)An error occurred while trying to get all files for the movie", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return files;
        }
        #endregion

        #region INSERT && DELETE

        /// <summary>
        /// Inserts each path into file and links it to the movie; the link takes the file table's
        /// sqlite_sequence value, the id just assigned by the preceding insert on this connection.
        /// Since path is UNIQUE, a path already stored makes the insert throw, and the catch then
        /// ends the loop, so later files in the list are not added either.
        /// </summary>
        private void AddFilesFor(int movieId, List<File> files)
        {
            SQLiteCommand command = null;
            try
            {
                command = new SQLiteCommand(connection);
                foreach (File file in files)
                {
                    if (string.IsNullOrEmpty(file.Path))
                        file.Path = "";
                    command.CommandText = string.Format("INSERT INTO file (path) VALUES ('{0}')", file.Path.Replace("'", "''"));
                    command.ExecuteNonQuery();
                    command.CommandText = string.Format("INSERT INTO movielinkfile (movieId, fileId) VALUES ({0}, (SELECT seq FROM sqlite_sequence WHERE name = 'file'))", movieId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.AddFilesFor(m, f); An error occurred while trying to add files for the movie", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }

        /// <summary>
        /// Deletes each file row and its movie link by id, leaving the movie row in place; a
        /// failure stops the remaining files. An Id of -1 matches no row and deletes nothing.
        /// </summary>
        private void DeleteFiles(List<File> files)
        {
            SQLiteCommand command = null;
            try
            {
                command = new SQLiteCommand(connection);
                foreach (File file in files)
                {
                    //Delete file
                    command.CommandText = "DELETE FROM file WHERE id = " + file.Id;
                    command.ExecuteNonQuery();
                    //Delete movie - file link
                    command.CommandText = "DELETE FROM movielinkfile WHERE fileId = " + file.Id;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.DeleteFiles(f); An error occurred while trying to delete files for the movie", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }

        #endregion

        #region OTHERS

        /// <summary>
        /// Reconciles the given files with movie.Files. Files with Id &gt;= 0 are already stored
        /// and are taken out of both lists, so what remains in movie.Files is stored files no
        /// longer wanted (deleted) and what remains in files is new entries (added). Example:
        /// stored {1, 2}, given {1, new}: file 2 is deleted and the new path inserted. Both lists
        /// change in place, and matching depends on how File compares.
        /// </summary>
        private void UpdateFiles(ref Movie movie, List<File> files)
        {
            try
            {
                if (files == null)
                    files = new List<File>();

                //get list of old files
                List<File> oldFiles = movie.Files;

                //Remove all files that are already saved in database from given list (we dont need to save them again)
                //!by doing this, the list of already saved files is left
                for (int i = 0; i < files.Count; i++)
                {
                    File f = files[i];
                    if (f.Id >= 0)
                    {
                        //file was already saved into database
                        files.Remove(f);

                        if (oldFiles.Contains(f))
                            oldFiles.Remove(f);

                        // Steps back one index because Remove shifted the next element into
                        // position i.
                        i--;
                    }
                }

                //delete all already saved files that are not needed anymore
                DeleteFiles(oldFiles);

                //Save all files and movie-link-files
                if (movie.Id != -1)
                    AddFilesFor(movie.Id, files);
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.UpdateFiles(m, f); An error occurred while trying to save the files of the movie", ex);
            }
        }

        /// <summary>
        /// The same reconciliation as UpdateFiles for one role. Kept persons (Id &gt;= 0) are taken
        /// out of both lists, and one whose name differs from its stored copy is renamed through
        /// SavePerson; stored persons left over are unlinked by DeletePersons, and new entries are
        /// linked by AddPersonFor. Example: stored {7 "A", 9 "B"}, given {7 "A2"}: person 7 is
        /// renamed and 9 unlinked.
        /// </summary>
        private void UpdatePersons(int movieId, List<Person> persons, List<Person> oldPersons, PersonRole role)
        {
            try
            {
                if (persons == null)
                    persons = new List<Person>();

                //Remove all persons that are already saved in database from given list
                //!by doing this, the list of already saved persons is left
                for (int i = 0; i < persons.Count; i++)
                {
                    Person p = persons[i];
                    if (p.Id >= 0)
                    {
                        //person was already saved into database
                        persons.Remove(p);

                        if (oldPersons.Contains(p))
                        {
                            //save the person if the name has changed
                            if (!oldPersons[oldPersons.IndexOf(p)].Name.Equals(p.Name))
                                SavePerson(movieId, p, role);

                            oldPersons.Remove(p);
                        }

                        // Same index step-back as in UpdateFiles.
                        i--;
                    }
                }

                //delete all already saved persons that are not needed anymore
                DeletePersons(movieId, oldPersons, role);

                //Save all new persons and movie-person-links
                if (movieId != -1)
                    AddPersonFor(movieId, persons, role);
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.UpdatePersons(m, f, c); An error occurred while trying to save the persons of the movie", ex);
            }
        }

        #endregion

        //#TABLE_person
        #region SELECT

        public List<Person> GetPersons(PersonRole role)
        {
            // Returns each person with the given role and the number of movie links they have in
            // that role, ordered by name; e.g. someone linked as actor to 3 movies gets Count 3. A
            // row that fails to parse is logged and skipped.
            List<Person> persons = new List<Person>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                //get number of movies per person
                command = new SQLiteCommand(connection);
                command.CommandText =
                    string.Format(
                        "SELECT id, name, COUNT(movieId) as count FROM movielinkperson, person WHERE personId = id AND role LIKE '{0}' GROUP BY personId ORDER BY name",
                        role.ToString().ToLower());
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        persons.Add(new Person(int.Parse(reader["id"].ToString()), reader["name"].ToString())
                                        { Count = int.Parse(reader["count"].ToString()) });
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.Log("MovieDatabase.GetPersons(r); An error occurred while trying to get all persons", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetPersons(r); (2)An error occurred while trying to get all persons", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return persons;
        }

        /// <summary>
        /// Get all persons with specific role and from (un)watched movies
        /// </summary>
        /// <param name="role">Role of person</param>
        /// <param name="watched">State (un)watched</param>
        /// <returns>List of persons</returns>
        public List<Person> GetPersons(PersonRole role, bool watched)
        {
            List<Person> persons = new List<Person>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                int w = watched ? 1 : 0; //convert manually, because string conversion doesn't work
                //get number of movies per person
                command = new SQLiteCommand(connection);
                // Joining movie lets the watched flag filter the links, so Count is the number of
                // that person's watched (or unwatched) movies in the role, and persons with none
                // are left out.
                command.CommandText =
                    string.Format(
                        "SELECT person.id, name, COUNT(movie.id) as count FROM person, movielinkperson, movie WHERE person.id = personId AND movie.id = movieId AND role LIKE '{0}' AND watched = {1} GROUP BY person.id ORDER BY name",
                        role.ToString().ToLower(), w);
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        persons.Add(new Person(int.Parse(reader["id"].ToString()), reader["name"].ToString())
                        { Count = int.Parse(reader["count"].ToString()) });
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.Log("MovieDatabase.GetPersons(r,w); An error occurred while trying to get all persons with (un)watched movies", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetPersons(r,w); An error occurred while trying to get all persons with (un)watched movies", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return persons;
        }

        /// <summary>
        /// Lists the persons linked to one movie in one role; id means person.id since
        /// movielinkperson has no id column. GetMovie calls this once per role for every row it
        /// maps.
        /// </summary>
        private List<Person> GetPersonsFor(int movieId, PersonRole role)
        {
            List<Person> persons = new List<Person>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = string.Format("SELECT id, name FROM movielinkperson, person WHERE movieId = {0} AND personId = id AND role LIKE '{1}'", movieId, role.ToString().ToLower());
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        persons.Add(new Person(int.Parse(reader["id"].ToString()), reader["name"].ToString()));
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.Log("MovieDatabase.GetPersonsFor(m); An error occurred while trying to get all persons of the movie", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetPersonsFor(m); (2)An error occurred while trying to get all persons of the movie", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return persons;
        }

        /// <summary>
        /// Returns id of person or -1 if person does not exist in database
        /// </summary>
        /// <param name="name">Person name</param>
        /// <returns>id of person or -1</returns>
        private int GetPersonId(string name)
        {
            // LIKE ignores ASCII case, so "DIRECTOR A" finds "Director A"; the first matching row
            // wins. A null name is looked up as the empty string.
            int id = -1;

            SQLiteCommand command = null;

            try
            {
                if (name == null)
                    name = "";
                command = new SQLiteCommand(connection);
                command.CommandText = string.Format("SELECT id FROM person WHERE name LIKE '{0}'", name.Replace("'", "''"));
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        id = int.Parse(reader[0].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetPersonId(n); An error occurred while trying to determine the person's id in the database", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            return id;
        }

        #endregion

        #region INSERT & UPDATE & OTHERS

        /// <summary>
        /// Renames a stored person for one movie and role. If no other movie and no other role in
        /// this movie uses the person, the row itself is renamed. Otherwise a row with the new name
        /// is inserted, or found when the name already exists, and only this movie's link in this
        /// role is moved to it, so other movies keep the old name. Unsaved persons, unsaved movies
        /// and blank names are ignored.
        /// </summary>
        private void SavePerson(int movieId, Person person, PersonRole role)
        {
            if (movieId < 0 || person.Id < 0)
                return;

            SQLiteCommand command = null;

            try
            {
                if (string.IsNullOrWhiteSpace(person.Name))
                    return;

                string replacedName = person.Name.Replace("'", "''");
                command = new SQLiteCommand(connection);
                command.CommandText =
                    string.Format(
                        "UPDATE OR IGNORE person SET name = '{0}' WHERE id = {1} AND id NOT IN (SELECT personId FROM movielinkperson WHERE movieId != {2} AND personId = {1}) AND id NOT IN (SELECT personId FROM movielinkperson WHERE movieId = {2} AND personId = {1} AND role != '{3}')",
                        replacedName, person.Id, movieId, role.ToString().ToLower());
                // The result is the number of rows changed: 0 means the person is shared, or the
                // new name already belongs to another row and OR IGNORE skipped the UNIQUE
                // conflict.
                int result = command.ExecuteNonQuery();

                //if person was not updated, just insert new person
                if (result == 0)
                {
                    command.CommandText = string.Format("INSERT OR IGNORE INTO person (name) VALUES ('{0}')", replacedName);
                    result = command.ExecuteNonQuery();

                    //if person was not inserted because OR IGNORE, remove person
                    if (result == 0)
                    {
                        // Reached when the new name already exists; the row with person.Id is
                        // deleted by id alone, and the link below moves to the existing person.
                        command.CommandText = "DELETE FROM person WHERE id = " + person.Id;
                        command.ExecuteNonQuery();
                    }

                    //and always link movie and person
                    command.CommandText = string.Format("UPDATE movielinkperson SET personId = (SELECT id FROM person WHERE name LIKE '{0}') WHERE movieId = {1} AND personId = {2} AND role = '{3}'", replacedName, movieId, person.Id, role.ToString().ToLower());
                    // The target id is looked up by the new name with LIKE, and only the link for
                    // this movie, old person id and role is changed.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.SavePerson(m,p,r); An error occurred while trying to save the person for the movie", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }

        /// <summary>
        /// Links each person to the movie in the given role, skipping blank names. A person without
        /// an id is first looked up by name and reuses the existing row if found; only unknown
        /// names get a new person row. Ids found this way are written back into the Person objects.
        /// A failing insert ends the loop for the remaining persons.
        /// </summary>
        private void AddPersonFor(int movieId, List<Person> persons, PersonRole role)
        {
            SQLiteCommand command = null;
            try
            {
                command = new SQLiteCommand(connection);
                foreach (Person person in persons)
                {
                    if (string.IsNullOrWhiteSpace(person.Name))
                        continue;

                    if (person.Id < 0)
                    {
                        //check if person already exists in database
                        if ((person.Id = GetPersonId(person.Name)) < 0)
                        {
                            command.CommandText = string.Format("INSERT INTO person (name) VALUES ('{0}')", person.Name.Replace("'", "''"));
                            command.ExecuteNonQuery();
                            // The new person's id is fetched by name in a subquery, which relies
                            // on person names being UNIQUE.
                            command.CommandText = string.Format("INSERT INTO movielinkperson (movieId, personId, role) VALUES ({0}, (SELECT id FROM person WHERE name LIKE '{1}'), '{2}')", movieId, person.Name.Replace("'", "''"), role.ToString().ToLower());
                            command.ExecuteNonQuery();
                            continue;
                        }
                    }

                    command.CommandText = string.Format("INSERT INTO movielinkperson (movieId, personId, role) VALUES ({0}, {1}, '{2}')", movieId, person.Id, role.ToString().ToLower());
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.AddPersonFor(m,p,r); An error occurred while trying to add person for the movie", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }

        /// <summary>
        /// Deletes all persons of a certain movie
        /// </summary>
        /// <param name="movieId">Movie id of movie to delete all persons of</param>
        private void DeletePersonsOf(int movieId)
        {
            SQLiteCommand command = null;
            try
            {
                // A person row is kept only if a different movie links to it, so any person with
                // no link to another movie is removed, including ones with no links at all. The
                // movie's own links are deleted next.
                command = new SQLiteCommand(connection);
                //delete persons
                command.CommandText =
                    string.Format(
                        "DELETE FROM person WHERE id NOT in (SELECT personId FROM movielinkperson WHERE movieId != {0})",
                        movieId);
                command.ExecuteNonQuery();
                //delete movie-person-links
                command.CommandText = string.Format("DELETE FROM movielinkperson WHERE movieId = {0}", movieId);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.DeletePersons(m); An error occurred while trying to delete persons for the movie", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }

        /// <summary>
        /// Unlinks each given person from the movie in one role. The person row is removed only
        /// when no other movie links to them and this movie does not link them in another role;
        /// someone who both directed and acted in the movie keeps their row when unlinked as actor.
        /// </summary>
        private void DeletePersons(int movieId, List<Person> persons, PersonRole role)
        {
            SQLiteCommand command = null;
            try
            {
                command = new SQLiteCommand(connection);
                foreach (Person person in persons)
                {
                    //delete person
                    command.CommandText =
                        string.Format(
                            "DELETE FROM person WHERE id = {0} AND id NOT IN (SELECT personId FROM movielinkperson WHERE movieId != {1} AND personId = {0}) AND id NOT IN (SELECT personId FROM movielinkperson WHERE movieId = {1} AND personId = {0} AND role != '{2}')",
                            person.Id, movieId, role.ToString().ToLower());
                    command.ExecuteNonQuery();

                    //delete link
                    command.CommandText =
                        string.Format(
                            "DELETE FROM movielinkperson WHERE movieId = {0} AND personId = {1} AND role = '{2}'",
                            movieId, person.Id, role.ToString().ToLower());
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.DeletePersons(m,p,r); An error occurred while trying to delete persons for the movie", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }

        #endregion

        //#TABLE_genre
        #region SELECT

        private Genre GetGenre(SQLiteDataReader reader)
        {
            // Expects id, name and count columns; each genre query below aliases COUNT as count
            // for this.
            try
            {
                if (!reader.HasRows)
                    return null;

                int id = int.Parse(reader["id"].ToString());
                int count = int.Parse(reader["count"].ToString());
                return new Genre(id, reader["name"].ToString()) { Count = count };
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetGenre(r); An error occurred while reading database", ex);
            }
            return null;
        }

        /// <summary>
        /// The LEFT JOIN keeps a genre with no movies, which comes back with Count 0; the return
        /// inside the loop still runs the finally cleanup, and an unknown id gives null.
        /// </summary>
        public Genre GetGenre(int genreId)
        {
            Genre genre = null;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                //Get genre object
                command = new SQLiteCommand(connection);
                command.CommandText = string.Format("SELECT genre.id, genre.name, COUNT(movie.id) as count FROM genre LEFT JOIN movie ON genre.id = movie.genreId WHERE genre.id = {0} GROUP BY genre.id", genreId);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    genre = GetGenre(reader);
                    return genre;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetGenre(g); An error occurred while trying to get a specific genre", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return genre;
        }

        /// <summary>
        /// With onlyMovieGenres the inner join drops genres no movie uses; otherwise the LEFT JOIN
        /// lists every genre, unused ones with Count 0. Both are ordered by name.
        /// </summary>
        public List<Genre> GetGenres(bool onlyMovieGenres)
        {
            List<Genre> genres = new List<Genre>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                //Get genre object
                command = new SQLiteCommand(connection);
                if (onlyMovieGenres)
                {
                    command.CommandText = "SELECT genre.id, genre.name, COUNT(movie.id) as count FROM genre, movie WHERE genre.id = movie.genreId GROUP BY genre.id ORDER BY name";
                }
                else
                {
                    command.CommandText = "SELECT genre.id, genre.name, COUNT(movie.id) as count FROM genre LEFT JOIN movie ON genre.id = movie.genreId GROUP BY genre.id ORDER BY name";
                }
                
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Genre genre = GetGenre(reader);
                    if (genre != null)
                        genres.Add(genre);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetGenres(o); An error occurred while trying to get all genres", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return genres;
        }

        /// <summary>
        /// Gets all genres containing movies with specific watched state
        /// </summary>
        /// <param name="onlyMovieGenres">Determines whether genres without movies should be returned</param>
        /// <param name="watched">Watched state</param>
        /// <returns>List of genres</returns>
        public List<Genre> GetGenres(bool onlyMovieGenres, bool watched)
        {
            List<Genre> genres = new List<Genre>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                int w = watched ? 1 : 0; //convert manually, because string conversion doesn't work
                //Get genre object
                command = new SQLiteCommand(connection);
                if (onlyMovieGenres)
                {
                    command.CommandText = string.Format("SELECT genre.id, genre.name, COUNT(movie.id) as count FROM genre, movie WHERE genre.id = movie.genreId AND watched = {0} GROUP BY genre.id ORDER BY name", w);
                }
                else
                {
                    // Putting watched in the ON clause rather than WHERE keeps genres whose movies
                    // all have the other state: a genre with 2 unwatched movies appears with Count
                    // 0 when watched is true.
                    command.CommandText = string.Format("SELECT genre.id, genre.name, COUNT(movie.id) as count FROM genre LEFT JOIN movie ON genre.id = movie.genreId AND watched = {0} GROUP BY genre.id ORDER BY name", w);
                }

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Genre genre = GetGenre(reader);
                    if (genre != null)
                        genres.Add(genre);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetGenres(o,w); An error occurred while trying to get all genres with (un)watched movies", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return genres;
        }
        #endregion

        #region INSERT & DELETE
        /// <summary>
        /// Inserts a genre and sets its Id with the same last_insert_rowid then sqlite_sequence
        /// lookup as SaveMovie, returning the same object. genre.name is not UNIQUE, so equal names
        /// make separate rows. On error the object comes back with its previous Id.
        /// </summary>
        public Genre AddGenre(Genre genre)
        {
            SQLiteCommand command = null;
            try
            {
                if (string.IsNullOrEmpty(genre.Name))
                    genre.Name = "";
                command = new SQLiteCommand(connection);
                command.CommandText = string.Format("INSERT INTO genre (name) VALUES ('{0}')", genre.Name.Replace("'", "''"));
                command.ExecuteNonQuery();

                command.CommandText = "SELECT last_insert_rowid()";
                SQLiteDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    genre.Id = int.Parse(reader[0].ToString());
                }
                reader.Close();

                if (genre.Id <= 0)
                {
                    command.CommandText = "SELECT seq FROM sqlite_sequence WHERE name = 'genre'";
                    reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        genre.Id = int.Parse(reader[0].ToString());
                    }
                    reader.Close();
                }

                reader.Dispose();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.AddGenre(g); An error occurred while trying to add a genre", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            return genre;
        }

        /// <summary>
        /// Removes a genre and every movie in it together with their files, file links and person
        /// links, then any person left with no links. The movie rows go last because the earlier
        /// subqueries find the affected movies through movie.genreId.
        /// </summary>
        public void DeleteGenre(int genreId)
        {
            SQLiteCommand command = null;
            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = "DELETE FROM genre WHERE id = " + genreId;
                command.ExecuteNonQuery();
                // These four statements run from one command text separated by semicolons; the
                // person cleanup comes after the link deletion, so it sees the reduced link table.
                command.CommandText = string.Format("DELETE FROM file WHERE id IN (SELECT fileId FROM movielinkfile, movie WHERE movieId = movie.id AND genreId = {0}); "
                                                    + "DELETE FROM movielinkfile WHERE movieId IN (SELECT id FROM movie WHERE genreId = {0}); "
                                                    + "DELETE FROM movielinkperson WHERE movieId IN (SELECT id FROM movie WHERE genreId = {0}); "
                                                    + "DELETE FROM person WHERE id NOT IN (SELECT personId FROM movielinkperson)", genreId);
                command.ExecuteNonQuery();
                command.CommandText = "DELETE FROM movie WHERE genreId = " + genreId;
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.DeleteGenre(g); An error occurred while trying to delete genre", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }
        #endregion

        //#TABLE_language

        #region SELECT

        private Language GetLanguage(SQLiteDataReader reader)
        {
            // Same column contract as GetGenre: id, name and count.
            try
            {
                if (!reader.HasRows)
                    return null;

                int id = int.Parse(reader["id"].ToString());
                int count = int.Parse(reader["count"].ToString());
                return new Language(id, reader["name"].ToString()) { Count = count };
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetLanguage(r); An error occurred while reading database", ex);
            }
            return null;
        }

        /// <summary>
        /// Gets id and language of a specific language
        /// </summary>
        public Language GetLanguage(int langId)
        {
            // Same LEFT JOIN lookup as GetGenre(int), counting the movies that use the language.
            Language lang = null;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = string.Format("SELECT language.id, language.name, COUNT(movie.id) as count FROM language LEFT JOIN movie ON language.id = movie.langId WHERE language.id = {0} GROUP BY language.id", langId);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    lang = GetLanguage(reader);
                    return lang;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetLanguage(g); An error occurred while trying to get a specific language", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return lang;
        }

        /// <summary>
        /// Gets all languages
        /// </summary>
        /// <param name="onlyMovieLanguages">Indicates whether only languages in use (for movies) should be returned or all</param>
        /// <returns>List of languages</returns>
        public List<Language> GetLanguages(bool onlyMovieLanguages)
        {
            // Ordered by id, not name; in a table filled by AddWindowsLanguages ids rise in sorted
            // display-name order, so the result is alphabetical there as well.
            List<Language> langs = new List<Language>();

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                if (onlyMovieLanguages)
                {
                    command.CommandText = "SELECT language.id, language.name, COUNT(movie.id) as count FROM language, movie WHERE language.id = movie.langId GROUP BY language.id ORDER BY language.id";
                }
                else
                {
                    command.CommandText = "SELECT language.id, language.name, COUNT(movie.id) as count FROM language LEFT JOIN movie ON language.id = movie.langId GROUP BY language.id ORDER BY language.id";
                }
                
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Language lang = GetLanguage(reader);
                    if (lang != null)
                        langs.Add(lang);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetLanguages(o); An error occurred while trying to get all languages", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return langs;
        }

        /// <summary>
        /// Gets the id describing a language defined by windows as default
        /// </summary>
        public int GetDefaultLanguageId()
        {
            int langId = 0;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = "PRAGMA table_info (movie)";

                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    if (reader[1].Equals("langId"))
                    {
                        langId = int.Parse(reader[4].ToString());
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.GetDefaultLanguageId(); An error occurred while trying to get a the default language id", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            return langId;
        }
        #endregion

        #region INSERT & DELETE
        /// <summary>
        /// Clears and fills the language table with the windows supported languages
        /// </summary>
        public void RecreateLanguageTable()
        {
            // Drops and re-creates language with the same schema as CreateDatabase; the new table
            // is empty, so AddWindowsLanguages refills it. Movies keep their langId numbers, which
            // then point at the new rows in the current sorted order.
            try
            {
                SQLiteCommand command = new SQLiteCommand(connection);
                command.CommandText =
                    "DROP TABLE language";
                command.ExecuteNonQuery();

                command.CommandText =
                    "CREATE TABLE IF NOT EXISTS language (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , name TEXT NOT NULL  DEFAULT Unknown )";
                command.ExecuteNonQuery();

                command.Dispose();

                //fill table
                AddWindowsLanguages();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.RecreateLanguageTable(); An error occurred while trying to recreate the table 'language'", ex);
            }
        }
        #endregion

        #region OTHERS

        /// <summary>
        /// Brings a movie table made without the newer columns up to the current shape, since
        /// CREATE TABLE IF NOT EXISTS leaves an existing table untouched. Without type, the type,
        /// langId and certification columns are all added in one command; with type but no
        /// certification only that column is added.
        /// </summary>
        private void CheckDb(int langId)
        {
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                bool typeExists = false;
                bool certExists = false;

                command = new SQLiteCommand(connection);
                command.CommandText = "PRAGMA table_info (movie)";

                using (reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (reader[1].Equals("type"))
                        {
                            typeExists = true;
                        }
                        else if (reader[1].Equals("certification"))
                        {
                            certExists = true;
                        }
                    }
                }

                //Recent versions
                if (!typeExists)
                {
                    string commandLine = "ALTER TABLE movie ADD COLUMN type TEXT DEFAULT sd";
                    //Per default we assume that the user will use windows supported languages,
                    //so if we detect a supported default language we take this as default,
                    //otherwise we take the first ml - default.
                    if (langId != -1)
                    {
                        // The default becomes the detected language id; e.g. 41 gives "ALTER TABLE
                        // movie ADD COLUMN langId INTEGER DEFAULT 41", which GetDefaultLanguageId
                        // later reads back.
                        commandLine = string.Format("{0}; ALTER TABLE movie ADD COLUMN langId INTEGER DEFAULT {1}", commandLine, langId);
                    }
                    else
                    {
                        commandLine = string.Format("{0}; ALTER TABLE movie ADD COLUMN langId INTEGER DEFAULT 1", commandLine);
                    }

                    commandLine = string.Format("{0}; ALTER TABLE movie ADD COLUMN certification TEXT", commandLine);
                    command.CommandText = commandLine;

                    command.ExecuteNonQuery();
                }
                else if (!certExists)
                {
                    command.CommandText = "ALTER TABLE movie ADD COLUMN certification TEXT";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.CheckDb(); An error occurred while trying to check database for version", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }
        }

        /// <summary>
        /// Fills languages to table, but only those of class
        /// System.Globalization.CultureTypes.NeutralCultures,
        /// that have children that are NOT neutral!
        /// Gets index of current culture languages, that can be used as default
        /// </summary>
        /// <returns>Id of current culture language</returns>
        private int AddWindowsLanguages()
        {
            // Returns 0 when the table already has rows or no language is found, otherwise the
            // 1-based position of the current culture's language in the sorted list.
            int langId = -1;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = "SELECT COUNT(*) FROM language";
                reader = command.ExecuteReader();
                reader.Read();
                // Only an empty table is filled, so running this on every connect inserts the
                // languages once.
                if (int.Parse(reader[0].ToString()) == 0)
                {
                    reader.Close();

                    //Get all windows languages
                    List<string> languages = new List<string>();
                    int enIndex = -1;
                    int i = 0;
                    foreach (
                        CultureInfo cl in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
                    {
                        //test for parent-child relationship
                        if (!cl.Parent.IsNeutralCulture)
                        {
                            //English, not for example: Arabic, Arabic
                            languages.Add(cl.DisplayName);
                        }
                        // enIndex records English's position in the unsorted GetCultures list, for
                        // the fallback below.
                        if (enIndex == -1 && cl.EnglishName.Equals("English"))
                        {
                            enIndex = i;
                        }
                        i++;
                    }
                    // Sorting fixes the insertion order, so on a fresh table a language's id is
                    // its index + 1; a language at index 40 gets id 41.
                    languages.Sort();

                    //detect current culture language to set as default language
                    //if culture is neutral, detect parent culture
                    if (CultureInfo.CurrentCulture.Parent.IsNeutralCulture)
                    {
                        //for example current culture = Arabic (Saudi Arabia) -> parent = Arabic
                        langId = languages.IndexOf(CultureInfo.CurrentCulture.Parent.DisplayName);
                    }
                    else
                    {
                        langId = languages.IndexOf(CultureInfo.CurrentCulture.DisplayName);
                    }

                    // Falls back to English when the current language is not in the list.
                    if (langId == -1)
                        langId = languages.IndexOf(CultureInfo.GetCultures(CultureTypes.NeutralCultures)[enIndex].DisplayName);

                    //save
                    command.CommandText = "";
                    // All inserts are joined into one command text, which begins with an empty
                    // statement before the first semicolon.
                    foreach (string t in languages)
                    {
                        command.CommandText = string.Format("{0}; INSERT INTO language (name) VALUES ('{1}')", command.CommandText, t.Replace("'", "''"));
                    }
                    if (!string.IsNullOrEmpty(command.CommandText))
                    {
                        command.ExecuteNonQuery();
                    }

                    // The setting is seeded only while unset, with the same index + 1 id the
                    // method returns.
                    if (Settings.Default.DEFAULT_LANGUAGE_ID <= 0)
                    {
                        Settings.Default.DEFAULT_LANGUAGE_ID = langId + 1;
                        Settings.Default.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.AddWindowsLanguages(); An error occurred while trying to languages to table", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (command != null)
                    command.Dispose();
            }

            // The pre-increment turns the 0-based index into the row id, and -1 (not found, or
            // table already filled) into 0.
            return ++langId;
        }

        /// <summary>
        /// Only when the database file exists, reopens the connection on it and drops all seven
        /// tables in a fixed order; the first failure is logged and leaves the remaining tables in
        /// place. The connection stays open afterwards.
        /// </summary>
        private void DropDatabase()
        {
            if (System.IO.File.Exists(PATH_TO_DB + "\\MovieDatabase.db3"))
            {
                try
                {
                    Disconnect();
                    connection = new SQLiteConnection();
                    connection.ConnectionString = string.Format("Data Source={0}\\MovieDatabase.db3", PATH_TO_DB);

                    connection.Open();

                    SQLiteCommand command = new SQLiteCommand(connection);

                    command.CommandText = "DROP TABLE file";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE genre";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE movie";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE movielinkfile";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE language";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE movielinkperson";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE person";
                    command.ExecuteNonQuery();

                    command.Dispose();
                }
                catch (Exception ex)
                {
                    ErrorLogger.Log("MovieDatabase.DropDatabase(); An error occurred while trying to drop tables", ex);
                }
            }
        }

        /// <summary>
        /// Opens the shared connection on MovieDatabase.db3 and creates any missing table. Language
        /// is created and filled before movie so the movie table's langId default can be the
        /// detected language id, with 0 mapped to 1. CheckDb runs last to add newer columns to a
        /// movie table that already existed. The connection is left open for all later calls.
        /// </summary>
        private void CreateDatabase()
        {
            //create tables
            Disconnect();
            connection = new SQLiteConnection();
            connection.ConnectionString = string.Format("Data Source={0}\\MovieDatabase.db3", PATH_TO_DB);

            SQLiteCommand command = null;

            try
            {
                // Open is inside the try, so a file that cannot be opened is logged and no tables
                // are created.
                connection.Open();

                command = new SQLiteCommand(connection);

                //#TABLE_file
                command.CommandText =
                    "CREATE TABLE IF NOT EXISTS file (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , path TEXT NOT NULL UNIQUE)";
                command.ExecuteNonQuery();
                //#TABLE_genre
                command.CommandText =
                    "CREATE TABLE IF NOT EXISTS genre (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , name TEXT NOT NULL  DEFAULT Unknown )";
                command.ExecuteNonQuery();
                //#TABLE_language
                command.CommandText =
                    "CREATE TABLE IF NOT EXISTS language (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , name TEXT NOT NULL  DEFAULT Unknown )";
                command.ExecuteNonQuery();

                //fill table
                int langId = AddWindowsLanguages();

                if (langId == 0)
                    langId = 1;

                //create movie table in the meanwhile
                command.CommandText =
                    string.Format(
                        "CREATE TABLE IF NOT EXISTS movie (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , title TEXT NOT NULL , tagline TEXT, plot TEXT, rating DOUBLE DEFAULT 0, year INTEGER DEFAULT 1885, runtime INTEGER DEFAULT 0, watched BOOL DEFAULT 0, updatedOn DATETIME NOT NULL  DEFAULT CURRENT_DATE, genreId INTEGER NOT NULL, type TEXT DEFAULT sd , langId INTEGER DEFAULT {0}, certification TEXT)",
                        langId);
                command.ExecuteNonQuery();

                //#TABLE_movielinkfile
                command.CommandText =
                    "CREATE TABLE IF NOT EXISTS movielinkfile (movieId INTEGER NOT NULL , fileId INTEGER NOT NULL  UNIQUE )";
                command.ExecuteNonQuery();
                //#TABLE_movielinkperson
                command.CommandText =
                    "CREATE TABLE IF NOT EXISTS movielinkperson (movieId INTEGER NOT NULL , personId INTEGER NOT NULL , role TEXT NOT NULL Default actor)";
                command.ExecuteNonQuery();
                //#TABLE_person
                command.CommandText =
                    "CREATE TABLE IF NOT EXISTS person (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , name TEXT NOT NULL UNIQUE)";
                command.ExecuteNonQuery();


                //check database
                CheckDb(langId);
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.CreateDatabase(); An error occurred while trying to create the database tables", ex);
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
        }
        #endregion

        #region CONNECTION


        /// <summary>
        /// Settles the database and thumbnail folders, creating them if needed, then opens the
        /// connection through CreateDatabase; the constructor's connection has no data source, so
        /// this has to run before any query. When a configured folder cannot be created, the
        /// GlobalSettings default replaces it and is written to paths.xml, so later starts use it
        /// directly. If anything else fails, CreateDatabase is skipped and no connection is opened.
        /// </summary>
        public void Connect()
        {
            try
            {
                //Read paths
                if (System.IO.File.Exists(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
                {
                    ReadPaths();
                }
                else
                {
                    WritePaths();
                }

                //test thumbs folder
                if (!Directory.Exists(PATH_TO_THUMBS))
                {
                    try
                    {
                        // The configured folder is tried first; only if creating it fails does the
                        // default THUMBS_FOLDER take over, get written to paths.xml and be
                        // created.
                        Directory.CreateDirectory(PATH_TO_THUMBS);
                    }
                    catch (Exception e)
                    {
                        ErrorLogger.Log(
                            "MovieDatabase.Connect(); An error occurred while trying to create thumbs folder, default thumbs folder will be used",
                            e);
                        PATH_TO_THUMBS = GlobalSettings.THUMBS_FOLDER;

                        //Write paths
                        WritePaths();

                        //create missing folders
                        Directory.CreateDirectory(PATH_TO_THUMBS);
                    }
                }

                //test database folder / file
                //UPDATE paths.xml until default values are reached when still there are errors
                if (!System.IO.File.Exists(PATH_TO_DB + "\\MovieDatabase.db3"))
                {
                    try
                    {
                        Directory.CreateDirectory(PATH_TO_DB);
                        // CreateFile makes an empty database file; CreateDatabase adds the tables
                        // afterwards.
                        SQLiteConnection.CreateFile(PATH_TO_DB + "\\MovieDatabase.db3");
                    }
                    catch (Exception e)
                    {
                        ErrorLogger.Log(
                            "MovieDatabase.Connect(); An error occurred while trying to create database (folder), default database folder will be used",
                            e);

                        PATH_TO_DB = GlobalSettings.DATABASE_FOLDER;

                        //Write paths
                        WritePaths();

                        //create missing folders
                        if (!System.IO.File.Exists(PATH_TO_DB + "\\MovieDatabase.db3"))
                        {
                            Directory.CreateDirectory(PATH_TO_DB);
                            SQLiteConnection.CreateFile(PATH_TO_DB + "\\MovieDatabase.db3");
                        }
                    }
                }
                // The suffix is added after the folder checks and after any WritePaths call, so
                // paths.xml keeps the base thumbnail folder while GetMovie, SaveMovie and
                // DeleteMovie work inside its Movies subfolder.
                PATH_TO_THUMBS += "\\Movies";
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.Connect(); An error occurred while trying to connect to a movie database", ex);
                return;
            }

            CreateDatabase();
        }

        #region PATHS.XML

        /// <summary>
        /// After an element start for database or thumbs, one more Read moves to its text node,
        /// whose Value is the path. A path still null or empty after reading falls back to its
        /// GlobalSettings default.
        /// </summary>
        private void ReadPaths()
        {
            XmlReader reader = null;

            try
            {
                using (reader = XmlReader.Create(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name.Equals("database"))
                            {
                                reader.Read();
                                PATH_TO_DB = reader.Value;
                            }
                            else if (reader.Name.Equals("thumbs"))
                            {
                                reader.Read();
                                PATH_TO_THUMBS = reader.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.ReadPaths(); An error occurred while trying to read the xml file 'info\\paths.xml'", ex);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            if (string.IsNullOrEmpty(PATH_TO_DB))
                PATH_TO_DB = GlobalSettings.DATABASE_FOLDER;
            if (string.IsNullOrEmpty(PATH_TO_THUMBS))
                PATH_TO_THUMBS = GlobalSettings.THUMBS_FOLDER;
        }

        /// <summary>
        /// Writes the current paths to paths.xml in the info folder as a paths element holding
        /// database and thumbs, creating the folder if needed. When no file exists yet the defaults
        /// are assigned first; Connect also calls this after switching to a fallback folder so that
        /// choice is kept.
        /// </summary>
        private void WritePaths()
        {
            //Set default paths, if there are none yet
            if (!System.IO.File.Exists(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
            {
                PATH_TO_DB = GlobalSettings.DATABASE_FOLDER;
                PATH_TO_THUMBS = GlobalSettings.THUMBS_FOLDER;
            }

            if (!Directory.Exists(GlobalSettings.INFO_FOLDER))
            {
                Directory.CreateDirectory(GlobalSettings.INFO_FOLDER);
            }

            XmlTextWriter writer = null;
            try
            {
                using (writer = new XmlTextWriter(GlobalSettings.INFO_FOLDER + "\\paths.xml", System.Text.Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("paths");

                    writer.WriteElementString("database", PATH_TO_DB);
                    writer.WriteElementString("thumbs", PATH_TO_THUMBS);

                    writer.WriteEndElement();
                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log("MovieDatabase.WritePaths(); An error occurred while trying to write the xml file 'info\\paths.xml'", ex);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
        #endregion

        /// <summary>
        /// Closes and releases the connection only while it is open, then nulls the field;
        /// CreateDatabase and DropDatabase call this before building a new connection.
        /// </summary>
        public void Disconnect()
        {
            if (connection != null && connection.State == ConnectionState.Open)
            {
                connection.Close();
                connection.Dispose();
                connection = null;
            }
        }
        #endregion
    }
}
