/*
 * Stores a library of series, seasons and episodes in a local SQLite file and keeps a matching
 * tree of thumbnail images on disk. Connect must run first: it resolves the database and thumbnail
 * folders from an XML settings file, creates the file and tables, and opens the single shared
 * connection that every other method uses. Readers build Series, Season and Episode objects from
 * rows and nest them by walking down from series to seasons to episodes. Watched changes and
 * deletes cascade upward: episode to season to series. Import wipes the tables and refills them
 * from a second SQLite database opened on its own connection, reporting progress through a
 * BackgroundWorker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using HomeMedia_Main.Common_Files;
using HomeMedia_Main.logging;
using HomeMedia_Main.Series_Files.DatabaseObjects;
using HomeMedia_Main.Properties;

namespace HomeMedia_Main.Series_Files
{
    /// <summary>
    /// Rows are linked by onlineId, not by the autoincrement id: season.seriesId holds a
    /// series.onlineId and episode.seasonId holds a season.onlineId. Almost every method catches
    /// its own exceptions, passes them to ErrorLogger and returns a default value instead of
    /// throwing.
    /// </summary>
    public class SeriesDatabase
    {
        // Private Fields
        private SQLiteConnection connection;
        /// <summary>
        /// Folder holding SeriesDatabase.db3; set by ReadPaths or WritePaths and replaced by
        /// GlobalSettings.DATABASE_FOLDER if the file cannot be created there.
        /// </summary>
        private String PATH_TO_DB;
        /// <summary>
        /// Root of the thumbnail tree, with "\Series" appended at the end of Connect. Layout used
        /// throughout: {root}\{seriesOnlineId}\banner.jpg, poster.jpg and backdrop.jpg;
        /// {root}\{seriesOnlineId}\{seasonOnlineId}\poster.jpg; and
        /// {root}\{seriesOnlineId}\{seasonOnlineId}\{episodeOnlineId}.jpg.
        /// </summary>
        private String PATH_TO_THUMBS;

        // Public Properties

        public bool IsImporting { get; set; }

        /// <summary>
        /// True only after Connect or CreateDatabase has opened the connection; Disconnect nulls
        /// the field, so this also guards against a disposed connection.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return connection != null && connection.State == System.Data.ConnectionState.Open;
            }
        }

        // Constructors

        public SeriesDatabase()
        {
            // The connection has no connection string yet; no query works until Connect replaces
            // it with an opened one.
            connection = new SQLiteConnection();
            IsImporting = false;
        }

        #region SERIES

        /// <summary>
        /// Get the current series from the database
        /// </summary>
        /// <param name="reader">A filled reader</param>
        /// <returns>A series object</returns>
        private Series GetSeries(SQLiteDataReader reader)
        {
            try
            {
                // Every column is read as text and parsed, so a missing column or a value that
                // does not parse throws into the catch below and the row yields null.
                int id = int.Parse(reader["id"].ToString());
                int onlineId = int.Parse(reader["onlineId"].ToString());

                var series = new Series(id, reader["title"].ToString(), new ObservableCollection<Season>());
                series.OnlineId = onlineId;
                series.Plot = reader["plot"].ToString();
                // The watched column is parsed with bool.Parse on its text form; a value whose
                // text is not "True" or "False" fails and the whole row is dropped.
                series.Watched = bool.Parse(reader["watched"].ToString());

                // Image paths are derived from OnlineId alone and set whether or not the files
                // exist; callers that save thumbnails check File.Exists on these paths.
                series.BannerPath = String.Format("{0}\\{1}\\banner.jpg", PATH_TO_THUMBS, series.OnlineId);
                series.PosterPath = String.Format("{0}\\{1}\\poster.jpg", PATH_TO_THUMBS, series.OnlineId);
                series.BackdropPath = String.Format("{0}\\{1}\\backdrop.jpg", PATH_TO_THUMBS, series.OnlineId);

                return series;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeries(r); An error occurred while reading database", e);
            }

            // Reached only after a logged failure; each caller tests for null and skips the row.
            return null;
        }

        /// <summary>
        /// Get a series from the database
        /// </summary>
        /// <param name="onlineId">The online id of the series</param>
        /// <returns>The series with all its seasons and episodes</returns>
        public Series GetSeries(int onlineId)
        {
            Series series = null;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get series
            try
            {
                command = new SQLiteCommand(connection);
                // onlineId is declared UNIQUE, so the loop runs at most once; with no match the
                // method returns null.
                command.CommandText = String.Format("SELECT * FROM series WHERE onlineId = {0}", onlineId);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    series = GetSeries(reader);
                    if (series != null)
                    {
                        // Passing false loads every season in full, including all episodes, so one
                        // call fetches the whole tree of the series.
                        series.Seasons = new ObservableCollection<Season>(GetSeasonsFor(false, series.OnlineId));
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeries(s); An error occurred while trying to get a specific series", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return series;
        }

        /// <summary>
        /// Get a series from the database based on a season onlineId
        /// </summary>
        /// <param name="seasonId">The onlineId (not the id) of the season</param>
        /// <returns>The series with all its seasons and episodes</returns>
        public Series GetSeriesOfSeason(int seasonId)
        {
            Series series = null;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get series
            try
            {
                command = new SQLiteCommand(connection);
                // The subquery finds the seriesId stored on the season, then selects the series
                // whose onlineId equals it; an unknown season id yields no row and a null result.
                command.CommandText = String.Format("SELECT * FROM series WHERE onlineId IN (SELECT seriesId FROM season WHERE onlineId = {0})", seasonId);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    series = GetSeries(reader);
                    if (series != null)
                    {
                        series.Seasons = new ObservableCollection<Season>(GetSeasonsFor(false, series.OnlineId));
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeriesOfSeason(s); An error occurred while trying to get the series of a specific season", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return series;
        }

        /// <summary>
        /// Get a list of all series from the database
        /// </summary>
        /// <param name="shallow">Whether to include seasons, default true (faster)</param>
        /// <returns>A list with all the series</returns>
        public List<Series> GetSeries(Boolean shallow)
        {
            List<Series> seriesList = new List<Series>();
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get series
            try
            {
                command = new SQLiteCommand(connection);
                if (shallow)
                {
                    // The implicit join with season drops any series that has no season rows, so
                    // the shallow list can be shorter than the full one. For a series with 3
                    // seasons, count is 3.
                    command.CommandText = "SELECT series.id, series.onlineId, title, plot, series.watched, COUNT(season.onlineId) as count FROM series, season WHERE seriesId = series.onlineId GROUP BY series.onlineId ORDER BY title";
                }
                else
                {
                    // The full query has no join, so series without seasons are included here with
                    // an empty Seasons collection.
                    command.CommandText = "SELECT * FROM series ORDER BY title";
                }
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Series series = GetSeries(reader);
                    if (series != null)
                    {
                        if (shallow)
                        {
                            // Shallow series carry only the season count; Seasons stays the empty
                            // collection created in GetSeries(reader).
                            series.Count = int.Parse(reader["count"].ToString());
                        }
                        else
                        {
                            series.Seasons = new ObservableCollection<Season>(GetSeasonsFor(shallow, series.OnlineId));
                        }

                        seriesList.Add(series);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeries(); An error occurred while trying to get all series", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return seriesList;
        }

        /// <summary>
        /// Get the list of all the series in the database, will be executed async
        /// </summary>
        /// <param name="series">The list that should contain the series</param>
        public void GetSeriesFilling(ObservableCollection<Series> series)
        {
            // A null collection is ignored; nothing is read.
            if (series == null)
            {
                return;
            }

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get series
            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = "SELECT * FROM series ORDER BY title";
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Series newSeries = GetSeries(reader);
                    if (newSeries != null)
                    {
                        // Seasons and episodes are loaded on the calling thread, so only the final
                        // Add needs the UI thread.
                        newSeries.Seasons = new ObservableCollection<Season>(GetSeasonsFor(false, newSeries.OnlineId));

                        if (Application.Current != null)
                        {
                            // Dispatcher.Invoke runs the Add synchronously on the application's UI
                            // thread, so a collection bound to WPF controls is only touched there,
                            // and series appear one at a time in title order.
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                series.Add(newSeries);
                            }));
                        }
                        else
                        {
                            // Without a running Application there is no dispatcher, so reading
                            // stops; the finally block still closes the reader and command.
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeriesFilling(); An error occurred while trying to get all series", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Get a list of all (un)watched series from the database
        /// </summary>
        /// <param name="shallow">Whether to include seasons, default true (faster)</param>
        /// <param name="watched">Whether to get watched or unwatched series</param>
        /// <returns>A list with all the (un)watched series</returns>
        public List<Series> GetSeries(Boolean shallow, Boolean watched)
        {
            List<Series> seriesList = new List<Series>();
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get series
            try
            {
                int seriesWatched = watched ? 1 : 0;
                command = new SQLiteCommand(connection);
                if (shallow)
                {
                    // A series qualifies when its own flag matches or any season or episode under
                    // it matches; the count only covers seasons whose flag matches or that hold a
                    // matching episode. Example for watched = false: a series has season 1 fully
                    // watched and season 2 with one unwatched episode, so it is listed with count
                    // 1.
                    command.CommandText = String.Format("SELECT series.id, series.onlineId, title, plot, series.watched, COUNT(season.id) as count FROM series, season WHERE seriesId = series.onlineId AND (series.watched = {0} OR series.onlineId IN (SELECT seriesId FROM season WHERE watched = {0} OR onlineId IN (SELECT seasonId FROM episode WHERE watched = {0}))) AND (season.watched = {0} OR season.onlineId IN (SELECT seasonId FROM episode WHERE watched = {0})) GROUP BY series.onlineId ORDER BY title", seriesWatched);
                }
                else
                {
                    // Same qualifying rule as the shallow query but without the join, so a series
                    // is listed even when it has no seasons, as long as its own flag matches.
                    command.CommandText = String.Format("SELECT * FROM series WHERE watched = {0} OR onlineId IN (SELECT seriesId FROM season WHERE watched = {0} OR onlineId IN (SELECT seasonId FROM episode WHERE watched = {0})) ORDER BY title", seriesWatched);
                }
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Series series = GetSeries(reader);
                    if (series != null)
                    {
                        if (shallow)
                        {
                            series.Count = int.Parse(reader["count"].ToString());
                        }
                        else
                        {
                            // The same watched filter is applied to the nested seasons and their
                            // episodes, so the tree contains only the matching branches.
                            series.Seasons = new ObservableCollection<Season>(GetSeasonsFor(shallow, series.OnlineId, watched));
                        }

                        seriesList.Add(series);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeries(w); An error occurred while trying to get all (un)watched series", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return seriesList;
        }

        /// <summary>
        /// Set the (un)watched status for a series
        /// </summary>
        /// <param name="seriesId">The online id of the series</param>
        /// <param name="watched">true for watched; false for unwatched</param>
        /// <param name="down">If we need to (un)watch seasons and episodes too</param>
        public void MarkSeriesWatched(Int32 seriesId, Boolean watched, Boolean down)
        {
            int seriesWatched = watched ? 1 : 0;
            SQLiteCommand command = null;

            //try to update series
            try
            {
                command = new SQLiteCommand(connection);
                // The series row is updated first; with down false only this row changes.
                command.CommandText = String.Format("UPDATE series SET watched = {0} WHERE onlineId = {1}", seriesWatched, seriesId);
                command.ExecuteNonQuery();

                if (down)
                {
                    // Seasons are matched by seriesId and episodes by a subquery on
                    // season.seriesId rather than on watched, so the order of these two updates
                    // does not change the outcome.
                    command.CommandText = String.Format("UPDATE season SET watched = {0} WHERE seriesId = {1}", seriesWatched, seriesId);
                    command.ExecuteNonQuery();
                    command.CommandText = String.Format("UPDATE episode SET watched = {0} WHERE seasonId IN (SELECT onlineId FROM season WHERE seriesId = {1})", seriesWatched, seriesId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.MarkSeriesWatched(s, w, d); An error occurred while trying to update series watched status", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Delete a series from the database
        /// </summary>
        /// <param name="seriesId">The online id of the series</param>
        /// <param name="down">If we need to delete seasons and episodes too</param>
        public void DeleteSeries(Int32 seriesId, Boolean down)
        {
            SQLiteCommand command = null;

            //try to delete series
            try
            {
                command = new SQLiteCommand(connection);

                if (down)
                {
                    // Episodes must go first because they are found through the season rows;
                    // deleting the seasons first would leave the subquery empty and the episodes
                    // behind.
                    command.CommandText = String.Format("DELETE FROM episode WHERE seasonId IN (SELECT onlineId FROM season WHERE seriesId = {0})", seriesId);
                    command.ExecuteNonQuery();
                    command.CommandText = String.Format("DELETE FROM season WHERE seriesId = {0}", seriesId);
                    command.ExecuteNonQuery();
                }

                // The series row is removed even when down is false, leaving its season and
                // episode rows in the tables.
                command.CommandText = "DELETE FROM series WHERE onlineId = " + seriesId;
                command.ExecuteNonQuery();

                //try delete folder with thumb
                String path = String.Format("{0}\\{1}", PATH_TO_THUMBS, seriesId);
                // Removing the series folder recursively also removes every season poster and
                // episode thumbnail under it.
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.DeleteSeries(s, d); An error occurred while trying to delete series or thumb", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Save the information of a series in the database
        /// </summary>
        /// <param name="series">The series to save</param>
        /// <param name="watched">True if watched; false if unwatched</param>
        /// <param name="bannerPath">The new banner path, will only change banner if the old path doesn't exist anymore</param>
        /// <param name="posterPath">The new poster path, will only change poster if the old path doesn't exist anymore</param>
        /// <param name="backdropPath">The new backdrop path, will only change backdrop if the old path doesn't exist anymore</param>
        /// <returns>A new series object with the updated values</returns>
        public Series SaveSeries(Series series, Boolean watched, String bannerPath, String posterPath, String backdropPath)
        {
            //if watched has been changed, loop through and also mark the seasons and episodes
            if (watched != series.Watched)
            {
                // MarkSeriesWatched with down true rewrites every season and episode of the
                // series, and the reload brings the in-memory Seasons in line with the new flags.
                MarkSeriesWatched(series.OnlineId, watched, true);

                series.Seasons = new ObservableCollection<Season>(GetSeasonsFor(false, series.OnlineId));
                series.Watched = watched;
            }

            //try to update series
            SQLiteCommand command = null;
            try
            {
                // Null or empty text is stored as an empty string so the Replace calls below never
                // run on null.
                if (String.IsNullOrEmpty(series.Title))
                {
                    series.Title = "";
                }
                if (String.IsNullOrEmpty(series.Plot))
                {
                    series.Plot = "";
                }
                command = new SQLiteCommand(connection);
                // Doubling single quotes keeps the values inside their SQL string literals;
                // "Grey's" is written as 'Grey''s'. Only title and plot change; the watched flag
                // was handled above.
                command.CommandText = String.Format("UPDATE series SET title = '{0}', plot = '{1}' WHERE onlineId = {2}", series.Title.Replace("'", "''"), series.Plot.Replace("'", "''"), series.OnlineId);
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.SaveSeries(s, w, b, p); An error occurred while trying to update season information", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }

            //save thumb and update path
            if (!Directory.Exists(PATH_TO_THUMBS))
            {
                // If the thumbnail root has gone missing it is rebuilt from
                // GlobalSettings.THUMBS_FOLDER plus "\Series", the same shape Connect produces.
                PATH_TO_THUMBS = String.Format("{0}\\{1}", GlobalSettings.THUMBS_FOLDER, "Series");
            }
            // Target folder for the series images, with a trailing backslash, keyed by OnlineId.
            String path = String.Format("{0}\\{1}\\", PATH_TO_THUMBS, series.OnlineId);

            // A new image is fetched only when the current one is absent on disk and the new path
            // is an http or https URL ending in .jpg or .jpeg; otherwise the existing path is
            // kept.
            if (String.IsNullOrEmpty(series.BannerPath) || !File.Exists(series.BannerPath))
            {
                if (!String.IsNullOrEmpty(bannerPath))
                {
                    if (bannerPath.StartsWith("http://") || bannerPath.StartsWith("https://"))
                    {
                        if (bannerPath.ToLower().EndsWith(".jpg") || bannerPath.EndsWith(".jpeg"))
                        {
                            // The banner is saved as banner.jpg using the banner width setting
                            // with -1 for height, and BannerPath takes whatever path
                            // ResizeAndSaveImage returns.
                            series.BannerPath = FileUtil.ResizeAndSaveImage(path, bannerPath, "banner.jpg", Settings.Default.THUMB_BANNER_WIDTH, -1);
                        }
                    }
                }
            }

            if (String.IsNullOrEmpty(series.PosterPath) || !File.Exists(series.PosterPath))
            {
                if (!String.IsNullOrEmpty(posterPath))
                {
                    if (posterPath.StartsWith("http://") || posterPath.StartsWith("https://"))
                    {
                        if (posterPath.ToLower().EndsWith(".jpg") || posterPath.EndsWith(".jpeg"))
                        {
                            // The poster passes -1 for width and the poster height setting.
                            series.PosterPath = FileUtil.ResizeAndSaveImage(path, posterPath, "poster.jpg", -1, Settings.Default.THUMB_POSTER_HEIGHT);
                        }
                    }
                }
            }

            if (String.IsNullOrEmpty(series.BackdropPath) || !File.Exists(series.BackdropPath))
            {
                if (!String.IsNullOrEmpty(backdropPath))
                {
                    if (backdropPath.StartsWith("http://") || backdropPath.StartsWith("https://"))
                    {
                        if (backdropPath.ToLower().EndsWith(".jpg") || backdropPath.EndsWith(".jpeg"))
                        {
                            // The backdrop passes -1 for both dimensions.
                            series.BackdropPath = FileUtil.ResizeAndSaveImage(path, backdropPath, "backdrop.jpg", -1, -1);
                        }
                    }
                }
            }

            return series;
        }

        /// <summary>
        /// Insert a series in the database
        /// </summary>
        /// <param name="series">The series to insert</param>
        public void InsertSeries(Series series)
        {
            SQLiteCommand command = null;

            //try to insert series
            try
            {
                if (String.IsNullOrEmpty(series.Title))
                {
                    series.Title = "";
                }
                if (String.IsNullOrEmpty(series.Plot))
                {
                    series.Plot = "";
                }
                command = new SQLiteCommand(connection);
                // The watched value is written as the quoted string '1' or '0' into the BOOL
                // column.
                command.CommandText = String.Format("INSERT INTO series (onlineId, title, plot, watched) VALUES ({0}, '{1}', '{2}', '{3}')", series.OnlineId, series.Title.Replace("'", "''"), series.Plot.Replace("'", "''"), series.Watched ? 1 : 0);
                command.ExecuteNonQuery();

                // onlineId is UNIQUE, so this reads back the autoincrement id just assigned and
                // stores it on the object; if the insert failed, the exception skips this step and
                // Id keeps its old value.
                command.CommandText = String.Format("SELECT id FROM series WHERE onlineId = {0}", series.OnlineId);
                var reader = command.ExecuteReader();
                reader.Read();
                series.Id = int.Parse(reader[0].ToString());

                reader.Close();
                reader.Dispose();
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.InsertSeries(s); An error occurred while trying to insert the series in database", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }

            //save thumb and update path
            if (!Directory.Exists(PATH_TO_THUMBS))
            {
                PATH_TO_THUMBS = String.Format("{0}\\{1}", GlobalSettings.THUMBS_FOLDER, "Series");
            }
            String path = String.Format("{0}\\{1}\\", PATH_TO_THUMBS, series.OnlineId);

            // Unlike SaveSeries, any path ending in .jpg or .jpeg is passed on, not only http or
            // https URLs; anything else, including an empty path, leaves an empty image path on
            // the object.
            if (!String.IsNullOrEmpty(series.BannerPath))
            {
                if (series.BannerPath.ToLower().EndsWith(".jpg") || series.BannerPath.ToLower().EndsWith(".jpeg"))
                {
                    series.BannerPath = FileUtil.ResizeAndSaveImage(path, series.BannerPath, "banner.jpg", Settings.Default.THUMB_BANNER_WIDTH, -1);
                }
                else
                {
                    series.BannerPath = "";
                }
            }
            else
            {
                series.BannerPath = "";
            }

            if (!String.IsNullOrEmpty(series.PosterPath))
            {
                if (series.PosterPath.ToLower().EndsWith(".jpg") || series.PosterPath.ToLower().EndsWith(".jpeg"))
                {
                    series.PosterPath = FileUtil.ResizeAndSaveImage(path, series.PosterPath, "poster.jpg", -1, Settings.Default.THUMB_POSTER_HEIGHT);
                }
                else
                {
                    series.PosterPath = "";
                }
            }
            else
            {
                series.PosterPath = "";
            }

            if (!String.IsNullOrEmpty(series.BackdropPath))
            {
                if (series.BackdropPath.ToLower().EndsWith(".jpg") || series.BackdropPath.ToLower().EndsWith(".jpeg"))
                {
                    series.BackdropPath = FileUtil.ResizeAndSaveImage(path, series.BackdropPath, "backdrop.jpg", -1, -1);
                }
                else
                {
                    series.BackdropPath = "";
                }
            }
            else
            {
                series.BackdropPath = "";
            }
        }

        /// <summary>
        /// Check if a series is already in the database
        /// </summary>
        /// <param name="seriesId">The online id of the series</param>
        /// <returns>True if the series is in the database; false if not</returns>
        public Boolean IsSeriesInDatabase(Int32 seriesId)
        {
            // Starts as true, so a failed query reports the series as present.
            Boolean result = true;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to return whether the series is in the database
            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = String.Format("SELECT Count(*) FROM series WHERE onlineId = {0}", seriesId);
                reader = command.ExecuteReader();
                reader.Read();
                // COUNT(*) always returns one row; any value above zero means present.
                result = int.Parse(reader[0].ToString()) > 0;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.IsSeriesInDB(s); An error occurred while trying to determine if series is in database", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return result;
        }

        #endregion

        #region SEASONS

        /// <summary>
        /// Get the current season from the database
        /// </summary>
        /// <param name="reader">A filled reader</param>
        /// <returns>A season object</returns>
        private Season GetSeason(SQLiteDataReader reader)
        {
            try
            {
                int id = int.Parse(reader["id"].ToString());
                int onlineId = int.Parse(reader["onlineId"].ToString());

                // The season is constructed with id, number and an empty episode collection;
                // episodes are attached by the callers.
                var season = new Season(id, int.Parse(reader["number"].ToString()), new ObservableCollection<Episode>());
                season.OnlineId = onlineId;
                season.Watched = bool.Parse(reader["watched"].ToString());

                // seriesId holds the parent series onlineId and is needed to place the poster in
                // the series folder.
                season.SeriesId = int.Parse(reader["seriesId"].ToString());

                // The poster path is computed, not stored, and may point at a file that does not
                // exist.
                String path = String.Format("{0}\\{1}\\{2}\\poster.jpg", PATH_TO_THUMBS, season.SeriesId, season.OnlineId);
                season.PosterPath = path;

                return season;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeason(r); An error occurred while reading database", e);
            }

            return null;
        }

        /// <summary>
        /// Get a season from the database
        /// </summary>
        /// <param name="seasonId">The online id of the season</param>
        /// <returns>The season with all its episodes</returns>
        public Season GetSeason(Int32 seasonId)
        {
            Season season = null;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get season
            try
            {
                command = new SQLiteCommand(connection);
                // onlineId is UNIQUE, so at most one season is returned; with no match the result
                // is null.
                command.CommandText = String.Format("SELECT * FROM season WHERE onlineId = {0}", seasonId);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    season = GetSeason(reader);
                    if (season != null)
                    {
                        // Episodes are loaded by the argument, which equals the season's onlineId
                        // matched above.
                        season.Episodes = new ObservableCollection<Episode>(GetEpisodesFor(seasonId));
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeason(s); An error occurred while trying to get a specific season", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return season;
        }

        /// <summary>
        /// Get a watched or unwatched season from the database
        /// </summary>
        /// <param name="seasonId">The online id of the season</param>
        /// <param name="watched">true for watched; false for unwatched</param>
        /// <returns>The season with all its (un)watched episodes</returns>
        public Season GetSeason(Int32 seasonId, Boolean watched)
        {
            Season season = null;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get season
            try
            {
                int seasonWatched = watched ? 1 : 0;
                command = new SQLiteCommand(connection);
                // The season is returned only if it has at least one episode with the requested
                // flag; the season's own watched column is not part of this filter, so a season
                // without such episodes gives null.
                command.CommandText = String.Format("SELECT * FROM season WHERE onlineId = {0} AND onlineId IN (SELECT seasonId FROM episode WHERE watched = {1})", seasonId, seasonWatched);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    season = GetSeason(reader);
                    if (season != null)
                    {
                        // Only the episodes matching the flag are attached.
                        season.Episodes = new ObservableCollection<Episode>(GetEpisodesFor(season.OnlineId, watched));
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeason(s,w); An error occurred while trying to get a specific season and its (un)watched episodes", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return season;
        }

        /// <summary>
        /// Get a list of all seasons from the database from a specific series
        /// </summary>
        /// <param name="shallow">Whether to include episodes, default true (faster)</param>
        /// <param name="seriesId">The online id of the series (not the id)</param>
        /// <returns>A list with all the seasons (of that series) and its episodes</returns>
        public List<Season> GetSeasonsFor(Boolean shallow, Int32 seriesId)
        {
            List<Season> seasonList = new List<Season>();
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get seasons
            try
            {
                command = new SQLiteCommand(connection);
                if (shallow)
                {
                    // The join with episode drops seasons without episodes from the shallow list;
                    // count is the number of episodes per season, ordered by season number.
                    command.CommandText = String.Format("SELECT season.id, season.onlineId, season.number, season.watched, seriesId, COUNT(episode.onlineId) as count FROM season, episode WHERE season.onlineId = seasonId AND seriesId = {0} GROUP BY season.onlineId ORDER BY season.number", seriesId);
                }
                else
                {
                    // Full mode has no join, so empty seasons are included and filled below.
                    command.CommandText = String.Format("SELECT * FROM season WHERE seriesId = {0} ORDER BY number", seriesId);
                }
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Season season = GetSeason(reader);
                    if (season != null)
                    {
                        if (shallow)
                        {
                            // Shallow seasons keep an empty Episodes collection and expose only
                            // the count.
                            season.Count = int.Parse(reader["count"].ToString());
                        }
                        else
                        {
                            season.Episodes = new ObservableCollection<Episode>(GetEpisodesFor(season.OnlineId));
                        }

                        seasonList.Add(season);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeasonsFor(s, s); An error occurred while trying to get all seasons", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return seasonList;
        }

        /// <summary>
        /// Get all (un)watched seasons from a specific series
        /// </summary>
        /// <param name="shallow">Whether to include episodes, default true (faster)</param>
        /// <param name="seriesId">The online id of the series (not the id)</param>
        /// <param name="watched">Whether to get watched or unwatched seasons</param>
        /// <returns>A list with all the (un)watched seasons (of that series) and its (un)watched episodes</returns>
        public List<Season> GetSeasonsFor(Boolean shallow, Int32 seriesId, Boolean watched)
        {
            List<Season> seasonList = new List<Season>();
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get seasons
            try
            {
                int seasonWatched = watched ? 1 : 0;
                command = new SQLiteCommand(connection);
                if (shallow)
                {
                    // Two filters apply: the season must match or hold a matching episode, and the
                    // join only keeps episodes whose flag matches. So count covers only matching
                    // episodes: for watched = false, a season of 10 episodes with 3 unwatched
                    // gives count 3. A season whose own flag matches but has no matching episode
                    // is dropped.
                    command.CommandText = String.Format("SELECT season.id, season.onlineId, season.number, season.watched, seriesId, COUNT(episode.onlineId) as count FROM season, episode WHERE season.onlineId = seasonId AND seriesId = {0} AND (season.watched = {1} OR season.onlineId IN (SELECT seasonId FROM episode WHERE watched = {1})) AND episode.watched = {1} GROUP BY season.onlineId ORDER BY season.number", seriesId, seasonWatched);
                }
                else
                {
                    // Without the episode join, a season whose own flag matches is listed even if
                    // none of its episodes match, in which case its episode list below is empty.
                    command.CommandText = String.Format("SELECT * FROM season WHERE seriesId = {0} AND (watched = {1} OR onlineId IN (SELECT seasonId FROM episode WHERE watched = {1})) ORDER BY number", seriesId, seasonWatched);
                }
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Season season = GetSeason(reader);
                    if (season != null)
                    {
                        if (shallow)
                        {
                            season.Count = int.Parse(reader["count"].ToString());
                        }
                        else
                        {
                            // Only the episodes matching the flag are attached.
                            season.Episodes = new ObservableCollection<Episode>(GetEpisodesFor(season.OnlineId, watched));
                        }

                        seasonList.Add(season);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetSeasonsFor(s, s, w); An error occurred while trying to get all (un)watched seasons", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return seasonList;
        }

        /// <summary>
        /// Set the (un)watched status for a season
        /// </summary>
        /// <param name="seasonId">The online id of the season</param>
        /// <param name="watched">true for watched; false for unwatched</param>
        /// <param name="down">If we need to (un)watch episodes too</param>
        public void MarkSeasonWatched(Int32 seasonId, Boolean watched, Boolean down)
        {
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to update season
            try
            {
                int seasonWatched = watched ? 1 : 0;
                command = new SQLiteCommand(connection);
                // The parent series is looked up before updating so the change can be passed
                // upward; an unknown season leaves seriesId at -1.
                command.CommandText = "SELECT seriesId FROM season WHERE onlineId = " + seasonId;
                reader = command.ExecuteReader();

                int seriesId = -1;
                if (reader.Read())
                {
                    seriesId = int.Parse(reader[0].ToString());
                }
                // The reader must be closed before the same command runs the UPDATE below.
                reader.Close();

                command.CommandText = String.Format("UPDATE season SET watched = {0} WHERE onlineId = {1}", seasonWatched, seasonId);
                command.ExecuteNonQuery();

                // With down true every episode of the season gets the same flag; with down false
                // the episodes are left as they are.
                if (down)
                {
                    command.CommandText = String.Format("UPDATE episode SET watched = {0} WHERE seasonId = {1}", seasonWatched, seasonId);
                    command.ExecuteNonQuery();
                }

                //check if we have to update the series as well
                if (seriesId == -1)
                {
                    // A season with no row has no series to update, so the method stops after the
                    // no-op updates.
                    return;
                }

                // Marking watched only marks the series once no unwatched season remains. Example:
                // 4 seasons with 3 already watched, marking the fourth gives a count of 0 and the
                // series becomes watched. Marking unwatched always makes the series unwatched.
                // Neither call cascades back down.
                if (watched)
                {
                    command.CommandText = String.Format("SELECT COUNT(*) FROM season WHERE seriesId = {0} AND watched = 0", seriesId);
                    reader = command.ExecuteReader();
                    reader.Read();

                    if (int.Parse(reader[0].ToString()) == 0)
                    {
                        //series watched
                        MarkSeriesWatched(seriesId, watched, false);
                    }
                }
                else
                {
                    //series unwatched
                    MarkSeriesWatched(seriesId, watched, false);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.MarkSeasonWatched(s, w, d); An error occurred while trying to update season watched status", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Delete a season from the database
        /// </summary>
        /// <param name="seasonId">The online id of the season</param>
        /// <param name="down">If we need to delete episodes too</param>
        public void DeleteSeason(Int32 seasonId, Boolean down)
        {
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to delete season
            try
            {
                command = new SQLiteCommand(connection);
                int seriesId = -1;
                bool watched = true;
                // The parent series and the season's own flag are read before deleting, because
                // both are needed for the follow-up checks; if the season does not exist, reading
                // the row throws, nothing is deleted and the error is logged.
                command.CommandText = "SELECT seriesId, watched FROM season WHERE onlineId = " + seasonId;
                using (reader = command.ExecuteReader())
                {
                    reader.Read();
                    seriesId = int.Parse(reader["seriesId"].ToString());
                    watched = bool.Parse(reader["watched"].ToString());

                    reader.Close();
                }

                // With down false the episode rows stay in the table, still pointing at the
                // deleted season.
                if (down)
                {
                    command.CommandText = String.Format("DELETE FROM episode WHERE seasonId = {0}", seasonId);
                    command.ExecuteNonQuery();
                }

                command.CommandText = String.Format("DELETE FROM season WHERE onlineId = {0}", seasonId);
                command.ExecuteNonQuery();

                //try delete folder with thumb
                String path = String.Format("{0}\\{1}\\{2}", PATH_TO_THUMBS, seriesId, seasonId);
                // Deleting the season folder removes its poster and every episode thumbnail stored
                // in it.
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }

                //check if we have to update or delete the series as well
                int seasonCount = -1;
                // The remaining seasons decide what happens to the series: with none left the
                // series is removed as well.
                command.CommandText = String.Format("SELECT COUNT(*) FROM season WHERE seriesId = {0}", seriesId);
                using (reader = command.ExecuteReader())
                {
                    reader.Read();
                    seasonCount = int.Parse(reader[0].ToString());

                    reader.Close();
                }

                // DeleteSeries with down false removes only the series row and its whole thumbnail
                // folder, since no seasons are left to remove.
                if (seasonCount == 0)
                {
                    DeleteSeries(seriesId, false);
                }
                else if (!watched)
                {
                    // Deleting an unwatched season may leave only watched ones. Example: seasons A
                    // watched and B unwatched; after deleting B the unwatched count is 0, so the
                    // series is marked watched. A watched season's removal cannot change the
                    // series state, so it skips this check.
                    command.CommandText = String.Format("SELECT COUNT(*) FROM season WHERE seriesId = {0} AND watched = 0", seriesId);
                    reader = command.ExecuteReader();
                    reader.Read();

                    if (int.Parse(reader[0].ToString()) == 0)
                    {
                        MarkSeriesWatched(seriesId, true, false);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.DeleteSeason(s, d); An error occurred while trying to delete season or thumb", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Save the information of a season in the database
        /// </summary>
        /// <param name="season">The season to save</param>
        /// <param name="watched">True if watched; false if unwatched</param>
        /// <param name="posterPath">The new poster path, will only change poster if the old path doesn't exist anymore</param>
        public void SaveSeason(Season season, Boolean watched, String posterPath)
        {
            //if watched has been changed, loop through and also mark the episodes
            if (watched != season.Watched)
            {
                // MarkSeasonWatched with down true rewrites every episode and may update the
                // series; the episodes are reloaded so the in-memory list shows the new flags.
                MarkSeasonWatched(season.OnlineId, watched, true);

                season.Episodes = new ObservableCollection<Episode>(GetEpisodesFor(season.OnlineId));
                season.Watched = watched;
            }

            //try to update season
            SQLiteCommand command = null;
            try
            {
                command = new SQLiteCommand(connection);
                // Only the season number is saved here; the watched flag was handled above and the
                // poster below.
                command.CommandText = String.Format("UPDATE season SET number = {0} WHERE onlineId =  {1}", season.Number, season.OnlineId);
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.SaveSeason(s, w, p); An error occurred while trying to update season information", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }

            //save thumb and update path
            if (String.IsNullOrEmpty(season.PosterPath) || !File.Exists(season.PosterPath))
            {
                // A new poster is fetched only when the current file is missing and the new path
                // is an http or https .jpg or .jpeg URL.
                if (!String.IsNullOrEmpty(posterPath))
                {
                    if (posterPath.StartsWith("http://") || posterPath.StartsWith("https://"))
                    {
                        if (posterPath.ToLower().EndsWith(".jpg") || posterPath.EndsWith(".jpeg"))
                        { 
                            if (!Directory.Exists(PATH_TO_THUMBS))
                            {
                                PATH_TO_THUMBS = String.Format("{0}\\{1}", GlobalSettings.THUMBS_FOLDER, "Series");
                            }
                            // The poster goes in the season folder under its series folder, which
                            // is why SeriesId must be set on the season.
                            String path = String.Format("{0}\\{1}\\{2}\\", PATH_TO_THUMBS, season.SeriesId, season.OnlineId);
                            season.PosterPath = FileUtil.ResizeAndSaveImage(path, posterPath, "poster.jpg", -1, Settings.Default.THUMB_POSTER_HEIGHT);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Insert a season in the database
        /// </summary>
        /// <param name="season">The season to insert</param>
        public void InsertSeason(Season season)
        {
            SQLiteCommand command = null;

            //try to insert season
            try
            {
                command = new SQLiteCommand(connection);
                // The watched value is written as the quoted string '1' or '0'; SeriesId must hold
                // the parent series onlineId.
                command.CommandText = String.Format("INSERT INTO season (onlineId, number, watched, seriesId) VALUES ({0}, {1}, '{2}', {3})", season.OnlineId, season.Number, season.Watched ? 1 : 0, season.SeriesId);
                command.ExecuteNonQuery();

                // The new autoincrement id is read back by the UNIQUE onlineId. MarkSeasonWatched
                // with down false then rewrites the same flag and passes it up: an unwatched
                // season makes the series unwatched, and a watched one makes it watched once no
                // unwatched season remains.
                command.CommandText = String.Format("SELECT id FROM season WHERE onlineId = {0}", season.OnlineId);
                var reader = command.ExecuteReader();
                reader.Read();
                season.Id = int.Parse(reader[0].ToString());
                reader.Close();
                reader.Dispose();

                //check if we have to update the series as well
                MarkSeasonWatched(season.OnlineId, season.Watched, false);
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.InsertSeason(s); An error occurred while trying to insert the season in database", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }

            //save thumb and update path
            if (!String.IsNullOrEmpty(season.PosterPath))
            {
                // Any .jpg or .jpeg path is resized into the season folder; other paths, and an
                // empty one, leave PosterPath empty.
                if (season.PosterPath.ToLower().EndsWith(".jpg") || season.PosterPath.ToLower().EndsWith(".jpeg"))
                {
                    if (!Directory.Exists(PATH_TO_THUMBS))
                    {
                        PATH_TO_THUMBS = String.Format("{0}\\{1}", GlobalSettings.THUMBS_FOLDER, "Series");
                    }
                    String path = String.Format("{0}\\{1}\\{2}\\", PATH_TO_THUMBS, season.SeriesId, season.OnlineId);
                    season.PosterPath = FileUtil.ResizeAndSaveImage(path, season.PosterPath, "poster.jpg", -1, Settings.Default.THUMB_POSTER_HEIGHT);
                }
                else
                {
                    season.PosterPath = "";
                }
            }
            else
            {
                season.PosterPath = "";
            }
        }

        /// <summary>
        /// Check if a season is already in the database
        /// </summary>
        /// <param name="seasonId">The online id of the season</param>
        /// <returns>True if the season is in the database; false if not</returns>
        public Boolean IsSeasonInDatabase(Int32 seasonId)
        {
            // Starts as true, so a failed query reports the season as present.
            Boolean result = true;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to return whether the season is in the database
            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = String.Format("SELECT Count(*) FROM season WHERE onlineId = {0}", seasonId);
                reader = command.ExecuteReader();
                reader.Read();
                result = int.Parse(reader[0].ToString()) > 0;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.IsSeasonInDB(s); An error occurred while trying to determine if season is in database", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return result;
        }

        #endregion

        #region EPISODES

        /// <summary>
        /// Get the current episode from the database
        /// </summary>
        /// <param name="reader">A filled reader</param>
        /// <param name="seriesId">The online id of the series</param>
        /// <returns>An episode object</returns>
        private Episode GetEpisode(SQLiteDataReader reader, Int32 seriesId)
        {
            try
            {
                int id = int.Parse(reader["id"].ToString());

                // The Episode constructor takes id, title, number and the file path; the remaining
                // columns are assigned below, and any parse failure drops the row.
                var episode = new Episode(id, reader["title"].ToString(), int.Parse(reader["number"].ToString()), reader["path"].ToString());
                episode.OnlineId = int.Parse(reader["onlineId"].ToString());
                episode.Plot = reader["plot"].ToString();
                episode.Watched = bool.Parse(reader["watched"].ToString());

                episode.SeasonId = int.Parse(reader["seasonId"].ToString());

                // seriesId comes from the caller because the episode table has no series column;
                // the path is built whether or not the thumbnail exists.
                String path = String.Format("{0}\\{1}\\{2}\\{3}.jpg", PATH_TO_THUMBS, seriesId, episode.SeasonId, episode.OnlineId);
                episode.BannerPath = path;

                return episode;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetEpisode(r); An error occurred while reading database", e);
            }

            return null;
        }

        /// <summary>
        /// Get an episode from the database
        /// </summary>
        /// <param name="episodeId">The online id of the episode</param>
        /// <returns>The episode object</returns>
        public Episode GetEpisode(Int32 episodeId)
        {
            Episode episode = null;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get episode
            try
            {
                command = new SQLiteCommand(connection);
                // The join with season supplies seriesId, which the episode row lacks but the
                // thumbnail path needs.
                command.CommandText = String.Format("SELECT episode.id, title, plot, episode.number, episode.path, episode.watched, seasonId, seriesId, episode.onlineId FROM episode, season WHERE episode.onlineId = {0} AND season.onlineId = seasonId", episodeId);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // The first matching row is returned straight from the loop; the finally block
                    // still closes the reader and command. With no match the method returns null.
                    return GetEpisode(reader, int.Parse(reader["seriesId"].ToString()));
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetEpisode(e); An error occurred while trying to get a specific episode", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return episode;
        }

        /// <summary>
        /// Get a list of episodes from the database based on a season
        /// </summary>
        /// <param name="seasonId">The online id of the season (not the id)</param>
        /// <returns>A list with the episodes of that season</returns>
        public List<Episode> GetEpisodesFor(Int32 seasonId)
        {
            List<Episode> episodeList = new List<Episode>();
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get episodes
            try
            {
                command = new SQLiteCommand(connection);
                // The season join supplies seriesId for each row; episodes are ordered by number.
                command.CommandText =
                    String.Format(
                        "SELECT episode.id, episode.onlineId, title, plot, episode.number, episode.path, episode.watched, seriesId, seasonId FROM episode, season WHERE seasonId = {0} AND season.onlineId = seasonId ORDER BY episode.number",
                        seasonId);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Episode episode = GetEpisode(reader, int.Parse(reader["seriesId"].ToString()));
                    if (episode != null)
                    {
                        episodeList.Add(episode);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetAllEpisodesFor(s); An error occurred while trying to get all episodes", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return episodeList;
        }

        /// <summary>
        /// Get a list of (un)watched episodes from the database based on a season
        /// </summary>
        /// <param name="seasonId">The online id of the season (not the id)</param>
        /// <param name="watched">Whether to get watched or unwatched episodes</param>
        /// <returns>A list with the (un)watched episodes of that season</returns>
        public List<Episode> GetEpisodesFor(Int32 seasonId, Boolean watched)
        {
            List<Episode> episodeList = new List<Episode>();
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get episodes
            try
            {
                int episodeWatched = watched ? 1 : 0;
                command = new SQLiteCommand(connection);
                // Same as the unfiltered query plus a filter on episode.watched, so only episodes
                // with the requested flag are returned.
                command.CommandText =
                    String.Format(
                        "SELECT episode.id, episode.onlineId, title, plot, episode.number, episode.path, episode.watched, seriesId, seasonId FROM episode, season WHERE seasonId = {0} AND season.onlineId = seasonId AND episode.watched = {1} ORDER BY episode.number",
                        seasonId, episodeWatched);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Episode episode = GetEpisode(reader, int.Parse(reader["seriesId"].ToString()));
                    if (episode != null)
                    {
                        episodeList.Add(episode);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetAllEpisodesFor(s, w); An error occurred while trying to get all (un)watched episodes", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return episodeList;
        }

        /// <summary>
        /// Get a list of FileModeEpisodePath objects from the database
        /// </summary>
        /// <returns>A list of FileModeEpisodePath objects</returns>
        public List<FileModeEpisodePath> GetAllEpisodeFiles()
        {
            List<FileModeEpisodePath> paths = new List<FileModeEpisodePath>();
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get episodes
            try
            {
                command = new SQLiteCommand(connection);
                // Returns every stored file path sorted as text, including empty ones.
                command.CommandText = "SELECT path FROM episode ORDER BY path";
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    paths.Add(new FileModeEpisodePath(reader[0].ToString()));
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetAllEpisodeFiles(); An error occurred while trying to get all episode files", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return paths;
        }

        /// <summary>
        /// Set the (un)watched status of an episode
        /// </summary>
        /// <param name="episodeId">the online id of the episode</param>
        /// <param name="watched">true for watched; false for unwatched</param>
        public void MarkEpisodeWatched(Int32 episodeId, Boolean watched)
        {
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to update episode
            try
            {
                int episodeWatched = watched ? 1 : 0;
                command = new SQLiteCommand(connection);
                // The season is read first so the change can be passed upward; if the episode does
                // not exist, reading the row throws and nothing is updated.
                command.CommandText = "SELECT seasonId FROM episode WHERE onlineId = " + episodeId;
                reader = command.ExecuteReader();
                reader.Read();

                int seasonId = int.Parse(reader[0].ToString());
                // Closing the reader frees the command for the UPDATE below.
                reader.Close();

                command.CommandText = String.Format("UPDATE episode SET watched = {0} WHERE onlineId = {1}", episodeWatched, episodeId);
                command.ExecuteNonQuery();

                //check if we have to update the season as well
                if (watched)
                {
                    // Marking watched marks the season only when no unwatched episode is left, and
                    // MarkSeasonWatched may then mark the series too. Marking unwatched makes the
                    // season, and through it the series, unwatched. So one episode change can move
                    // up to the top.
                    command.CommandText = String.Format("SELECT COUNT(*) FROM episode WHERE seasonId = {0} AND watched = 0", seasonId);
                    reader = command.ExecuteReader();
                    reader.Read();

                    if (int.Parse(reader[0].ToString()) == 0)
                    {
                        //season watched
                        MarkSeasonWatched(seasonId, watched, false);
                    }
                }
                else
                {
                    //season unwatched
                    MarkSeasonWatched(seasonId, watched, false);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.MarkEpisodeWatched(e, w); An error occurred while trying to update episode watched status", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Delete an episode from the database
        /// </summary>
        /// <param name="episodeId">The online id of the episode</param>
        public void DeleteEpisode(Int32 episodeId)
        {
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to delete episode
            try
            {
                command = new SQLiteCommand(connection);
                int seasonId = -1;
                int seriesId = -1;
                bool watched = true;
                // Season, series and the episode's flag are read first; the row is gone after the
                // DELETE and all three are needed for the thumbnail path and the follow-up checks.
                command.CommandText = String.Format("SELECT seasonId, seriesId, episode.watched FROM episode, season WHERE episode.onlineId = {0} AND season.onlineId = seasonId", episodeId);
                using (reader = command.ExecuteReader())
                {
                    reader.Read();
                    seasonId = int.Parse(reader["seasonId"].ToString());
                    seriesId = int.Parse(reader["seriesId"].ToString());
                    watched = bool.Parse(reader["watched"].ToString());

                    reader.Close();
                }

                // Every row with this onlineId is removed, so duplicates disappear together.
                command.CommandText = String.Format("DELETE FROM episode WHERE onlineId = {0}", episodeId);
                command.ExecuteNonQuery();

                //try delete file with thumb
                String path = String.Format("{0}\\{1}\\{2}\\{3}.jpg", PATH_TO_THUMBS, seriesId, seasonId, episodeId);
                // The thumbnail lives at {thumbs}\{series}\{season}\{episode}.jpg.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                //check if we have to update or delete the season as well
                int episodeCount = -1;
                // Counting what is left decides whether the season itself is now empty.
                command.CommandText = String.Format("SELECT COUNT(*) FROM episode WHERE seasonId = {0}", seasonId);
                using (reader = command.ExecuteReader())
                {
                    reader.Read();
                    episodeCount = int.Parse(reader[0].ToString());

                    reader.Close();
                }

                // An empty season is deleted with down false, which may in turn delete the series
                // once it has no seasons left.
                if (episodeCount == 0)
                {
                    DeleteSeason(seasonId, false);
                }
                else if (!watched)
                {
                    // Removing an unwatched episode may leave only watched ones, in which case the
                    // season is marked watched and MarkSeasonWatched may mark the series too.
                    command.CommandText = String.Format("SELECT COUNT(*) FROM episode WHERE seasonId = {0} AND watched = 0", seasonId);
                    reader = command.ExecuteReader();
                    reader.Read();

                    if (int.Parse(reader[0].ToString()) == 0)
                    {
                        MarkSeasonWatched(seasonId, true, false);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.DeleteEpisode(e); An error occurred while trying to delete episode or thumb", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Delete an episode from the database based on the path
        /// </summary>
        /// <param name="path">The path of the episode</param>
        /// <param name="seriesId">The online id of the series, searched by method</param>
        /// <returns>The episode object of the deleted episode</returns>
        public Episode DeleteEpisode(String path, out Int32 seriesId)
        {
            Episode episode = null;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;
            seriesId = -1;

            //try to get episode and delete it
            try
            {
                if (path == null)
                {
                    // A null path becomes empty, so the search only matches rows whose path is an
                    // empty string.
                    path = "";
                }
                command = new SQLiteCommand(connection);
                // Single quotes are doubled to keep the path inside its SQL literal. path is
                // declared UNIQUE, so at most one row matches.
                command.CommandText = String.Format("SELECT episode.id, episode.onlineId, title, plot, episode.number, episode.path, episode.watched, seasonId, seriesId FROM episode, season WHERE path = '{0}' AND season.onlineId = seasonId", path.Replace("'", "''"));
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // seriesId is an out parameter and stays -1 when nothing matches.
                    seriesId = int.Parse(reader["seriesId"].ToString());

                    episode = GetEpisode(reader, seriesId);
                }

                // Deletion goes through the id-based overload so thumbnail removal and the season
                // and series follow-ups run. With no matching row, episode is still null, the call
                // throws into the catch, and the method returns null.
                DeleteEpisode(episode.OnlineId);
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.DeleteEpisode(p); An error occurred while trying to delete episode and thumb", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return episode;
        }

        /// <summary>
        /// Save the information of an episode in the database
        /// </summary>
        /// <param name="episode">The episode to save</param>
        /// <param name="watched">True if watched; false if unwatched</param>
        /// <param name="bannerPath">The new banner path, will only change banner if the old path doesn't exist anymore</param>
        public void SaveEpisode(Episode episode, Boolean watched, String bannerPath)
        {
            //if watched has been changed, also mark the season
            if (watched != episode.Watched)
            {
                // MarkEpisodeWatched updates the row and passes the change up to season and series
                // before the object is updated.
                MarkEpisodeWatched(episode.OnlineId, watched);

                episode.Watched = watched;
            }

            //try to update episode
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;
            try
            {
                if (String.IsNullOrEmpty(episode.Title))
                {
                    episode.Title = "";
                }
                if (String.IsNullOrEmpty(episode.Plot))
                {
                    episode.Plot = "";
                }
                if (String.IsNullOrEmpty(episode.Path))
                {
                    episode.Path = "";
                }
                command = new SQLiteCommand(connection);
                // Rows are matched on the autoincrement id, not onlineId, so Id must have been set
                // by a read or by InsertEpisode. Quotes are doubled inside every text value.
                command.CommandText = String.Format("UPDATE episode SET title = '{0}', plot = '{1}', number = {2}, path = '{3}' WHERE id = {4}", episode.Title.Replace("'", "''"), episode.Plot.Replace("'", "''"), episode.Number, episode.Path.Replace("'", "''"), episode.Id);
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.SaveEpisode(e, w, b); An error occurred while trying to update episode information", e);
            }

            //save thumb and update path
            try
            {
                // The command from the first block is reused for the series lookup; a new one is
                // made only if that block failed before creating it.
                if (command == null)
                {
                    command = new SQLiteCommand(connection);
                }
                // The series onlineId is looked up through the season, because episodes store only
                // their season.
                command.CommandText = String.Format("SELECT seriesId FROM season WHERE onlineId = {0} GROUP BY seriesId", episode.SeasonId);
                reader = command.ExecuteReader();
                reader.Read();
                int seriesId = int.Parse(reader[0].ToString());

                // A new thumbnail is fetched only when the current file is missing and the new
                // path is an http or https .jpg or .jpeg URL; it is named after the episode
                // onlineId.
                if (String.IsNullOrEmpty(episode.BannerPath) || !File.Exists(episode.BannerPath))
                {
                    if (!String.IsNullOrEmpty(bannerPath))
                    {
                        if (bannerPath.StartsWith("http://") || bannerPath.StartsWith("https://"))
                        {
                            if (bannerPath.ToLower().EndsWith(".jpg") || bannerPath.EndsWith(".jpeg"))
                            {
                                if (!Directory.Exists(PATH_TO_THUMBS))
                                {
                                    PATH_TO_THUMBS = String.Format("{0}\\{1}", GlobalSettings.THUMBS_FOLDER, "Series");
                                }
                                String path = String.Format("{0}\\{1}\\{2}", PATH_TO_THUMBS, seriesId, episode.SeasonId);
                                episode.BannerPath = FileUtil.ResizeAndSaveImage(path, bannerPath, String.Format("{0}.jpg", episode.OnlineId), -1, -1);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.SaveEpisode(e, w, b); An error occurred while trying to update episode thumb", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Insert an episode in the database
        /// </summary>
        /// <param name="episode">The episode to insert</param>
        /// <param name="seriesId">The online id of the series</param>
        public void InsertEpisode(Episode episode, Int32 seriesId)
        {
            SQLiteCommand command = null;

            //try to insert episode
            try
            {
                if (String.IsNullOrEmpty(episode.Title))
                {
                    episode.Title = "";
                }
                if (String.IsNullOrEmpty(episode.Plot))
                {
                    episode.Plot = "";
                }
                if (String.IsNullOrEmpty(episode.Path))
                {
                    episode.Path = "";
                }
                command = new SQLiteCommand(connection);
                // The watched value is written as the quoted string '1' or '0'; path is UNIQUE, so
                // inserting a second episode with the same non-empty path fails and is logged.
                command.CommandText = String.Format("INSERT INTO episode (onlineId, title, plot, number, path, watched, seasonId) VALUES ({0}, '{1}', '{2}', {3}, '{4}', '{5}', {6})", episode.OnlineId, episode.Title.Replace("'", "''"), episode.Plot.Replace("'", "''"), episode.Number, episode.Path.Replace("'", "''"), episode.Watched ? 1 : 0, episode.SeasonId);
                command.ExecuteNonQuery();

                // Reads back the autoincrement id by the UNIQUE onlineId. MarkEpisodeWatched then
                // rewrites the same flag and passes it up to the season and the series.
                command.CommandText = String.Format("SELECT id FROM episode WHERE onlineId = {0}", episode.OnlineId);
                var reader = command.ExecuteReader();
                reader.Read();
                episode.Id = int.Parse(reader[0].ToString());
                reader.Close();
                reader.Dispose();

                //check if we have to update the season as well
                MarkEpisodeWatched(episode.OnlineId, episode.Watched);
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.InsertEpisode(e, s); An error occurred while trying to insert the episode in database", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }

            //save thumb and update path
            if (!String.IsNullOrEmpty(episode.BannerPath))
            {
                // seriesId is used only to place the thumbnail; any .jpg or .jpeg path is resized
                // as {episodeOnlineId}.jpg, and other paths leave BannerPath empty.
                if (episode.BannerPath.ToLower().EndsWith(".jpg") || episode.BannerPath.ToLower().EndsWith(".jpeg"))
                {
                    if (!Directory.Exists(PATH_TO_THUMBS))
                    {
                        PATH_TO_THUMBS = String.Format("{0}\\{1}", GlobalSettings.THUMBS_FOLDER, "Series");
                    }
                    String path = String.Format("{0}\\{1}\\{2}", PATH_TO_THUMBS, seriesId, episode.SeasonId);
                    episode.BannerPath = FileUtil.ResizeAndSaveImage(path, episode.BannerPath, String.Format("{0}.jpg", episode.OnlineId), -1, -1);
                }
                else
                {
                    episode.BannerPath = "";
                }
            }
            else
            {
                episode.BannerPath = "";
            }
        }

        /// <summary>
        /// Check if an episode is already in the database based on path
        /// </summary>
        /// <param name="path">The path of the episode</param>
        /// <returns>True if the episode is in the database; false if not</returns>
        public Boolean IsEpisodeInDB(String path)
        {
            Boolean result = true;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to return whether the episode is in the database based on path
            try
            {
                // Null or empty paths are searched as an empty string, so this reports whether any
                // episode has an empty path.
                if (String.IsNullOrEmpty(path))
                {
                    path = "";
                }
                command = new SQLiteCommand(connection);
                command.CommandText = String.Format("SELECT Count(*) FROM episode WHERE path = '{0}'", path.Replace("'", "''"));
                reader = command.ExecuteReader();
                reader.Read();
                result = int.Parse(reader[0].ToString()) > 0;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.IsEpisodeInDB(p); An error occurred while trying to determine if episode is in database by path", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Check if an episode is already in the database based on onlineId
        /// </summary>
        /// <param name="episodeId">The online id of the episode</param>
        /// <returns>True if the episode is in the database; false if not</returns>
        public Boolean IsEpisodeInDB(Int32 episodeId)
        {
            // Starts as true, so a failed query reports the episode as present, and ImportSeries
            // then skips inserting it.
            Boolean result = true;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to return whether the episode is in the database based on onlineId
            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = String.Format("SELECT Count(*) FROM episode WHERE onlineId = {0}", episodeId);
                reader = command.ExecuteReader();
                reader.Read();
                result = int.Parse(reader[0].ToString()) > 0;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.IsEpisodeInDB(e); An error occurred while trying to determine if episode is in database", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return result;
        }

        #endregion

        #region IMPORT

        public int GetCountOfImportSeries(string path)
        {
            int count = -1;
            // A separate connection to the import database; the main connection is not involved.
            SQLiteConnection connectionToMP = new SQLiteConnection();
            connectionToMP.ConnectionString = "Data Source=" + path;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            try
            {
                connectionToMP.Open();
                command = new SQLiteCommand(connectionToMP);
                command.CommandText =
                    "SELECT EpisodeCount FROM online_series";

                reader = command.ExecuteReader();
                // -1 remains only when opening or querying fails; an empty table gives 0.
                count = 0;
                while (reader.Read())
                {
                    // EpisodeCount is summed over all rows: counts 10, 22 and 8 give 40. A value
                    // that does not parse stops the loop and returns the partial sum reached so
                    // far.
                    count += int.Parse(reader[0].ToString());
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetCountOfImportSeries(p); An error occurred while trying to determine the amount of episodes to import", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                // The connection is closed and disposed only if it opened.
                if (connectionToMP.State == System.Data.ConnectionState.Open)
                {
                    connectionToMP.Close();
                    connectionToMP.Dispose();
                }
            }

            return count;
        }

        /// <summary>
        /// Import series and episodes from MPTVSeries
        /// </summary>
        /// <param name="bw">The backgroundworker</param>
        /// <param name="databasePath">The path to the SQLite database of MPTVSeries</param>
        /// <param name="thumbsPath">The path to the thumb directory of MPTVSeries</param>
        /// <returns>True when succeeded; false when failed</returns>
        public bool Import(BackgroundWorker bw, String databasePath, String thumbsPath)
        {
            // ImportSeries checks this flag on every row, so another thread setting it to false
            // stops the import at the next row.
            IsImporting = true;
            // Connect resolves the paths, so PATH_TO_DB and PATH_TO_THUMBS are valid for the steps
            // below.
            Connect();
            if (!IsConnected)
                return false;

            // Drop then create yields empty tables; the existing library is discarded before any
            // import data is read.
            DropDatabase();
            CreateDatabase();

            try
            {
                // The whole series thumbnail tree is deleted so old images do not outlive their
                // rows; a failure here ends the import with false after the tables are already
                // emptied.
                if (Directory.Exists(PATH_TO_THUMBS))
                {
                    Directory.Delete(PATH_TO_THUMBS, true);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.Import(b, d, t); An error occurred while trying to delete the current thumbs folder", e);
                return false;
            }

            SQLiteConnection connectionToMP = new SQLiteConnection();
            connectionToMP.ConnectionString = "Data Source=" + databasePath;
            SQLiteCommand command = null;

            //try to import
            try
            {
                connectionToMP.Open();

                if (!IsImporting)
                    return false;

                // The root is recreated because ImportThumbsForSeries builds its subfolders under
                // it.
                Directory.CreateDirectory(PATH_TO_THUMBS);

                ImportSeries(bw, connectionToMP, thumbsPath);

                command = new SQLiteCommand(connectionToMP);
                // The oldest lastupdated value of each source table is read; a failure leaves an
                // empty string and is only logged.
                command.CommandText = "SELECT MIN(lastupdated) FROM online_episodes";
                SQLiteDataReader reader = null;
                string time_o_e = "";
                try
                {
                    reader = command.ExecuteReader();
                    reader.Read();
                    time_o_e = reader[0].ToString();
                }
                catch (Exception e)
                {
                    ErrorLogger.Log("SeriesDatabase.Import(b, d, t); An error occurred while trying to determine the last update (o_e)", e);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }

                command.CommandText = "SELECT MIN(lastupdated) FROM online_series";
                string time_o_s = "";
                try
                {
                    reader = command.ExecuteReader();
                    reader.Read();
                    time_o_s = reader[0].ToString();
                }
                catch (Exception e)
                {
                    ErrorLogger.Log("SeriesDatabase.Import(b, d, t); An error occurred while trying to determine the last update (o_s)", e);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                        reader.Dispose();
                    }
                }

                // The smaller of the two values by string comparison is stored. An empty string
                // from a failed read compares lower than any other value, so it would be stored.
                if (time_o_e.CompareTo(time_o_s) < 0)
                {
                    SetPreviousTime(time_o_e);
                }
                else
                {
                    SetPreviousTime(time_o_s);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.Import(b, d, t); An error occurred while trying to Import MP TV Series database", e);
                return false;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                if (connectionToMP.State == System.Data.ConnectionState.Open)
                {
                    connectionToMP.Close();
                    connectionToMP.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Import the series and episodes of the MPTVSeries database
        /// </summary>
        /// <param name="bw">The backgroundworker</param>
        /// <param name="connectionToMP">The open connection to the MPTVSeries database</param>
        /// <param name="thumbsPath">The path to the thumb directory of MPTVSeries</param>
        private void ImportSeries(BackgroundWorker bw, SQLiteConnection connectionToMP, String thumbsPath)
        {
            // All import image file names are resolved under the MPTVSeriesBanners subfolder of
            // the given path.
            thumbsPath += "\\MPTVSeriesBanners";
            SQLiteCommand commandMP = null;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to import series and episodes
            try
            {
                command = new SQLiteCommand(connection);
                commandMP = new SQLiteCommand(connectionToMP);

                // One row per episode that has a local file. Column indexes used below: 0 series
                // id, 1 name, 2 series summary, 3 series unwatched count, 4 series banner, 5
                // season id, 6 season index, 7 season unwatched count, 8 season banner, 9 episode
                // id, 10 episode name, 11 episode summary, 12 episode index, 13 file name, 14
                // watched, 15 episode thumb, 16 series poster.
                commandMP.CommandText = "SELECT online_series.ID, Pretty_Name, online_series.Summary, " +
                    "online_series.UnwatchedItems, online_series.CurrentBannerFileName, " +
                    "SeasonID, online_episodes.SeasonIndex, season.UnwatchedItems, season.CurrentBannerFileName, " +
                    "EpisodeID, EpisodeName, online_episodes.Summary, " +
                    "online_episodes.EpisodeIndex, EpisodeFilename, Watched, thumbFilename, PosterBannerFileName " +
                    "FROM online_series, season, online_episodes, local_episodes " +
                    "WHERE online_series.ID > 0 AND SeasonID IS NOT '' " +
                    "AND online_series.ID = season.SeriesID AND online_series.ID = online_episodes.SeriesID " +
                    "AND online_series.ID = local_episodes.SeriesID AND season.SeasonIndex = online_episodes.SeasonIndex " +
                    "AND season.SeasonIndex = local_episodes.SeasonIndex AND online_episodes.EpisodeIndex = local_episodes.EpisodeIndex " +
                    "GROUP BY EpisodeID " +
                    "ORDER BY online_series.Pretty_Name, season.SeasonIndex, online_episodes.EpisodeIndex";
                reader = commandMP.ExecuteReader();

                // The query returns series and season values on every episode row, so these sets
                // record which ids were already inserted during this run to insert each series and
                // season only once.
                StringCollection importedSeries = new StringCollection();
                StringCollection importedSeasons = new StringCollection();

                // counter is the number of episodes inserted so far and is what ReportProgress
                // receives.
                int counter = 0;
                while (reader.Read())
                {
                    try
                    {
                        // Cancelling releases the reader and both commands here and returns; the
                        // finally block only repeats the disposal.
                        if (!IsImporting)
                        {
                            reader.Close();
                            reader.Dispose();
                            commandMP.Dispose();
                            command.Dispose();
                            return;
                        }
                        // Progress text reads name, season index "x" episode index, then episode
                        // name, for example "Show: 2x5 Title".
                        bw.ReportProgress(counter, String.Format("{0}: {1}x{2} {3}", reader[1], reader[6], reader[12], reader[10]));

                        //this series has not yet been imported; first import the series
                        if (!importedSeries.Contains(reader[0].ToString()))
                        {
                            String title = reader[1].ToString();
                            String plot = reader[2].ToString();

                            command.Parameters.Clear();
                            command.CommandText = "INSERT INTO series (onlineId, title, plot, watched) VALUES (@onlineId, @title, @plot, @watched)";
                            command.Parameters.AddWithValue("@onlineId", reader[0]);
                            command.Parameters.AddWithValue("@title", title);
                            command.Parameters.AddWithValue("@plot", plot);
                            // A series counts as watched when its unwatched count is the long
                            // value 0: 0 gives "1", 3 gives "0". The parameters are bound values,
                            // so these statements need no quote escaping.
                            command.Parameters.AddWithValue("@watched", reader[3].Equals(0L) ? "1" : "0");
                            command.ExecuteNonQuery();

                            // The image file names are appended to the folder without a separator;
                            // the banner uses the banner width and the poster the poster height.
                            ImportThumbsForSeries("banner.jpg", reader[0].ToString(), thumbsPath + reader[4], true);
                            ImportThumbsForSeries("poster.jpg", reader[0].ToString(), thumbsPath + reader[16], false);

                            //we also imported this series
                            importedSeries.Add(reader[0].ToString());
                        }

                        //this season has not yet been imported; first import the season
                        if (!importedSeasons.Contains(reader[5].ToString()))
                        {
                            command.Parameters.Clear();
                            command.CommandText = "INSERT INTO season (onlineId, number, watched, seriesId) VALUES (@onlineId, @number, @watched, @seriesId)";
                            command.Parameters.AddWithValue("@onlineId", reader[5]);
                            command.Parameters.AddWithValue("@number", reader[6]);
                            command.Parameters.AddWithValue("@watched", reader[7].Equals(0L) ? "1" : "0");
                            command.Parameters.AddWithValue("@seriesId", reader[0]);
                            command.ExecuteNonQuery();

                            // The season poster goes in {series}\{season}; ImportThumbsForSeries
                            // creates that folder even if the image is missing, which the episode
                            // thumbnail copy below relies on.
                            ImportThumbsForSeries("poster.jpg", String.Format("{0}\\{1}", reader[0].ToString(), reader[5].ToString()), thumbsPath + reader[8], false);

                            //we also imported this season
                            importedSeasons.Add(reader[5].ToString());
                        }

                        String etitle = reader[10].ToString();
                        String eplot = reader[11].ToString();
                        String epath = reader[13].ToString();

                        //this episode already exists, skip
                        if (IsEpisodeInDB(int.Parse(reader[9].ToString())))
                        {
                            // Episodes already stored, or a failed existence check, are skipped
                            // without counting toward progress.
                            continue;
                        }

                        command.Parameters.Clear();
                        command.CommandText = "INSERT INTO episode (onlineId, title, plot, number, path, watched, seasonId) VALUES (@onlineId, @title, @plot, @number, @path, @watched, @seasonId)";
                        command.Parameters.AddWithValue("@onlineId", reader[9]);
                        command.Parameters.AddWithValue("@title", etitle);
                        command.Parameters.AddWithValue("@plot", eplot);
                        command.Parameters.AddWithValue("@number", reader[12]);
                        command.Parameters.AddWithValue("@path", epath);
                        // The source Watched value is bound as text, unlike the series and season
                        // flags which are derived from unwatched counts.
                        command.Parameters.AddWithValue("@watched", reader[14].ToString());
                        command.Parameters.AddWithValue("@seasonId", reader[5]);

                        //add episode thumb
                        if (File.Exists(thumbsPath + "\\" + reader[15]))
                        {
                            // epath is reused as the thumbnail destination,
                            // {thumbs}\{series}\{season}\{episode}.jpg; the episode's path
                            // parameter was bound above and is unaffected.
                            epath = String.Format("{0}\\{1}\\{2}.jpg", PATH_TO_THUMBS, String.Format("{0}\\{1}", reader[0].ToString(), reader[5].ToString()), reader[9].ToString());
                            File.Copy(thumbsPath + "\\" + reader[15], epath, true);
                            // The copied thumbnail is overwritten if present and then marked
                            // hidden.
                            File.SetAttributes(epath, FileAttributes.Hidden);
                        }
                        
                        command.ExecuteNonQuery();

                        counter++;
                    }
                    catch (Exception e)
                    {
                        // A failure on one row is logged and the loop moves on to the next row.
                        ErrorLogger.Log("SeriesDatabase.ImportSeries(b, c, t); An error occurred while trying to import series, season or episode", e);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.ImportSeries(b, c, t); An error occurred while trying to import MP TV Series database", e);
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (commandMP != null)
                {
                    commandMP.Dispose();
                }
            }
        }

        /// <summary>
        /// Resize a Series database thumbnail from MPTVSeries and save it in the thumbs folder
        /// </summary>
        /// <param name="fileName">The name of the new file for the image</param>
        /// <param name="folder">The name of the folder inside the thumbs folder (Series path)</param>
        /// <param name="thumbsPath">The path to the thumb that needs to be re-sized and saved</param>
        /// <param name="banner">Whether it is a banner or not</param>
        private void ImportThumbsForSeries(String fileName, String folder, String thumbsPath, Boolean banner)
        {
            //make dir if not existing
            try
            {
                // The folder is made before the image check so that it exists even when the source
                // image does not.
                if (!Directory.Exists(String.Format("{0}\\{1}", PATH_TO_THUMBS, folder)))
                {
                    Directory.CreateDirectory(String.Format("{0}\\{1}", PATH_TO_THUMBS, folder));
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.ImportThumbsForSeries(f, f, t); An error occurred while trying to create a folder in the thumbs folder", e);
            }

            //try to copy file
            if (File.Exists(thumbsPath))
            {
                try
                {
                    String path = String.Format("{0}\\{1}", PATH_TO_THUMBS, folder);
                    // Banners are resized to the banner width setting and other images to the
                    // poster height setting; the returned path is not kept.
                    if (banner)
                    {
                        FileUtil.ResizeAndSaveImage(path, thumbsPath, fileName, Settings.Default.THUMB_BANNER_WIDTH, -1);
                    }
                    else
                    {
                        FileUtil.ResizeAndSaveImage(path, thumbsPath, fileName, -1, Settings.Default.THUMB_POSTER_HEIGHT);
                    }
                }
                catch (Exception e)
                {
                    ErrorLogger.Log("SeriesDatabase.ImportThumbsForSeries(f, f, t); An error occurred while trying to copy thumbs file", e);
                }
            }
        }

        /// <summary>
        /// Get the date and time of the last update from the database
        /// </summary>
        /// <returns>The last update string</returns>
        public string GetPreviousTime()
        {
            string previousTime = null;
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to get last update
            try
            {
                command = new SQLiteCommand(connection);
                // The time table holds one row; rowId 1 is read, and if it is absent the read
                // throws and null is returned.
                command.CommandText = "SELECT * FROM time WHERE rowId = 1";
                reader = command.ExecuteReader();
                reader.Read();

                previousTime = reader[0].ToString();
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.GetPreviousTime(); An error occurred while trying to get the time of the last update", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return previousTime;
        }

        /// <summary>
        /// Set the date and time of the last update
        /// </summary>
        /// <param name="time">The time of the MPTVSeries server</param>
        public void SetPreviousTime(String time)
        {
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to set last update
            try
            {
                command = new SQLiteCommand(connection);
                // Decides between update and insert so the table keeps a single row.
                command.CommandText = "SELECT COUNT(*) FROM time";

                reader = command.ExecuteReader();
                reader.Read();

                var count = int.Parse(reader[0].ToString());

                // The reader is closed before the same command runs the write.
                reader.Close();
                
                if (count > 0)
                {
                    command.CommandText = "UPDATE time SET previous = @previous WHERE rowId = 1";
                }
                else
                {
                    command.CommandText = "INSERT INTO time (previous) VALUES (@previous)";
                }
                // A null time is stored as an empty string; the value is a bound parameter.
                command.Parameters.AddWithValue("@previous", time ?? "");

                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.SetPreviousTime(t); An error occurred while trying to set the server time of the last update", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        private void CheckDb()
        {
            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            //try to delete all entries with double onlineIds
            try
            {
                command = new SQLiteCommand(connection);
                command.CommandText = "PRAGMA table_info (episode)";
                reader = command.ExecuteReader();

                Boolean unique = false;
                while (reader.Read())
                {
                    if (reader[1].Equals("onlineId"))
                    {
                        // The flag is true when onlineId is declared without NOT NULL; the tables
                        // made by CreateDatabase declare it NOT NULL, which leaves it false.
                        unique = reader[3].ToString().Equals("0");
                        break;
                    }
                }
                reader.Close();

                if (unique)
                {
                    // Lists every onlineId stored more than once.
                    command.CommandText = "SELECT onlineId, COUNT(onlineId) AS counter FROM episode GROUP BY onlineId HAVING counter > 1";
                    reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // DeleteEpisode removes all rows with the id at once, along with the
                        // thumbnail, and may also delete an emptied season or series.
                        DeleteEpisode(int.Parse(reader[0].ToString()));
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.CheckDb(); An error occurred while trying to check database for double onlineIds", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Delete all tables
        /// </summary>
        private void DropDatabase()
        {
            // Nothing is dropped when the database file is absent.
            if (File.Exists(PATH_TO_DB + "\\SeriesDatabase.db3"))
            {
                //try to drop tables
                try
                {
                    Disconnect();
                    // A fresh connection is opened on the file; it stays open and becomes the
                    // shared connection.
                    connection = new SQLiteConnection();
                    connection.ConnectionString = String.Format("Data Source={0}\\SeriesDatabase.db3", PATH_TO_DB);
                    connection.Open();

                    SQLiteCommand command = new SQLiteCommand(connection);
                    // Tables are dropped one at a time, so an error stops the remaining drops; the
                    // error is logged.
                    command.CommandText = "DROP TABLE series";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE season";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE episode";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE time";
                    command.ExecuteNonQuery();

                    command.Dispose();
                }
                catch (Exception e)
                {
                    ErrorLogger.Log("SeriesDatabase.DropDatabase(); An error occurred while trying to drop tables", e);
                }
            }
        }

        /// <summary>
        /// Create all tables to save series in
        /// </summary>
        private bool CreateDatabase()
        {
            // Any previous connection is closed and replaced, so the tables are always created on
            // a freshly opened connection.
            Disconnect();
            connection = new SQLiteConnection();
            connection.ConnectionString = String.Format("Data Source={0}\\SeriesDatabase.db3", PATH_TO_DB);
            SQLiteCommand command = null;

            //try to create tables
            try
            {
                connection.Open();

                command = new SQLiteCommand(connection);
                // onlineId is UNIQUE in every table, which is what allows the read-back of new ids
                // by onlineId after each insert.
                command.CommandText = "CREATE TABLE IF NOT EXISTS series (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , onlineId INTEGER  NOT NULL  UNIQUE , title TEXT NOT NULL , plot TEXT , watched BOOL DEFAULT 0)";
                command.ExecuteNonQuery();

                command.CommandText = "CREATE TABLE IF NOT EXISTS season (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , onlineId INTEGER  NOT NULL  UNIQUE , number INTEGER , watched BOOL DEFAULT 0 , seriesId INTEGER NOT NULL)";
                command.ExecuteNonQuery();

                // path is UNIQUE as well, so IsEpisodeInDB and DeleteEpisode by path find at most
                // one row.
                command.CommandText = "CREATE TABLE IF NOT EXISTS episode (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , onlineId INTEGER  NOT NULL  UNIQUE , title TEXT NOT NULL , plot TEXT , number INTEGER , path TEXT UNIQUE ,  watched BOOL DEFAULT 0 , seasonId INTEGER NOT NULL)";
                command.ExecuteNonQuery();

                // Holds the single stored update time used by GetPreviousTime and SetPreviousTime.
                command.CommandText = "CREATE TABLE IF NOT EXISTS time (previous TEXT)";
                command.ExecuteNonQuery();

                // Duplicate clean-up runs on every connect once the tables exist.
                CheckDb();
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.CreateDatabase(); An error occurred while trying to create the database tables", e);
                return false;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }

            return true;
        }

        #endregion

        #region DATABASE_CONNECTION

        /// <summary>
        /// Connect to the series database
        /// </summary>
        public bool Connect()
        {
            try
            {
                //read paths
                if (File.Exists(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
                {
                    // An existing settings file supplies both folders; otherwise defaults are
                    // written and used.
                    ReadPaths();
                }
                else
                {
                    WritePaths();
                }

                //create thumbs path if not exist
                if (!Directory.Exists(PATH_TO_THUMBS))
                {
                    try
                    {
                        // If the configured thumbnail folder cannot be created, the default is
                        // used and saved back to the settings file.
                        Directory.CreateDirectory(PATH_TO_THUMBS);
                    }
                    catch (Exception e)
                    {
                        ErrorLogger.Log("SeriesDatabase.Connect(); An error occurred while trying to create thumbs folder, default thumbs folder will be used", e);

                        PATH_TO_THUMBS = GlobalSettings.THUMBS_FOLDER;
                        WritePaths();
                        Directory.CreateDirectory(PATH_TO_THUMBS);
                    }
                }

                //create path and file if not exist
                if (!File.Exists(PATH_TO_DB + "\\SeriesDatabase.db3"))
                {
                    try
                    {
                        Directory.CreateDirectory(PATH_TO_DB);
                        // An empty database file is created; the tables are added by
                        // CreateDatabase.
                        SQLiteConnection.CreateFile(PATH_TO_DB + "\\SeriesDatabase.db3");
                    }
                    catch (Exception e)
                    {
                        ErrorLogger.Log("SeriesDatabase.Connect(); An error occurred while trying to create database (folder), default database folder will be used", e);

                        // Falls back to the default folder, saves it, and retries; a second
                        // failure reaches the outer catch and Connect returns false.
                        PATH_TO_DB = GlobalSettings.DATABASE_FOLDER;
                        WritePaths();

                        //try again
                        if (!File.Exists(PATH_TO_DB + "\\SeriesDatabase.db3"))
                        {
                            Directory.CreateDirectory(PATH_TO_DB);
                            SQLiteConnection.CreateFile(PATH_TO_DB + "\\SeriesDatabase.db3");
                        }
                    }
                }
                // Everything after Connect uses the "\Series" subfolder of the configured
                // thumbnail folder.
                PATH_TO_THUMBS += "\\Series";
            }
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.Connect(); An error occurred while trying to connect to a series database", e);
                return false;
            }

            // The result of Connect is whether the tables could be created on a newly opened
            // connection.
            return CreateDatabase();
        }

        /// <summary>
        /// Read the paths from the XML
        /// </summary>
        private void ReadPaths()
        {
            XmlReader reader = null;
            try
            {
                // Only the text of the database and thumbs elements is read; any other element is
                // ignored.
                using (reader = XmlReader.Create(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name.Equals("database"))
                            {
                                // Moves from the element to its text node; an empty element gives
                                // an empty value, which the defaults below replace.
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
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.ReadPaths(); An error occurred while trying to read the xml file 'info\\paths.xml'", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            //check and maybe set value
            if (String.IsNullOrEmpty(PATH_TO_DB))
            {
                // Missing or empty values fall back to the global defaults, so both paths are
                // always set after this method.
                PATH_TO_DB = GlobalSettings.DATABASE_FOLDER;
            }
            if (String.IsNullOrEmpty(PATH_TO_THUMBS))
            {
                PATH_TO_THUMBS = GlobalSettings.THUMBS_FOLDER;
            }
        }

        /// <summary>
        /// Write paths (default, if there are none yet) to the XML
        /// </summary>
        private void WritePaths()
        {
            if (!File.Exists(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
            {
                // Defaults are used only when no settings file exists; otherwise the current
                // values are written, which is how Connect saves a fallback folder.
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
                // Overwrites paths.xml with a paths element that contains the database and thumbs
                // elements.
                using (writer = new XmlTextWriter(GlobalSettings.INFO_FOLDER + "\\paths.xml", Encoding.UTF8))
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
            catch (Exception e)
            {
                ErrorLogger.Log("SeriesDatabase.WritePaths(); An error occurred while trying to write the xml file 'info\\paths.xml'", e);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Disconnect from the series database
        /// </summary>
        public void Disconnect()
        {
            //try to close and dispose the connection if it exists
            if (connection != null && connection.State == System.Data.ConnectionState.Open)
            {
                // Nulling the field makes IsConnected false; a connection that is not open is left
                // as it is.
                connection.Close();
                connection.Dispose();
                connection = null;
            }
        }

        #endregion
    }
}
