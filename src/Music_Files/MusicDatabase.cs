/*
 * Stores and queries a music library of artists, albums, tracks and genres in one SQLite file, and
 * keeps per-artist image files in a thumbnails folder beside it. Connect must run first: it
 * resolves the database and thumbnail folders from paths.xml or defaults, creates the file and
 * tables, and opens the single shared connection that every other method builds its commands on.
 * Read methods turn each result row into an object through the private reader helpers, which nest:
 * an artist loads its albums, and every album built from a row loads its tracks. Write and delete
 * methods keep rows and image files in step, cascading from track to album to artist when a parent
 * is left empty and removing a genre once no album uses it. Most methods catch and log their own
 * exceptions, so failures show up as null, empty or partly filled results rather than thrown
 * errors.
 */
using HomeMedia_Main.Common_Files;
using HomeMedia_Main.Common_Files.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;

namespace HomeMedia_Main.Music_Files
{
    /// <summary>
    /// A class that represents the music database.
    /// </summary>
    public class MusicDatabase
    {
        #region Variables
        /// <summary>
        /// The one connection every command in this class runs on. The constructor creates it
        /// unopened; CreateDatabase and DropDatabase replace it with an opened one, and Disconnect
        /// closes it and sets it to null, after which IsConnected is false and any query throws
        /// inside its method and is logged.
        /// </summary>
        private SQLiteConnection connection;
        /// <summary>
        /// Folder that holds MusicDatabase.db3; set during Connect by ReadPaths or WritePaths,
        /// falling back to GlobalSettings.DATABASE_FOLDER when no value is found.
        /// </summary>
        private String PATH_TO_DB;
        /// <summary>
        /// Root for image files. After Connect it ends in \Music, and each artist gets a subfolder
        /// named by its id holding artist.jpg, backdrop.jpg and one cover per album named by the
        /// album id; for artist 4 and album 12 the cover is PATH_TO_THUMBS\4\12.jpg.
        /// </summary>
        private String PATH_TO_THUMBS;
        #endregion

        #region Properties

        public bool IsImporting { get; set; }
        /// <summary>
        /// True only while a connection object exists and is open; Disconnect nulls the field, and
        /// a freshly constructed instance reports false until Connect succeeds.
        /// </summary>
        public bool IsConnected
        {
            get { return this.connection != null && this.connection.State == System.Data.ConnectionState.Open; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves the connection unopened, so Connect must be called before any query; until then
        /// each method logs the failure and returns its fallback value.
        /// </summary>
        public MusicDatabase()
        {
            this.connection = new SQLiteConnection();
            this.IsImporting = false;
        }
        #endregion

        #region Private methods
        #region Artist
        /// <summary>
        /// Builds an Artist from the current row, reading only the id and name columns, so it works
        /// for both full artist rows and the shallow grouped rows that add a count column. The
        /// album list starts empty, and the poster and backdrop paths are computed from the id
        /// whether or not those files exist. A row whose id does not parse is logged and yields
        /// null, which every caller checks before using the result.
        /// </summary>
        private HomeMedia_Main.Music_Files.DatabaseObjects.Artist GetArtist(SQLiteDataReader reader)
        {
            try
            {
                if (!reader.HasRows)
                {
                    return null;
                }
                //Id | Name
                int id = int.Parse(reader["id"].ToString());

                return new HomeMedia_Main.Music_Files.DatabaseObjects.Artist(id, reader["name"].ToString(), new ObservableCollection<DatabaseObjects.Album>())
                {
                    PosterPath = PATH_TO_THUMBS + "\\" + id + "\\artist.jpg",
                    BackdropPath = PATH_TO_THUMBS + "\\" + id + "\\backdrop.jpg"
                };
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtist(r); An error occurred while reading database", e);
            }
            return null;
        }
        #endregion
        #endregion

        #region Public methods
        #region Artist
        /// <summary>
        /// Gets an artist from database by id.
        /// </summary>
        /// <param name="artistId">The id of the artist to search for.</param>
        /// <returns>The artist, if id is valid, null otherwise.</returns>
        public HomeMedia_Main.Music_Files.DatabaseObjects.Artist GetArtist(int artistId)
        {
            // Stays null when no row has this id, which is what callers get for an unknown artist
            // or a failed query.
            HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist = null;
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                command.CommandText = String.Format("SELECT * FROM artist WHERE id = {0}", artistId);

                //Get data
                databaseReader = command.ExecuteReader();
                // The id is the primary key, so the loop body runs at most once; the artist
                // receives its full album list, and each album carries its tracks.
                while (databaseReader.Read())
                {
                    artist = GetArtist(databaseReader);
                    if (artist != null)
                    {
                        artist.Albums = GetAlbumsFor(false, artist.Id);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtist(a); An error occurred while trying to get a specific artist", e);
            }
            finally
            {
                // The reader is closed and disposed before its command; every query method below
                // ends with this same cleanup in its finally block, so it also runs after an
                // exception.
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return artist;
        }

        /// <summary>
        /// Gets all artists from database.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any albums.</param>
        /// <returns>All artists.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> GetArtists(bool shallow)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> artists = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // The comma join with album keeps only artists that have at least one album,
                    // and count is the number of those albums; an artist with three album rows
                    // gets Count 3, while an artist with none is left out entirely.
                    command.CommandText = "SELECT artist.id, name, COUNT(album.id) as count FROM artist, album WHERE artistId = artist.id GROUP BY artist.id ORDER BY name";
                }
                else
                {
                    // Returns every artist, including ones with no albums; each then has its
                    // albums loaded with a separate query per artist.
                    command.CommandText = "SELECT * FROM artist ORDER BY name";
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist = GetArtist(databaseReader);
                    if (artist != null)
                    {
                        // Shallow rows carry the grouped count instead of album objects, so Albums
                        // stays the empty collection GetArtist created.
                        if (shallow)
                        {
                            artist.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            // shallow is false in this branch, so each album comes back with its
                            // tracks loaded.
                            artist.Albums = GetAlbumsFor(shallow, artist.Id);
                        }
                        artists.Add(artist);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtists(); An error occurred while trying to get all artists", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return artists;
        }

        /// <summary>
        /// Gets all artists from database filling the given collection.
        /// </summary>
        /// <param name="artists">The collection to fill.</param>
        public void GetArtistsFilling(ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> artists)
        {
            // A null target is ignored without touching the database.
            if (artists == null)
            {
                return;
            }
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                command.CommandText = "SELECT * FROM artist ORDER BY name";

                //Get data
                databaseReader = command.ExecuteReader();
                // Meant to run off the UI thread: rows are read here and each finished artist is
                // handed to the UI thread one at a time, so a bound collection grows while loading
                // continues.
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist = GetArtist(databaseReader);
                    if (artist != null)
                    {
                        artist.Albums = GetAlbumsFor(false, artist.Id);

                        // With no WPF Application, for example during shutdown, there is no
                        // dispatcher to marshal to, so loading stops; the finally block still
                        // closes the reader and the command.
                        if (Application.Current == null)
                        {
                            return;
                        }
                        // Dispatcher.Invoke blocks until the UI thread has added the artist, which
                        // keeps the collection in name order and means it is only changed on the
                        // thread that owns its bindings.
                        Application.Current.Dispatcher.Invoke(new Action(() => { artists.Add(artist); }));
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtistsFilling(); An error occurred while trying to get all artists", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets all artists from database with albums of the specified genre.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any albums.</param>
        /// <param name="genreId">The id of the specified genre.</param>
        /// <returns>All artists retrieved from database.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> GetArtists(bool shallow, int genreId)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> artists = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // Counts only this artist's albums in the given genre; for genreId 5, an
                    // artist with two albums in genre 5 and one in genre 2 gets Count 2, and
                    // artists with no genre-5 album do not appear.
                    command.CommandText = String.Format("SELECT artist.id, name, COUNT(album.id) as count FROM artist, album WHERE artistId = artist.id AND genreId = {0} GROUP BY artist.id ORDER BY name", genreId);

                }
                else
                {
                    // Selects artists with at least one album in the genre; their album lists are
                    // narrowed to that genre below.
                    command.CommandText = String.Format("SELECT * FROM artist WHERE id IN (SELECT artistId FROM album WHERE genreId = {0}) ORDER BY name", genreId);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist = GetArtist(databaseReader);
                    if (artist != null)
                    {
                        if (shallow)
                        {
                            artist.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            // The List from GetAlbumsForByGenre is wrapped because Albums is an
                            // ObservableCollection; only albums of the genre are attached, not the
                            // artist's whole catalogue.
                            artist.Albums = new ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Album>(GetAlbumsForByGenre(shallow, artist.Id, genreId));
                        }
                        artists.Add(artist);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtists(g); An error occurred while trying to get all artists which albums are of a specific genre", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return artists;
        }

        /// <summary>
        /// Gets all artist with specified name from database.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any albums.</param>
        /// <param name="name">The name of the artist.</param>
        /// <returns>All artists with specified names.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> GetArtistsByName(bool shallow, String name)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> artists = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // LIKE treats the name as a pattern, so callers add % or _ for partial
                    // matches; without them SQLite compares case-insensitively for ASCII letters.
                    // The shallow form again drops artists that have no albums.
                    command.CommandText = "SELECT artist.id, name, COUNT(album.id) as count FROM artist, album WHERE artistId = artist.id AND name LIKE @name GROUP BY artist.id ORDER BY name";
                }
                else
                {
                    command.CommandText = "SELECT * FROM artist WHERE name LIKE @name ORDER BY name";
                }
                // A null name is bound as an empty string, which matches only artists whose stored
                // name is empty.
                command.Parameters.AddWithValue("@name", name ?? String.Empty);

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist = GetArtist(databaseReader);
                    if (artist != null)
                    {
                        if (shallow)
                        {
                            artist.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            // Unlike the genre, year and decade variants, the full form attaches
                            // every album of a matched artist, not only the ones that matched a
                            // filter.
                            artist.Albums = GetAlbumsFor(shallow, artist.Id);
                        }
                        artists.Add(artist);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtistsByName(n); An error occurred while trying to get all artists which have a specific name", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return artists;
        }

        /// <summary>
        /// Gets all artists from database with albums of the specified year.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any albums.</param>
        /// <param name="year">The year of the album.</param>
        /// <returns>All artists retrieved from database.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> GetArtistsByYear(bool shallow, int year)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> artists = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // year is an int formatted into the SQL; the shallow count covers only the
                    // artist's albums released in that year.
                    command.CommandText = String.Format("SELECT artist.id, name, COUNT(album.id) as count FROM artist, album WHERE artistId = artist.id AND year = {0} GROUP BY artist.id ORDER BY name", year);
                }
                else
                {
                    command.CommandText = String.Format("SELECT * FROM artist WHERE id IN (SELECT artistId FROM album WHERE year = {0}) ORDER BY name", year);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist = GetArtist(databaseReader);
                    if (artist != null)
                    {
                        if (shallow)
                        {
                            artist.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            // Only the artist's albums from that year are attached, through the
                            // three-argument overload of GetAlbumsFor.
                            artist.Albums = new ObservableCollection<Music_Files.DatabaseObjects.Album>(GetAlbumsFor(shallow, artist.Id, year));
                        }
                        artists.Add(artist);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtistsByYear(y); An error occurred while trying to get all artists which albums are of a specific year", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return artists;
        }
        /// <summary>
        /// Same shape as GetArtistsByYear but over a ten-year range: decade is the first year and
        /// decade + 9 the last, both inclusive. For 1980 the filter is 1980 to 1989; passing 1985
        /// would cover 1985 to 1994, so callers pass the start year of the decade.
        /// </summary>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> GetArtistsByDecade(bool shallow, int decade)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist> artists = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Artist>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    command.CommandText = String.Format("SELECT artist.id, name, COUNT(album.id) as count FROM artist, album WHERE artistId = artist.id AND year >= {0} AND year <= {1} GROUP BY artist.id ORDER BY name", decade, decade + 9);
                }
                else
                {
                    command.CommandText = String.Format("SELECT * FROM artist WHERE id IN (SELECT artistId FROM album WHERE year >= {0} AND year <= {1}) ORDER BY name", decade, decade + 9);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist = GetArtist(databaseReader);
                    if (artist != null)
                    {
                        if (shallow)
                        {
                            artist.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            // Attaches only the artist's albums within the same range, via
                            // GetAlbumsForDecade.
                            artist.Albums = new ObservableCollection<Music_Files.DatabaseObjects.Album>(GetAlbumsForDecade(shallow, artist.Id, decade));
                        }
                        artists.Add(artist);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtistsByDecade(d); An error occurred while trying to get all artists which albums are of a specific decade", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return artists;
        }

        /// <summary>
        /// Deletes an artist from database.
        /// </summary>
        /// <param name="artistId">The id of the artist to delete.</param>
        /// <param name="down">Indicates if the albums, tracks and genres should be deleted.</param>
        public void DeleteArtist(int artistId, bool down)
        {
            SQLiteCommand command = null;
            try
            {
                // With down set, three statements run as one batch before the artist row is
                // removed: tracks, then genres, then albums. Both earlier statements find their
                // rows through the album table, so albums must go last. A genre is removed only
                // when this artist's albums use it and no other artist's album does; if artist 3
                // has Jazz and Rock albums and artist 8 also has a Rock album, only Jazz is
                // deleted.
                command = new SQLiteCommand(this.connection);

                //Delete albums, tracks or genres?
                if (down)
                {
                    //Delete tracks
                    command.CommandText = String.Format("DELETE FROM track WHERE albumId IN (SELECT id FROM album WHERE artistId = {0})", artistId);

                    //Delete genres
                    command.CommandText += String.Format("; DELETE FROM genre WHERE id IN (SELECT genreId FROM album WHERE artistId = {0}) AND id NOT IN (SELECT genreId FROM album WHERE artistId != {0})", artistId);

                    //Delete albums
                    command.CommandText += String.Format("; DELETE FROM album WHERE artistId = {0}", artistId);

                    //Get data
                    command.ExecuteNonQuery();
                }

                //Delete artist
                command.CommandText = ("DELETE FROM artist WHERE id = " + artistId);

                //Get data
                command.ExecuteNonQuery();

                //Delete poster, backdrop folder
                String folderPath = String.Format("{0}\\{1}", PATH_TO_THUMBS, artistId);
                // Removes the whole artist image folder, including every album cover stored in it.
                // With down false the album rows are left untouched, which is how
                // MoveAlbumsToArtist and DeleteAlbum use this method after the albums have been
                // moved or removed.
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.DeleteArtist(a, d); An error occurred while trying to delete artist or thumb", e);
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
        /// Saves an artist to database.
        /// </summary>
        /// <param name="artist">The artist that has been modified.</param>
        /// <param name="posterPath">The poster image of the artist.</param>
        /// <param name="backdropPath">The backdrop image of the artist.</param>
        public void SaveArtist(HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist, String posterPath, String backdropPath)
        {
            SQLiteCommand command = null;
            try
            {
                // A null or empty name is stored as an empty string.
                if (String.IsNullOrEmpty(artist.Name))
                {
                    artist.Name = String.Empty;
                }

                //Sql
                command = new SQLiteCommand(this.connection);
                // Only the name column is written; the numeric id selects the row and the name
                // goes through a parameter.
                command.CommandText = String.Format("UPDATE artist SET name = @name WHERE id = {0}", artist.Id);
                command.Parameters.AddWithValue("@name", artist.Name);

                //Get data
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.SaveArtist(a, p); An error occurred while trying to update artist information", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }

            }

            //Check thumb dir path
            if (!Directory.Exists(PATH_TO_THUMBS))
            {
                // If the thumbs root no longer exists it is reset to the default thumbs folder
                // plus \Music before the artist folder path is built. This image handling runs
                // even when the database update above failed.
                PATH_TO_THUMBS = String.Format("{0}\\Music", GlobalSettings.THUMBS_FOLDER);
            }

            //Thumbs dir
            String newDir = String.Format("{0}\\{1}\\", PATH_TO_THUMBS, artist.Id);

            //Resize poster and add it to thumb folder
            if (!String.IsNullOrEmpty(posterPath) && (!posterPath.Equals(artist.PosterPath)))
            {
                // A poster is processed only when a path is given and it differs from the artist's
                // current PosterPath, so passing back the existing thumbnail path leaves the file
                // alone. The image is saved as artist.jpg in the artist folder at the configured
                // poster height, and the returned path replaces PosterPath.
                artist.PosterPath = FileUtil.ResizeAndSaveImage(newDir, posterPath, "artist.jpg", -1, Properties.Settings.Default.THUMB_POSTER_HEIGHT);
            }

            //Resize backdrop and add it to thumb folder
            if (!String.IsNullOrEmpty(backdropPath) && (!backdropPath.Equals(artist.BackdropPath)))
            {
                // The backdrop follows the same rule and is saved as backdrop.jpg, with -1 passed
                // for both size arguments.
                artist.BackdropPath = FileUtil.ResizeAndSaveImage(newDir, backdropPath, "backdrop.jpg", -1, -1);
            }
        }

        /// <summary>
        /// Inserts an artist in database.
        /// </summary>
        /// <param name="artist">The artist to insert.</param>
        public void InsertArtist(HomeMedia_Main.Music_Files.DatabaseObjects.Artist artist)
        {
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader;
            try
            {
                // The name is normalised as in SaveArtist; the artist's current Id plays no part
                // in the INSERT.
                if (String.IsNullOrEmpty(artist.Name))
                {
                    artist.Name = String.Empty;
                }

                //Insert artist
                command = new SQLiteCommand(this.connection);
                command.CommandText = "INSERT INTO artist (name) VALUES (@name)";
                command.Parameters.AddWithValue("@name", artist.Name);
                command.ExecuteNonQuery();

                //Get id
                command.CommandText = "SELECT last_insert_rowid()";
                // last_insert_rowid returns the rowid of the latest insert on this connection,
                // which is the new artist's autoincrement id, so it has to be read before anything
                // else inserts on the connection.
                databaseReader = command.ExecuteReader();
                databaseReader.Read();
                // The new id is written back onto the object, and the image folder below is named
                // after it.
                artist.Id = int.Parse(databaseReader[0].ToString());
                databaseReader.Close();
                databaseReader.Dispose();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.InsertArtist(a); An error occurred while trying to insert the artist in database", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }

            }

            //Check thumb dir path
            if (!Directory.Exists(PATH_TO_THUMBS))
            {
                PATH_TO_THUMBS = String.Format("{0}\\Music", GlobalSettings.THUMBS_FOLDER);
            }

            //Thumbs dir
            String newDir = String.Format("{0}\\{1}\\", PATH_TO_THUMBS, artist.Id);

            //Resize poster and add it to thumb folder
            if (!String.IsNullOrEmpty(artist.PosterPath))
            {
                // Here PosterPath is read as the source image chosen by the caller and then
                // overwritten with the saved thumbnail's path; with no source it becomes an empty
                // string, not the computed default that GetArtist would give.
                artist.PosterPath = FileUtil.ResizeAndSaveImage(newDir, artist.PosterPath, "artist.jpg", -1, Properties.Settings.Default.THUMB_POSTER_HEIGHT);
            }
            else
            {
                artist.PosterPath = String.Empty;
            }

            //Resize backdrop and add it to thumb folder
            if (!String.IsNullOrEmpty(artist.BackdropPath))
            {
                // The backdrop ends as either the saved backdrop.jpg path or an empty string, by
                // the same rule.
                artist.BackdropPath = FileUtil.ResizeAndSaveImage(newDir, artist.BackdropPath, "backdrop.jpg", -1, -1);
            }
            else
            {
                artist.BackdropPath = String.Empty;
            }
        }
        #endregion

        #region Album

        /// <summary>
        /// Builds an Album from a row that supplies id, title, year, artistId, artistName, genreId
        /// and the genre's name under the column name; every album query in this class selects
        /// these, plus count in shallow mode. Each album built here already carries its tracks from
        /// GetTracksFor, and CoverPath is derived as thumbs\artistId\albumId.jpg whether or not the
        /// file exists. A missing or non-numeric column makes it log and return null.
        /// </summary>
        private HomeMedia_Main.Music_Files.DatabaseObjects.Album GetAlbum(SQLiteDataReader reader)
        {
            try
            {
                if (!reader.HasRows)
                {
                    return null;
                }
                //Id | Title | Year | GenreId | Name | Count | ArtistId | ArtistName
                int id = int.Parse(reader["id"].ToString());
                HomeMedia_Main.Music_Files.DatabaseObjects.Album album = new HomeMedia_Main.Music_Files.DatabaseObjects.Album(id, reader["title"].ToString(), GetTracksFor(id));
                album.Year = int.Parse(reader["year"].ToString());
                album.ArtistId = int.Parse(reader["artistId"].ToString());
                album.ArtistName = reader["artistName"].ToString();
                album.Genre = new Common_Files.DatabaseObjects.Genre(int.Parse(reader["genreId"].ToString()), reader["name"].ToString());
                album.CoverPath = String.Format("{0}\\{1}\\{2}.jpg", PATH_TO_THUMBS, album.ArtistId, id);

                return album;
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetArtist(r); An error occurred while reading database", e);
            }
            return null;
        }

        /// <summary>
        /// Gets an album from database by id.
        /// </summary>
        /// <param name="albumId">The id of the album.</param>
        /// <returns>The album.</returns>
        public HomeMedia_Main.Music_Files.DatabaseObjects.Album GetAlbum(int albumId)
        {
            // Starts as a default-constructed Album, so asking for an unknown id returns an empty
            // object rather than null; null comes back only when the matching row fails to parse.
            HomeMedia_Main.Music_Files.DatabaseObjects.Album album = new HomeMedia_Main.Music_Files.DatabaseObjects.Album();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                // The inner joins with genre and artist mean an album whose genre or artist row is
                // missing is not found.
                command.CommandText = String.Format("SELECT title, year, genreId, artistId, genre.name, album.id, artist.name as artistName FROM album, genre, artist WHERE album.id = {0} AND genreId = genre.id AND artist.id = artistId ORDER BY title", albumId);

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        album.Tracks = GetTracksFor(album.Id);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAlbum(a); An error occurred while trying to get a specific albums", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return album;
        }

        /// <summary>
        /// Gets all albums from database.
        /// </summary> 
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any tracks.</param>
        /// <returns>All albums.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAllAlbums(bool shallow)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // The shallow form adds track to the join and groups per album, so Count is
                    // the track count and albums without tracks are left out; an album with 12
                    // track rows gets Count 12.
                    command.CommandText = "SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id GROUP BY album.id ORDER BY album.title";
                }
                else
                {
                    // The full form returns every album that has matching genre and artist rows,
                    // in title order.
                    command.CommandText = "SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE genreId = genre.id AND artist.id = artistId ORDER BY title";
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            // Shallow albums still hold the tracks GetAlbum(reader) loaded; only
                            // Count is added here.
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAllAlbums(); An error occurred while trying to get all albums", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }
        /// <summary>
        /// Album counterpart of GetArtistsFilling: reads every album in title order on the calling
        /// thread and adds each one to the given collection on the UI thread through the
        /// dispatcher, stopping early when there is no Application. A null collection is ignored.
        /// </summary>
        public void GetAlbumsFilling(ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums)
        {
            if (albums == null)
            {
                return;
            }
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                command.CommandText = "SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE genreId = genre.id AND artist.id = artistId ORDER BY title";

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        album.Tracks = GetTracksFor(album.Id);

                        if (Application.Current == null)
                        {
                            return;
                        }
                        // Invoke waits for the add to finish, so albums appear in the collection
                        // in query order.
                        Application.Current.Dispatcher.Invoke(new Action(() => { albums.Add(album); }));
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAlbumsFilling(); An error occurred while trying to get all albums", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets all albums from database of a specific genre.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any tracks.</param>
        /// <param name="genreId">The id of the specified genre.</param>
        /// <returns>All albums retrieved from database.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAllAlbumsByGenre(bool shallow, int genreId)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // Same as GetAllAlbums with an extra genreId filter; the shallow count again
                    // requires at least one track per album.
                    command.CommandText = String.Format("SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id AND genreId = {0} GROUP BY album.id ORDER BY album.title", genreId);
                }
                else
                {
                    command.CommandText = String.Format("SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE genreId = genre.id AND genreId = {0} AND artist.id = artistId ORDER BY title", genreId);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAllAlbumsByGenre(y); An error occurred while trying to get all albums of a specific genre", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }


        /// <summary>
        /// Gets all albums from database with a specific year.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any tracks.</param>
        /// <param name="year">The year of the albums to search for.</param>
        /// <returns>A list of albums with searched year.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAllAlbumsByYear(bool shallow, int year)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // year must match exactly; in shallow mode Count is the album's track total
                    // and albums without tracks are dropped.
                    command.CommandText = String.Format("SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id AND year = {0} GROUP BY album.id ORDER BY album.title", year);
                }
                else
                {
                    command.CommandText = String.Format("SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE genreId = genre.id AND year = {0} AND artist.id = artistId ORDER BY title", year);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAllAlbumsByYear(y); An error occurred while trying to get all albums of a specific year", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }
        /// <summary>
        /// Lists albums whose year lies from decade to decade + 9 inclusive, for example 1990
        /// through 1999 for 1990, with the same shallow and full forms as GetAllAlbumsByYear.
        /// </summary>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAllAlbumsByDecade(bool shallow, int decade)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    command.CommandText = String.Format("SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id AND year >= {0} AND year <= {1} GROUP BY album.id ORDER BY album.title", decade, decade + 9);
                }
                else
                {
                    command.CommandText = String.Format("SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE genreId = genre.id AND year >= {0} AND year <= {1} AND artist.id = artistId ORDER BY title", decade, decade + 9);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAllAlbumsByDecade(d); An error occurred while trying to get all albums of a specific decade", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }

        /// <summary>
        /// Gets all albums from database of a specific artist.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any tracks.</param>
        /// <param name="artistId">The id of the specified artist.</param>
        /// <returns>All albums retrieved from database.</returns>
        public ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAlbumsFor(bool shallow, int artistId)
        {
            // Returns an ObservableCollection rather than a List because the artist queries assign
            // the result directly to Artist.Albums.
            ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    command.CommandText = String.Format("SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id AND artistId = {0} GROUP BY album.id ORDER BY album.title", artistId);
                }
                else
                {
                    // artist.Name with a capital N matches the name column because SQLite column
                    // names are case-insensitive; it is aliased to artistName for GetAlbum.
                    command.CommandText = String.Format("SELECT album.id, title, year, genreId, genre.name, artistId, artist.Name as artistName FROM album, genre, artist WHERE artistId = {0} AND genreId = genre.id AND artist.id = artistId ORDER BY title", artistId);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAlbumsFor(a); An error occurred while trying to get all albums", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }

        /// <summary>
        /// Gets all albums from database with a specific title by artist.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any tracks.</param>
        /// <param name="artistId">The id of the specified artist.</param>
        /// <param name="title">The specified title.</param>
        /// <returns>All albums retrieved from database.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAlbumsForByTitle(bool shallow, int artistId, String title)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // Restricts to one artist and a LIKE match on the title; the title is bound as
                    // a parameter while the numeric artistId is formatted in.
                    command.CommandText = String.Format("SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id AND artistId = {0} AND album.title LIKE @title GROUP BY album.id ORDER BY album.title", artistId);
                }
                else
                {
                    command.CommandText = String.Format("SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE artistId = {0} AND genreId = genre.id AND artist.id = artistId AND title LIKE @title ORDER BY title", artistId);
                }
                // A null title becomes an empty pattern, which matches only albums with an empty
                // title.
                command.Parameters.AddWithValue("@title", title ?? String.Empty);

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAlbumsForByTitle(a, t); An error occurred while trying to get all albums with title", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }

        /// <summary>
        /// Gets all albums from database with specified year and artistId.
        /// </summary>
        /// <param name="shallow">Indicates if a shallow search should be performed; 
        /// shallow search doesn't retrieve any tracks.</param>
        /// <param name="artistId">The id of the specified artist.</param>
        /// <param name="year">The specified year</param>
        /// <returns>A list with albums from database.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAlbumsFor(bool shallow, int artistId, int year)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    // Albums of one artist released in exactly the given year; GetArtistsByYear
                    // uses the full form to fill each artist's album list.
                    command.CommandText = String.Format("SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id AND artistId = {0} AND year = {1} GROUP BY album.id ORDER BY album.title", artistId, year);
                }
                else
                {
                    command.CommandText = String.Format("SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE artistId = {0} AND genreId = genre.id AND year = {1} AND artist.id = artistId ORDER BY title", artistId, year);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAlbumsFor(a, y); An error occurred while trying to get all albums with year", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }
        /// <summary>
        /// Albums of one artist in one genre; GetArtists(false, genreId) uses it to fill each
        /// artist's list. The shallow form also requires at least one track and sets Count to the
        /// track total.
        /// </summary>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAlbumsForByGenre(bool shallow, int artistId, int genreId)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    command.CommandText = String.Format("SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id AND artistId = {0} AND genreId = {1} GROUP BY album.id ORDER BY album.title", artistId, genreId);
                }
                else
                {
                    command.CommandText = String.Format("SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE artistId = {0} AND genreId = genre.id AND genreId = {1} AND artist.id = artistId ORDER BY title", artistId, genreId);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAlbumsForByGenre(a, y); An error occurred while trying to get all albums with genre", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }
        /// <summary>
        /// Albums of one artist dated from decade to decade + 9; GetArtistsByDecade passes its own
        /// decade, so artists and their album lists use the same range.
        /// </summary>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> GetAlbumsForDecade(bool shallow, int artistId, int decade)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Album> albums = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Album>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (shallow)
                {
                    command.CommandText = String.Format("SELECT album.id, album.title, year, genreId, genre.name, artistId, COUNT(track.id) as count, artist.name as artistName FROM album, genre, track, artist WHERE genreId = genre.id AND artist.id = artistId AND albumId = album.id AND artistId = {0} AND year >= {1} AND year <= {2} GROUP BY album.id ORDER BY album.title", artistId, decade, decade + 9);
                }
                else
                {
                    command.CommandText = String.Format("SELECT album.id, title, year, genreId, genre.name, artistId, artist.name as artistName FROM album, genre, artist WHERE artistId = {0} AND genreId = genre.id AND year >= {1} AND year <= {2} AND artist.id = artistId ORDER BY title", artistId, decade, decade + 9);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Album album = GetAlbum(databaseReader);
                    if (album != null)
                    {
                        if (shallow)
                        {
                            album.Count = int.Parse(databaseReader["count"].ToString());
                        }
                        else
                        {
                            album.Tracks = GetTracksFor(album.Id);
                        }
                        albums.Add(album);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAlbumsForDecade(a, d); An error occurred while trying to get all albums with decade", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return albums;
        }

        /// <summary>
        /// Deletes an album from database.
        /// </summary>
        /// <param name="albumId">The id of the album to delete.</param>
        /// <param name="artistId">The id of the artist of the album to delete.</param>
        /// <param name="down">Indicates if the tracks should be deleted.</param>
        public void DeleteAlbum(int albumId, int artistId, bool down)
        {
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                // The genre of this album is deleted only when no other album uses it; that
                // statement runs in the same batch ahead of the album delete because it finds the
                // genre through the album row. If album 9 is the only Blues album, the Blues genre
                // goes with it.
                command = new SQLiteCommand(this.connection);

                //Delete tracks?
                if (down)
                {
                    //Delete tracks
                    command.CommandText = String.Format("DELETE FROM track WHERE albumId = {0}", albumId);
                    // With down false the album's tracks are left in place, which suits
                    // MoveTracksToAlbum after it has repointed them and DeleteTrack after the last
                    // one is already gone.
                    command.ExecuteNonQuery();
                }

                //Delete genres
                command.CommandText = String.Format("DELETE FROM genre WHERE id IN (SELECT genreId FROM album WHERE album.id = {0}) AND id NOT IN (SELECT genreId FROM album WHERE album.id != {0})", albumId);

                //Delete album
                command.CommandText += String.Format("; DELETE FROM album WHERE id = {0}", albumId);

                //Get data
                command.ExecuteNonQuery();

                //Delete cover
                String path = String.Format("{0}\\{1}\\{2}.jpg", PATH_TO_THUMBS, artistId, albumId);
                // The cover is removed from the folder of the artistId passed in, so that id must
                // be the album's current artist for the right file to go.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                //Delete artist too, if needed
                command.CommandText = String.Format("SELECT COUNT(*) FROM album WHERE artistId = {0}", artistId);
                // If the artist now owns no albums, the artist row and its whole image folder are
                // removed as well, through DeleteArtist without cascading.
                using (databaseReader = command.ExecuteReader())
                {
                    databaseReader.Read();
                    if (int.Parse(databaseReader[0].ToString()) == 0)
                    {
                        DeleteArtist(artistId, false);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.DeleteAlbum(s, d); An error occurred while trying to delete album or thumb", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves an album to database.
        /// </summary>
        /// <param name="album">The album that has been modified.</param>
        /// <param name="tracks">The tracks of the album that have been modified.</param>
        /// <param name="coverPath">The cover image of the album.</param>
        public void SaveAlbum(HomeMedia_Main.Music_Files.DatabaseObjects.Album album, List<HomeMedia_Main.Music_Files.DatabaseObjects.Track> tracks, String coverPath)
        {
            //Exit if album is unknown
            if (album == null || album.Genre == null)
            {
                // A null genre also stops here because the genre id is needed in both statements
                // below.
                return;
            }

            SQLiteCommand command = null;
            try
            {
                command = new SQLiteCommand(this.connection);

                //Delete genre
                command.CommandText = String.Format("DELETE FROM genre WHERE id NOT IN (SELECT genreId FROM album WHERE id != {0}) AND id = (SELECT genreId FROM album WHERE id = {0}) AND id != {1}", album.Id, album.Genre.Id);
                // This runs before the UPDATE because it finds the old genre through the album's
                // stored genreId. A genre is removed when only this album uses it and it differs
                // from the new one: album 7 moving from genre 3 to genre 5, with no other album on
                // genre 3, deletes genre 3, while keeping genre 3 deletes nothing.
                command.ExecuteNonQuery();

                //Fix album name info
                if (String.IsNullOrEmpty(album.Title))
                {
                    album.Title = String.Empty;
                }

                //Update album and genre
                command.CommandText = String.Format("UPDATE album SET title = @title, year = {0}, genreId = {1}, artistId = {2} WHERE id =  {3}", album.Year, album.Genre.Id, album.ArtistId, album.Id);
                command.Parameters.AddWithValue("@title", album.Title);

                //Get data
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.SaveAlbum(a, t, c); An error occurred while trying to update album information", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }

            }

            //Update tracks
            UpdateTracks(ref album, tracks);

            //Resize cover and add it to thumb folder, if cover path changed from database to album
            if (!String.IsNullOrEmpty(coverPath) && (!coverPath.Equals(album.CoverPath)))
            {
                //Check thumb dir path
                if (!Directory.Exists(PATH_TO_THUMBS))
                {
                    PATH_TO_THUMBS = String.Format("{0}\\Music", GlobalSettings.THUMBS_FOLDER);
                }
                String newDir = String.Format("{0}\\{1}\\", PATH_TO_THUMBS, album.ArtistId);

                // Only a cover path that differs from the album's current CoverPath reaches this
                // point, so resending the stored thumbnail skips the resize. The cover is saved as
                // the album id plus .jpg in the folder of album.ArtistId at the configured poster
                // height, and the returned path becomes CoverPath.
                album.CoverPath = FileUtil.ResizeAndSaveImage(newDir, coverPath, album.Id + ".jpg", -1, Properties.Settings.Default.THUMB_POSTER_HEIGHT);
            }

            //Update tracks for album
            album.Tracks = GetTracksFor(album.Id);
        }
        /// <summary>
        /// Brings the album's stored tracks in line with the edited list. Tracks with an Id of zero
        /// or more count as existing: they are taken out of the list and saved only if album.Tracks
        /// also contains them, which depends on Track's equality. Tracks left in the list, those
        /// with negative ids, are inserted, and every track in album.Tracks that was not matched is
        /// deleted. The caller's list is changed in place and ends up holding only the new tracks.
        /// </summary>
        private void UpdateTracks(ref HomeMedia_Main.Music_Files.DatabaseObjects.Album album, List<HomeMedia_Main.Music_Files.DatabaseObjects.Track> tracks)
        {
            try
            {
                if (tracks == null)
                {
                    // A null list means the album should end with no tracks: nothing is inserted
                    // and every current track is deleted.
                    tracks = new List<Music_Files.DatabaseObjects.Track>();
                }

                //Useless tracks
                List<HomeMedia_Main.Music_Files.DatabaseObjects.Track> uselessTracks = new List<DatabaseObjects.Track>(album.Tracks);

                //Create/Save each track given
                for (int i = 0; i < tracks.Count; i++)
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Track track = tracks[i];
                    // Each given track is assigned to this album before it is saved or inserted.
                    if (!track.AlbumId.Equals(album.Id))
                    {
                        track.AlbumId = album.Id;
                    }
                    if (track.Id >= 0)
                    {
                        // Removing the current item shifts the rest down one place, so i is
                        // stepped back to look at the same index again.
                        tracks.Remove(track);
                        // An existing track that is not in album.Tracks is dropped from the list
                        // here without being saved.
                        if (uselessTracks.Contains(track))
                        {
                            SaveTrack(track);
                            uselessTracks.Remove(track);
                        }
                        i--;
                    }
                }

                //Insert new tracks
                foreach (HomeMedia_Main.Music_Files.DatabaseObjects.Track item in tracks)
                {
                    // New tracks are inserted before the unmatched old ones are deleted, so an
                    // album whose tracks are all replaced still has rows when DeleteTrack counts
                    // them and is not cascaded away. With stored tracks 1 and 2 and one new track,
                    // the new row exists before 1 and 2 are removed.
                    InsertTrack(item);
                }

                //Delete useless
                foreach (HomeMedia_Main.Music_Files.DatabaseObjects.Track item in uselessTracks)
                {
                    // DeleteTrack removes the album, and possibly its artist, once this leaves the
                    // album with no tracks, as happens when the list was empty.
                    DeleteTrack(item.Id);
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.UpdateTracks(a, t); An error occurred while trying to save the tracks of the album", e);
            }
        }

        /// <summary>
        /// Inserts an album in database.
        /// </summary>
        /// <param name="album">The album to insert.</param>
        public void InsertAlbum(HomeMedia_Main.Music_Files.DatabaseObjects.Album album)
        {
            SQLiteCommand command = null;
            try
            {
                //Fixes
                if (String.IsNullOrEmpty(album.Title))
                {
                    album.Title = String.Empty;
                }

                //Insert album
                command = new SQLiteCommand(this.connection);
                // album.Genre must be set; a null genre throws here and the failure is only
                // logged, leaving Id unchanged. Year and the two ids go into the SQL as numbers
                // and the title as a parameter.
                command.CommandText = String.Format("INSERT INTO album (title, year, genreId, artistId) VALUES (@title, {0}, {1}, {2})", album.Year, album.Genre.Id, album.ArtistId);
                command.Parameters.AddWithValue("@title", album.Title);

                //Get data
                command.ExecuteNonQuery();

                //Get id
                command.CommandText = "SELECT last_insert_rowid()";
                // last_insert_rowid gives the new album's id on this connection, and that id names
                // the cover file below.
                SQLiteDataReader databaseReader = command.ExecuteReader();
                databaseReader.Read();
                album.Id = int.Parse(databaseReader[0].ToString());
                databaseReader.Close();
                databaseReader.Dispose();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.InsertAlbum(s); An error occurred while trying to insert the album in database", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }

            }

            //Resize cover and add it to thumb folder
            if (!String.IsNullOrEmpty(album.CoverPath))
            {
                //Check thumb dir path
                if (!Directory.Exists(PATH_TO_THUMBS))
                {
                    PATH_TO_THUMBS = String.Format("{0}\\Music", GlobalSettings.THUMBS_FOLDER);
                }
                String newDir = String.Format("{0}\\{1}\\", PATH_TO_THUMBS, album.ArtistId);

                // album.CoverPath is taken as the source image and replaced with the saved
                // thumbnail's path; without a source it becomes an empty string.
                album.CoverPath = FileUtil.ResizeAndSaveImage(newDir, album.CoverPath, album.Id + ".jpg", -1, Properties.Settings.Default.THUMB_POSTER_HEIGHT);
            }
            else
            {
                album.CoverPath = String.Empty;
            }
        }

        /// <summary>
        /// Updates the albums and colaterals of one artist with another.
        /// </summary>
        /// <param name="oldArtist">The old artist to change.</param>
        /// <param name="newArtist">The new artist.</param>
        public void MoveAlbumsToArtist(HomeMedia_Main.Music_Files.DatabaseObjects.Artist oldArtist, HomeMedia_Main.Music_Files.DatabaseObjects.Artist newArtist)
        {
            SQLiteCommand command = null;
            try
            {
                // Repoints every album of the old artist in one UPDATE, then merges the image
                // folders, and finally deletes the old artist row. The file work sits in its own
                // try, so an image error is logged without stopping the artist deletion.
                command = new SQLiteCommand(this.connection);

                //Update albums
                command.CommandText = String.Format("UPDATE album SET artistId = {0}  WHERE artistId = {1}", newArtist.Id, oldArtist.Id);

                //Get data
                command.ExecuteNonQuery();

                //Update thumbs
                //Check thumb dir path
                if (!Directory.Exists(PATH_TO_THUMBS))
                {
                    PATH_TO_THUMBS = String.Format("{0}\\Music", GlobalSettings.THUMBS_FOLDER);
                }
                try
                {
                    String oldPath = String.Format("{0}\\{1}\\", PATH_TO_THUMBS, oldArtist.Id);
                    String newDirPath = String.Format("{0}\\{1}\\", PATH_TO_THUMBS, newArtist.Id);
                    String newPath;
                    
                    //Artist poster
                    if (!File.Exists(Path.Combine(newDirPath, "artist.jpg")) && File.Exists(Path.Combine(oldPath, "artist.jpg")))
                    {
                        //Artist doesn't have poster, so move poster from old folder
                        if (!Directory.Exists(newDirPath))
                        {
                            // The target artist keeps its own poster if it has one; only when it
                            // has none is the old poster moved over, creating the folder first
                            // because File.Move does not create directories. The backdrop below
                            // follows the same keep-or-move rule.
                            Directory.CreateDirectory(newDirPath);
                        }
                        File.Move(Path.Combine(oldPath, "artist.jpg"), Path.Combine(newDirPath, "artist.jpg"));
                    }
                    else if (File.Exists(Path.Combine(oldPath, "artist.jpg")))
                    {
                        //Delete other artist's poster
                        File.Delete(Path.Combine(oldPath, "artist.jpg"));
                    }
                    // Artist backdrop
                    if (!File.Exists(Path.Combine(newDirPath, "backdrop.jpg")) && File.Exists(Path.Combine(oldPath, "backdrop.jpg")))
                    {
                        //Artist doesn't have backdrop, so move backdrop from old folder
                        if (!Directory.Exists(newDirPath))
                        {
                            Directory.CreateDirectory(newDirPath);
                        }
                        File.Move(Path.Combine(oldPath, "backdrop.jpg"), Path.Combine(newDirPath, "backdrop.jpg"));
                    }
                    else if (File.Exists(Path.Combine(oldPath, "backdrop.jpg")))
                    {
                        //Delete other artist's backdrop
                        File.Delete(Path.Combine(oldPath, "backdrop.jpg"));
                    }

                    //Albums covers
                    foreach (HomeMedia_Main.Music_Files.DatabaseObjects.Album album in oldArtist.Albums)
                    {
                        // Works from the in-memory oldArtist.Albums rather than the database, so
                        // covers move only for albums the caller has loaded; each album's ArtistId
                        // and CoverPath are brought in line with the UPDATE above.
                        album.ArtistId = newArtist.Id;
                        newPath = Path.Combine(newDirPath, album.Id + ".jpg");

                        // A missing cover file is skipped, but CoverPath still points to the new
                        // location afterwards.
                        if (File.Exists(album.CoverPath))
                        {
                            File.Move(album.CoverPath, newPath);
                        }

                        album.CoverPath = newPath;
                        // newArtist.Albums is changed through the dispatcher so bound views update
                        // on the UI thread; without a running Application this throws, the inner
                        // catch logs it, and later albums are not processed.
                        Application.Current.Dispatcher.Invoke(new Action(() => { newArtist.Albums.Add(album); }));
                    }

                    //Deleting old directory
                    if (Directory.Exists(oldPath))
                    {
                        // Whatever remains in the old artist folder is deleted recursively.
                        Directory.Delete(oldPath, true);
                    }
                }
                catch (Exception e)
                {
                    logging.ErrorLogger.Log("MusicDatabase.MoveAlbumsToArtist(o, n); An error occurred while trying to move thumbs to another artist", e);
                }

                //Deleting artist
                DeleteArtist(oldArtist.Id, false);
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.MoveAlbumsToArtist(o, n); An error occurred while trying to move albums to another artist", e);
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
        /// Moves an album from one artist to another.
        /// </summary>
        /// <param name="album">The album to move.</param>
        /// <param name="artistId">The id of the artist to move album to.</param>
        public void MoveAlbumToArtist(ref HomeMedia_Main.Music_Files.DatabaseObjects.Album album, int artistId)
        {
            SQLiteCommand command = null;
            try
            {
                //Check if already added to the artist
                if (album.ArtistId == artistId)
                {
                    // Moving an album to the artist it already has changes nothing.
                    return;
                }

                //Update album
                command = new SQLiteCommand(this.connection);
                // Only the database row changes here; the in-memory album is updated after the
                // cover file is handled.
                command.CommandText = String.Format("UPDATE album SET artistId = {0}  WHERE id = {1}", artistId, album.Id);

                //Get data
                command.ExecuteNonQuery();

                //Update thumb
                //Check thumb dir path
                if (!Directory.Exists(PATH_TO_THUMBS))
                {
                    PATH_TO_THUMBS = String.Format("{0}\\Music", GlobalSettings.THUMBS_FOLDER);
                }

                try
                {
                    //Old path
                    String oldPath = String.Format("{0}\\{1}\\{2}.jpg", PATH_TO_THUMBS, album.ArtistId, album.Id);

                    //New path
                    String newDirPath = String.Format("{0}\\{1}", PATH_TO_THUMBS, artistId);
                    // The old path is built from album.ArtistId before that field is reassigned
                    // below, which is why the assignment comes last. The cover is moved only when
                    // the target has no file of that name; if one exists, the old file stays where
                    // it was and the album takes the target file as its cover.
                    String newPath = String.Format("{0}\\{1}.jpg", newDirPath, album.Id);

                    //Update album cover
                    if (!File.Exists(newPath) && File.Exists(oldPath))
                    {
                        //Create directory
                        if (!Directory.Exists(newDirPath))
                        {
                            Directory.CreateDirectory(newDirPath);
                        }

                        //Move it
                        File.Move(oldPath, newPath);
                    }

                    // CoverPath is set to the new location even when no file was moved.
                    album.ArtistId = artistId;
                    album.CoverPath = newPath;
                }
                catch (Exception e)
                {
                    logging.ErrorLogger.Log("MusicDatabase.MoveTracksToAlbum(o, n); An error occurred while trying to move thumb to another album", e);
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.MoveAlbumToArtist(a, a); An error occurred while trying to move album to another artist", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        #endregion

        #region Track

        /// <summary>
        /// Builds a Track from a row with id, title, path, number, disc, rating, duration and
        /// albumId, where rating is the sixth column; both SELECT * on track and the explicit
        /// column list in DeleteTrack(path) put it there. Any failure outside the rating read logs
        /// and yields null.
        /// </summary>
        private HomeMedia_Main.Music_Files.DatabaseObjects.Track GetTrack(SQLiteDataReader reader)
        {
            try
            {
                if (!reader.HasRows)
                {
                    return null;
                }
                //Id | Title | Number | Disc | Path | Rating | Duration | AlbumId
                int id = int.Parse(reader["id"].ToString());

                HomeMedia_Main.Music_Files.DatabaseObjects.Track track = new HomeMedia_Main.Music_Files.DatabaseObjects.Track(id, reader["title"].ToString(), reader["path"].ToString());
                track.Number = int.Parse(reader["number"].ToString());
                track.Disc = int.Parse(reader["disc"].ToString());

                try
                {
                    // Ratings are written as culture-formatted text, so the first attempt reads
                    // the value as a string and parses it with the current culture. In this DOUBLE
                    // column SQLite usually stores text such as 7.0 as a number, while 7,0 stays
                    // text, so both cases occur; if GetString throws, the second attempt formats
                    // the stored value and parses that, and if both fail the rating keeps whatever
                    // the Track constructor set.
                    track.Rating = double.Parse(reader.GetString(5));
                }
                catch (Exception)
                {
                    try
                    {
                        track.Rating = double.Parse(reader["rating"].ToString());
                    }
                    catch { }
                }

                track.Duration = int.Parse(reader["duration"].ToString());
                track.AlbumId = int.Parse(reader["albumId"].ToString());

                return track;
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetTrack(r); An error occurred while reading database", e);
            }
            return null;
        }

        /// <summary>
        /// Gets a track from database by id.
        /// </summary>
        /// <param name="trackId">The id of the track to retrieve.</param>
        /// <returns>The track.</returns>
        public HomeMedia_Main.Music_Files.DatabaseObjects.Track GetTrack(int trackId)
        {
            // Null means no track has this id, its row failed to parse or the query failed. The
            // method returns from inside the loop on the first row, and the finally block still
            // closes the reader and the command.
            HomeMedia_Main.Music_Files.DatabaseObjects.Track track = null;
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                command.CommandText = String.Format("SELECT * FROM track WHERE id = {0}", trackId);

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    track = GetTrack(databaseReader);
                    return track;
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetTrack(t); An error occurred while trying to get a specific track", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return track;
        }

        /// <summary>
        /// Gets a track only by her path.
        /// </summary>
        /// <param name="path">The path of the track to get.</param>
        /// <returns>The track with equal path.</returns>
        public HomeMedia_Main.Music_Files.DatabaseObjects.Track GetTrack(string path)
        {
            HomeMedia_Main.Music_Files.DatabaseObjects.Track track = null;
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                // A null or empty path is bound as an empty string, so it finds only a track
                // stored with an empty path.
                if (String.IsNullOrEmpty(path))
                {
                    path = String.Empty;
                }

                //Sql
                command = new SQLiteCommand(this.connection);
                command.CommandText = "SELECT * FROM track WHERE path = @path";
                command.Parameters.AddWithValue("@path", path);

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    // path is UNIQUE in the track table, so there is at most one row to return.
                    return GetTrack(databaseReader);
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetTrack(p); An error occurred while trying to get a specific track", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return track;
        }

        /// <summary>
        /// Gets all tracks from database of a specific album.
        /// </summary>
        /// <param name="albumId">The id of the album.</param>
        /// <returns>All tracks retrieved from database.</returns>
        public ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Track> GetTracksFor(int albumId)
        {
            ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Track> tracks = new ObservableCollection<HomeMedia_Main.Music_Files.DatabaseObjects.Track>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                // Tracks are ordered by number only; disc is not part of the sort, so on a
                // two-disc album track 1 of each disc sit next to each other.
                command.CommandText = String.Format("SELECT * FROM track WHERE albumId = {0} ORDER BY track.number", albumId);

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    HomeMedia_Main.Music_Files.DatabaseObjects.Track track = GetTrack(databaseReader);
                    if (track != null)
                    {
                        tracks.Add(track);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetTracksFor(a); An error occurred while trying to get all tracks", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return tracks;
        }

        /// <summary>
        /// Gets all track files.
        /// </summary>
        /// <returns>The paths of all tracks in database.</returns>
        public List<FileModeMusicPath> GetAllTrackFiles()
        {
            // Reads only the path column, sorted, wrapping each value in a FileModeMusicPath; an
            // error is logged and the paths read so far are returned.
            List<FileModeMusicPath> allPaths = new List<FileModeMusicPath>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                command.CommandText = "SELECT path FROM track ORDER BY path";

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    allPaths.Add(new FileModeMusicPath(databaseReader[0].ToString()));
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetAllTrackFiles(); An error occurred while trying to get all track files", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return allPaths;
        }

        /// <summary>
        /// Deletes a track from database.
        /// </summary>
        /// <param name="trackId">The id of the track to delete.</param>
        public void DeleteTrack(int trackId)
        {
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                command = new SQLiteCommand(this.connection);

                //Get album and artist of the track
                command.CommandText = String.Format("SELECT albumId, artistId FROM track, album WHERE track.id = {0} AND album.id = albumId", trackId);
                databaseReader = command.ExecuteReader();
                // Both ids stay -1 when the track or its album row is not found.
                int albumId = -1, artistId = -1;
                if (databaseReader.Read())
                {
                    albumId = int.Parse(databaseReader[0].ToString());
                    artistId = int.Parse(databaseReader[1].ToString());
                }
                // The reader is closed before the same command object is given new SQL.
                databaseReader.Close();

                //Delete track
                command.CommandText = String.Format("DELETE FROM track WHERE id = {0}", trackId);
                command.ExecuteNonQuery();

                //Delete entire album, if it has no tracks left
                command.CommandText = String.Format("SELECT COUNT(*) FROM track WHERE albumId = {0}", albumId);
                databaseReader = command.ExecuteReader();
                // When this was the album's last track, the album is deleted without cascading,
                // which also removes its genre if no other album uses it, its cover file and, if
                // it was the artist's last album, the artist.
                if (databaseReader.Read() && int.Parse(databaseReader[0].ToString()) == 0)
                {
                    DeleteAlbum(albumId, artistId, false);
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.DeleteTrack(t); An error occurred while trying to delete track", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes a track from database by path.
        /// </summary>
        /// <param name="path">The path of the track to delete.</param>
        /// <param name="artistId">The id of the artist of the album of the track, or -1 if artist doesn't exists.</param>
        /// <returns>The information about the deleted track.</returns>
        public HomeMedia_Main.Music_Files.DatabaseObjects.Track DeleteTrack(String path, out int artistId)
        {
            HomeMedia_Main.Music_Files.DatabaseObjects.Track track = null;
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            // artistId is set before anything can fail, so callers receive -1 whenever no track is
            // found or an error occurs.
            artistId = -1;
            try
            {
                if (path == null)
                {
                    path = String.Empty;
                }

                //Get it
                command = new SQLiteCommand(this.connection);
                // Joins album to report the artist, so a track whose album row is missing is not
                // found; rating sits in the sixth position that GetTrack(reader) reads by index.
                command.CommandText = "SELECT track.id, track.title, number, disc, path, rating, duration, albumId, artistId FROM track, album WHERE path = @path AND album.id = albumId";
                command.Parameters.AddWithValue("@path", path);
                databaseReader = command.ExecuteReader();
                // The reader is still open when DeleteTrack(int) runs below, and that method uses
                // its own command on the same connection. If no row matches, track stays null and
                // the method ends up returning null.
                while (databaseReader.Read())
                {
                    track = GetTrack(databaseReader);
                    artistId = int.Parse(databaseReader["artistId"].ToString());
                }

                //Delete it
                DeleteTrack(track.Id);
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.DeleteTrack(p); An error occurred while trying to delete track", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return track;
        }

        /// <summary>
        /// Updates the rating of all tracks of an album in database.
        /// </summary>
        /// <param name="albumId">The id of the album.</param>
        /// <param name="newRating">The new rating.</param>
        public void UpdateAlbumTrackRating(int albumId, double newRating)
        {
            SQLiteCommand command = null;
            try
            {
                // Ratings are clamped to the range 0 to 10, so 12 becomes 10 and -1 becomes 0.
                if (newRating > 10)
                {
                    newRating = 10;
                }
                else if (newRating < 0)
                {
                    newRating = 0;
                }

                // The rating is formatted with the current culture and given a fractional part
                // when it has none: 7 becomes 7.0, or 7,0 where the culture's currency decimal
                // separator is a comma, while 7.5 is kept as is. GetTrack(reader) later parses
                // this text with the same culture.
                String item = newRating.ToString();

                if (!item.Contains(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator))
                {
                    item = String.Format("{0}{1}0", item, NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                }

                command = new SQLiteCommand(this.connection);
                // Sets the same rating on every track of the album.
                command.CommandText = String.Format("UPDATE track SET rating = @rating WHERE albumId =  {0}", albumId);
                command.Parameters.AddWithValue("@rating", item);

                //Get data
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.UpdateAlbumRating(a, n); An error occurred while trying to update album track rating", e);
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
        /// Updates one track information to database.
        /// </summary>
        /// <param name="track">The track to save.</param>
        public void SaveTrack(HomeMedia_Main.Music_Files.DatabaseObjects.Track track)
        {
            SQLiteCommand command = null;
            try
            {
                //Fixes
                String item = track.Rating.ToString();
                // Formatted like UpdateAlbumTrackRating, but unlike the rating-only overloads the
                // value is not clamped here.
                if (!item.Contains(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator))
                {
                    item = String.Format("{0}{1}0", item, NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                }

                try
                {
                    // A missing title falls back to the file name without extension, so
                    // C:\Music\Song.mp3 gives Song. A path the Path API rejects makes the catch
                    // store Unknown, and a null path yields a null title, which the title
                    // parameter below turns into an empty string.
                    if (String.IsNullOrEmpty(track.Title))
                    {
                        track.Title = Path.GetFileNameWithoutExtension(track.Path);
                    }
                }
                catch
                {
                    track.Title = "Unknown";
                }
                // The path is normalised only after the title fallback has used it.
                if (String.IsNullOrEmpty(track.Path))
                {
                    track.Path = String.Empty;
                }

                //Sql
                command = new SQLiteCommand(this.connection);
                // Every column except albumId is overwritten, so this method never changes which
                // album a track belongs to.
                command.CommandText = String.Format("UPDATE track SET title = @title, number = {0}, disc = {1}, path = @path, rating = @rating, duration = {2} WHERE id = {3}", track.Number, track.Disc, track.Duration, track.Id);
                command.Parameters.AddWithValue("@title", track.Title ?? String.Empty);
                command.Parameters.AddWithValue("@path", track.Path);
                command.Parameters.AddWithValue("@rating", item);

                //Get data
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.SaveTrack(t); An error occurred while trying to update track information", e);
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
        /// Updates only the rating of one track, clamped to 0 to 10 and formatted like
        /// UpdateAlbumTrackRating so GetTrack(reader) can parse it back.
        /// </summary>
        public void SaveTrack(int trackId, double newRating)
        {
            try
            {
                //Fixes
                if (newRating > 10)
                {
                    newRating = 10;
                }
                else if (newRating < 0)
                {
                    newRating = 0;
                }

                String item = newRating.ToString();
                if (!item.Contains(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator))
                {
                    item = String.Format("{0}{1}0", item, NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                }

                // The using block disposes the command even when the update throws.
                using (SQLiteCommand command = new SQLiteCommand(this.connection))
                {
                    //Sql
                    command.CommandText = String.Format("UPDATE track SET rating = @rating WHERE id = {0}", trackId);
                    command.Parameters.AddWithValue("@rating", item);

                    //Get data
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.SaveTrack(t,n); An error occurred while trying to save the tracks's rating field", e);
            }
        }

        /// <summary>
        /// Inserts a track in database.
        /// </summary>
        /// <param name="track">The track to insert.</param>
        public void InsertTrack(HomeMedia_Main.Music_Files.DatabaseObjects.Track track)
        {
            SQLiteCommand command = null;
            try
            {
                //Fixes
                String item = track.Rating.ToString();
                if (!item.Contains(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator))
                {
                    item = String.Format("{0}{1}0", item, NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                }

                try
                {
                    if (String.IsNullOrEmpty(track.Title))
                    {
                        track.Title = Path.GetFileNameWithoutExtension(track.Path);
                    }
                }
                catch
                {
                    track.Title = "Unknown";
                }
                if (String.IsNullOrEmpty(track.Path))
                {
                    track.Path = String.Empty;
                }

                //Insert
                command = new SQLiteCommand(this.connection);
                // path is UNIQUE, so inserting a second track with an existing path fails; the
                // error is logged and track.Id is left unchanged. AlbumId must already name the
                // album, as UpdateTracks ensures before calling this.
                command.CommandText = String.Format("INSERT INTO track (title, number, disc, path, rating, duration, albumId) VALUES (@title, {0}, {1}, @path, @rating, {2}, {3})", track.Number, track.Disc, track.Duration, track.AlbumId);
                command.Parameters.AddWithValue("@title", track.Title ?? String.Empty);
                command.Parameters.AddWithValue("@path", track.Path);
                command.Parameters.AddWithValue("@rating", item);

                //Get data
                command.ExecuteNonQuery();

                //Get id
                command.CommandText = "SELECT last_insert_rowid()";
                // Reads the new autoincrement id for this connection and stores it on the track.
                SQLiteDataReader databaseReader = command.ExecuteReader();
                databaseReader.Read();
                track.Id = int.Parse(databaseReader[0].ToString());
                databaseReader.Close();
                databaseReader.Dispose();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.InsertTrack(t); An error occurred while trying to insert the track in database", e);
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
        /// Determines if a specific track is in database.
        /// </summary>
        /// <param name="path">The path of the track.</param>
        /// <returns>True if track is in database, false otherwise.</returns>
        public bool IsTrackInDB(String path)
        {
            // Starts as true, so if the query fails the method reports the track as present.
            bool ret = true;
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                if (String.IsNullOrEmpty(path))
                {
                    path = String.Empty;
                }

                //Sql
                command = new SQLiteCommand(this.connection);
                command.CommandText = "SELECT Count(*) FROM track WHERE path = @path";
                command.Parameters.AddWithValue("@path", path);

                //Get data
                databaseReader = command.ExecuteReader();
                databaseReader.Read();
                // Any count above zero means present; since path is UNIQUE the count is 0 or 1.
                ret = int.Parse(databaseReader[0].ToString()) > 0;
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.IsTrackInDB(p); An error occurred while trying to determine if track is in database by path", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }

            }
            return ret;
        }

        /// <summary>
        /// Updates the tracks and colaterals of one album with another.
        /// </summary>
        /// <param name="oldAlbum">The old album to change.</param>
        /// <param name="newAlbum">The new album.</param>
        public void MoveTracksToAlbum(HomeMedia_Main.Music_Files.DatabaseObjects.Album oldAlbum, HomeMedia_Main.Music_Files.DatabaseObjects.Album newAlbum)
        {
            SQLiteCommand command = null;
            try
            {
                // Repoints the tracks in the database first, then moves the cover, then copies the
                // track objects into newAlbum.Tracks, and finally deletes the old album without
                // cascading, since its tracks now belong to newAlbum.
                command = new SQLiteCommand(this.connection);

                //Update tracks
                command.CommandText = String.Format("UPDATE track SET albumId = {0}  WHERE albumId = {1}", newAlbum.Id, oldAlbum.Id);

                //Get data
                command.ExecuteNonQuery();

                //Update thumbs
                //Check thumb dir path
                if (!Directory.Exists(PATH_TO_THUMBS))
                {
                    PATH_TO_THUMBS = String.Format("{0}\\Music", GlobalSettings.THUMBS_FOLDER);
                }
                try
                {
                    String oldPath = String.Format("{0}\\{1}\\{2}.jpg", PATH_TO_THUMBS, oldAlbum.ArtistId, oldAlbum.Id);
                    String newDirPath = String.Format("{0}\\{1}", PATH_TO_THUMBS, newAlbum.ArtistId);
                    // The old cover is moved only when the new album has none; otherwise the new
                    // album keeps its own cover and DeleteAlbum later removes the old file, which
                    // is still at the old path.
                    String newPath = String.Format("{0}\\{1}.jpg", newDirPath, newAlbum.Id);

                    //Update album cover
                    if (!File.Exists(newPath) && File.Exists(oldPath))
                    {
                        //Create directory
                        if (!Directory.Exists(newDirPath))
                        {
                            Directory.CreateDirectory(newDirPath);
                        }

                        //Move it
                        File.Move(oldPath, newPath);
                    }

                    //Update other tracks
                    foreach (HomeMedia_Main.Music_Files.DatabaseObjects.Track track in oldAlbum.Tracks)
                    {
                        // Only the in-memory collection is extended here, and each track object
                        // keeps the AlbumId value it had.
                        newAlbum.Tracks.Add(track);
                    }
                }
                catch (Exception e)
                {
                    logging.ErrorLogger.Log("MusicDatabase.MoveTracksToAlbum(o, n); An error occurred while trying to move thumb to another album", e);
                }

                //Deleting old album
                DeleteAlbum(oldAlbum.Id, oldAlbum.ArtistId, false);
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.MoveTracksToAlbum(o, n); An error occurred while trying to move albums to another album", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }

            }
        }
        #endregion

        #region Genre

        /// <summary>
        /// Builds a Genre from id and name, reading count only when setCount is true, because the
        /// name-filter queries select no count column; without it Count is 0.
        /// </summary>
        private HomeMedia_Main.Common_Files.DatabaseObjects.Genre GetGenre(SQLiteDataReader reader, bool setCount)
        {
            try
            {
                if (!reader.HasRows)
                {
                    return null;
                }
                //Id | Name | Count
                int id = int.Parse(reader["id"].ToString());
                int count = 0;
                if (setCount)
                {
                    count = int.Parse(reader["count"].ToString());
                }

                return new Common_Files.DatabaseObjects.Genre(id, reader["name"].ToString()) { Count = count };
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetGenre(r); An error occurred while reading database", e);
            }
            return null;
        }

        /// <summary>
        /// Gets all genres from database.
        /// </summary>
        /// <param name="onlyAlbumGenres">Indicates if only genres of at least one album.</param>
        /// <param name="countArtists">Indicates if artists (true) or albums (false) are counted for each genre; null for no count.</param>
        /// <returns>A list with genres.</returns>
        public List<HomeMedia_Main.Common_Files.DatabaseObjects.Genre> GetGenres(bool onlyAlbumGenres, bool? countArtists)
        {
            // With no count requested it delegates to the name overload with an empty array, which
            // applies no name filter.
            if (countArtists == null) return GetGenres(onlyAlbumGenres, new string[0]);

            List<HomeMedia_Main.Common_Files.DatabaseObjects.Genre> genres = new List<HomeMedia_Main.Common_Files.DatabaseObjects.Genre>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                command = new SQLiteCommand(this.connection);

                Common_Files.DatabaseObjects.Genre genre;
                if (onlyAlbumGenres)
                {
                    if (countArtists == true)
                    {
                        // Pairs each genre with each artist who has an album in it and counts the
                        // artists; if Rock is used by albums of artists 1 and 2, Rock gets count
                        // 2. Genres that no album uses are absent.
                        command.CommandText = "SELECT genre.id, genre.name, COUNT(artist.id) as count FROM genre, artist WHERE genre.id IN (SELECT genreId FROM album WHERE artist.id = artistId) GROUP BY genre.id ORDER BY genre.name";
                    }
                    else if (countArtists == false)
                    {
                        // Counts albums per genre; genres without albums are absent.
                        command.CommandText = "SELECT genre.id, genre.name, COUNT(album.id) as count FROM genre, album WHERE genre.id = genreId GROUP BY genre.id ORDER BY genre.name";
                    }
                }
                else
                {
                    if (countArtists == true)
                    {
                        // The LEFT JOIN keeps genres that no artist uses, with count 0, because
                        // COUNT(artist.id) ignores the null artist columns.
                        command.CommandText = "SELECT genre.id, genre.name, COUNT(artist.id) as count FROM genre LEFT JOIN artist ON genre.id IN (SELECT genreId FROM album WHERE artist.id = artistId) GROUP BY genre.id ORDER BY genre.name";
                    }
                    else if (countArtists == false)
                    {
                        // Same LEFT JOIN approach for albums: every genre is listed, with 0 for
                        // those no album uses.
                        command.CommandText = "SELECT genre.id, genre.name, COUNT(album.id) as count FROM genre LEFT JOIN album ON genre.id = genreId GROUP BY genre.id ORDER BY genre.name";
                    }
                }

                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    // setCount is true because countArtists is non-null here, so whichever query
                    // ran selects a count column.
                    genre = GetGenre(databaseReader, true);
                    if (genre != null)
                    {
                        genres.Add(genre);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetGenres(o); An error occurred while trying to get all music genres", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return genres;
        }

        /// <summary>
        /// Gets all genres from database with one of the specified names.
        /// </summary>
        /// <param name="onlyAlbumGenres">Indicates if only genres of at least one album.</param>
        /// <param name="names">The names of the genre.</param>
        /// <returns>A list with genres.</returns>
        public List<HomeMedia_Main.Common_Files.DatabaseObjects.Genre> GetGenres(bool onlyAlbumGenres, string[] names)
        {
            List<HomeMedia_Main.Common_Files.DatabaseObjects.Genre> genres = new List<HomeMedia_Main.Common_Files.DatabaseObjects.Genre>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Prepare sql names
                String namesStr = String.Empty;
                int i = 0;
                // Builds one LIKE clause per name, numbered from 1: i++ tests the old value and
                // then increments, so the first name yields genre.name LIKE @name1 and later ones
                // add OR genre.name LIKE @name2 and so on. For Rock and Pop the text is genre.name
                // LIKE @name1 OR genre.name LIKE @name2. A null array throws in this loop and the
                // method returns an empty list.
                foreach (var name in names)
                {
                    if (i++ != 0)
                    {
                        namesStr += String.Format(" OR genre.name LIKE @name{0}", i);
                    }
                    else
                    {
                        namesStr += String.Format("genre.name LIKE @name{0}", i);
                    }
                }

                //Sql
                command = new SQLiteCommand(this.connection);
                if (onlyAlbumGenres)
                {
                    if (namesStr.Length != 0)
                    {
                        // Joined to album, the filter is appended with AND and only genres used by
                        // some album are returned; GROUP BY removes the duplicate rows the join
                        // produces.
                        namesStr = String.Format("AND ({0})", namesStr);
                    }
                    command.CommandText = String.Format("SELECT genre.id, genre.name FROM genre, album WHERE genre.id = genreId {0} GROUP BY genre.id ORDER BY genre.name", namesStr);
                }
                else
                {
                    if (namesStr.Length != 0)
                    {
                        // Without the join the filter becomes the WHERE clause; with no names
                        // there is no filter and every genre is returned.
                        namesStr = String.Format("WHERE ({0})", namesStr);
                    }
                    command.CommandText = String.Format("SELECT genre.id, genre.name FROM genre {0} GROUP BY genre.id ORDER BY genre.name", namesStr);
                }
                for (int j = 0; j < names.Length; j++)
                {
                    // Parameters are numbered j + 1 to line up with the clause numbers above; a
                    // null name is bound as an empty string.
                    command.Parameters.AddWithValue(String.Format("@name{0}", j + 1), names[j] ?? String.Empty);
                }

                //Get data
                databaseReader = command.ExecuteReader();
                Common_Files.DatabaseObjects.Genre genre;
                while (databaseReader.Read())
                {
                    genre = GetGenre(databaseReader, false);
                    if (genre != null)
                    {
                        genres.Add(genre);
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetGenres(o,n); An error occurred while trying to get all music genres with specific name", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return genres;
        }

        /// <summary>
        /// Adds a genre to database.
        /// </summary>
        /// <param name="genre">The genre to add.</param>
        public void InsertGenre(HomeMedia_Main.Common_Files.DatabaseObjects.Genre genre)
        {
            SQLiteCommand command = null;
            try
            {
                //Fix
                if (String.IsNullOrEmpty(genre.Name))
                {
                    genre.Name = String.Empty;
                }

                //Insert genre
                command = new SQLiteCommand(this.connection);
                // The name is not checked against existing genres, so inserting a name that
                // already exists creates a second row with its own id.
                command.CommandText = "INSERT INTO genre (name) VALUES (@name)";
                command.Parameters.AddWithValue("@name", genre.Name);

                //Get data
                command.ExecuteNonQuery();

                //Get id
                command.CommandText = "SELECT last_insert_rowid()";
                SQLiteDataReader databaseReader = command.ExecuteReader();
                databaseReader.Read();
                // The new id is written back to the genre object for the caller to use.
                genre.Id = int.Parse(databaseReader[0].ToString());
                databaseReader.Close();
                databaseReader.Dispose();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.InsertGenre(g); An error occurred while trying to add a genre", e);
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
        /// Deletes a genre from database.
        /// </summary>
        /// <param name="genreId">The id of the genre to delete.</param>
        public void DeleteGenre(int genreId)
        {
            SQLiteCommand command = null;
            try
            {
                //Delete genre
                command = new SQLiteCommand(this.connection);
                // The genre row goes first; the remaining statements find their rows through
                // album.genreId, which still holds the id, so albums must be deleted last.
                command.CommandText = "DELETE FROM genre WHERE id = " + genreId;
                command.ExecuteNonQuery();

                //Delete related artists if any
                command.CommandText = String.Format("DELETE FROM artist WHERE id IN (SELECT artistId FROM album WHERE genreId = {0}) AND id NOT IN (SELECT artistId FROM album WHERE genreId IS NOT {0})", genreId);
                // Removes artists whose every album is in this genre: an artist with albums only
                // in genre 4 is deleted along with genre 4, while one who also has a genre 6 album
                // is kept. IS NOT behaves like != here because genreId is declared NOT NULL.
                command.ExecuteNonQuery();

                //Delete related tracks
                command.CommandText = String.Format("DELETE FROM track WHERE albumId IN (SELECT id FROM album WHERE genreId = {0})", genreId);
                command.ExecuteNonQuery();

                //Delete related albums
                command.CommandText = String.Format("DELETE FROM album WHERE genreId = {0}", genreId);
                // Album cover files and artist image folders are not touched by this method.
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MovieDatabase.DeleteGenre(g); An error occurred while trying to delete genre: {0}", e);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }

            }
        }
        #endregion

        #region Year
        /// <summary>
        /// Gets all album years in database.
        /// </summary>
        /// <param name="countArtists">Indicates if artists (true) or albums (false) are counted for each year; null for no count.</param>
        /// <returns>A list of years sorted in ascending order.</returns>
        public List<HomeMedia_Main.Music_Files.DatabaseObjects.Year> GetYears(bool? countArtists)
        {
            List<HomeMedia_Main.Music_Files.DatabaseObjects.Year> years = new List<HomeMedia_Main.Music_Files.DatabaseObjects.Year>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                // Three forms: distinct years with no count, years with the number of distinct
                // artists releasing in that year, or years with the number of albums; all are
                // sorted by year ascending.
                if (countArtists == null)
                {
                    command.CommandText = "SELECT year FROM album GROUP BY year ORDER BY year";
                }
                else if (countArtists ?? false)
                {
                    command.CommandText = "SELECT year, COUNT(DISTINCT artistId) as count FROM album GROUP BY year ORDER BY year";
                }
                else
                {
                    command.CommandText = "SELECT year, COUNT(id) as count FROM album GROUP BY year ORDER BY year";
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    if (!databaseReader.HasRows) break;

                    int count = 0;
                    if (countArtists != null)
                    {
                        // count is read only when a counting query ran; otherwise each Year has
                        // Count 0.
                        count = int.Parse(databaseReader["count"].ToString());
                    }

                    years.Add(new DatabaseObjects.Year(int.Parse(databaseReader["year"].ToString())) { Count = count });
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetYears(); An error occurred while trying to get all years", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return years;
        }

        /// <summary>
        /// Gets all decades in which some music has been released.
        /// </summary>
        /// <param name="countArtists">Determines if decades are listed with number of artists with at least one album in that decade or with number of albums in decade.</param>
        /// <returns>A list with all the distinct decades of albums years.</returns>
        public List<DatabaseObjects.Decade> GetDecades(bool? countArtists)
        {
            List<DatabaseObjects.Decade> decades = new List<DatabaseObjects.Decade>();
            SQLiteCommand command = null;
            SQLiteDataReader databaseReader = null;
            try
            {
                //Sql
                command = new SQLiteCommand(this.connection);
                if (countArtists == null)
                {
                    // Integer division truncates each year to its decade start: 1987 / 10 = 198,
                    // times 10 gives 1980. The query has no ORDER BY, so the list follows the
                    // order SQLite's grouping produces.
                    command.CommandText = "SELECT ((year/10) * 10) as start FROM album GROUP BY start";
                }
                else if (countArtists ?? false)
                {
                    // Counts each artist once per decade, however many albums they released in it.
                    command.CommandText = "SELECT ((year/10) * 10) as start, COUNT(DISTINCT artistId) as count FROM album GROUP BY start";
                }
                else
                {
                    command.CommandText = "SELECT ((year/10) * 10) as start, COUNT(id) as count FROM album GROUP BY start";
                }

                //Get data
                databaseReader = command.ExecuteReader();
                while (databaseReader.Read())
                {
                    if (!databaseReader.HasRows) break;

                    int count = 0;
                    if (countArtists != null)
                    {
                        count = int.Parse(databaseReader["count"].ToString());
                    }

                    // Decade receives the start year and the count, which is 0 when no count was
                    // requested.
                    decades.Add(new DatabaseObjects.Decade(int.Parse(databaseReader["start"].ToString()), count));
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.GetCenturies(); An error occurred while trying to get all centuries", e);
            }
            finally
            {
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return decades;
        }
        #endregion

        #region Utils
        /// <summary>
        /// Reopens a fresh connection to MusicDatabase.db3 and drops the four tables, doing nothing
        /// when the file is missing. The statements run in order, so a failing DROP skips the ones
        /// after it and the error is logged.
        /// </summary>
        private void DropDatabase()
        {
            if (File.Exists(PATH_TO_DB + "\\MusicDatabase.db3"))
            {
                try
                {
                    // The current connection is closed first, and the instance keeps the newly
                    // opened connection afterwards.
                    this.Disconnect();
                    this.connection = new SQLiteConnection();
                    this.connection.ConnectionString = String.Format("Data Source={0}\\MusicDatabase.db3", PATH_TO_DB);
                    this.connection.Open();

                    SQLiteCommand command = new SQLiteCommand(this.connection);
                    command.CommandText = "DROP TABLE artist";
                    command.ExecuteNonQuery();
                    command.CommandText = "DROP TABLE album";
                    command.ExecuteNonQuery();
                    command.CommandText = "DROP TABLE genre";
                    command.ExecuteNonQuery();
                    command.CommandText = "DROP TABLE track";
                    command.ExecuteNonQuery();
                    command.Dispose();
                }
                catch (Exception e)
                {
                    logging.ErrorLogger.Log("MusicDatabase.DropDatabase(); An error occurred while trying to drop tables", e);
                }
            }
        }
        /// <summary>
        /// Replaces the connection with one opened on MusicDatabase.db3 in PATH_TO_DB and creates
        /// any missing table, keeping existing tables and data. Returns false if opening or
        /// creating fails; the new connection object stays in the field either way.
        /// </summary>
        private bool CreateDatabase()
        {
            this.Disconnect();
            this.connection = new SQLiteConnection();
            this.connection.ConnectionString = String.Format("Data Source={0}\\MusicDatabase.db3", PATH_TO_DB);

            SQLiteCommand command = null;
            try
            {
                this.connection.Open();
                command = new SQLiteCommand(this.connection);

                //Create tables, if needed
                command.CommandText = "CREATE TABLE IF NOT EXISTS artist (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , name TEXT NOT NULL DEFAULT Unknown )";
                command.ExecuteNonQuery();
                // album links to genre and artist through plain integer columns with no foreign
                // keys, which is why the delete methods remove related rows themselves.
                command.CommandText = "CREATE TABLE IF NOT EXISTS album (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , title TEXT NOT NULL DEFAULT Unknown , year INTEGER DEFAULT 1931 , genreId INTEGER NOT NULL , artistId INTEGER NOT NULL )";
                command.ExecuteNonQuery();
                command.CommandText = "CREATE TABLE IF NOT EXISTS genre (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , name TEXT NOT NULL DEFAULT Unknown )";
                command.ExecuteNonQuery();
                // track.path is UNIQUE, which lets path lookups expect a single row and makes
                // inserting a duplicate path fail.
                command.CommandText = "CREATE TABLE IF NOT EXISTS track (id INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL  UNIQUE , title TEXT NOT NULL DEFAULT Unknown , number INTEGER DEFAULT 0 , disc INTEGER DEFAULT 0 , path TEXT UNIQUE , rating DOUBLE DEFAULT 0 , duration INTEGER DEFAULT 0 , albumId INTEGER NOT NULL )";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.CreateDatabase(); An error occurred while trying to create the database tables", e);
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

        #region Database Administration
        /// <summary>
        /// Determines database connection.
        /// </summary>
        /// <returns>True if database read or created, false otherwise.</returns>
        public bool Connect()
        {
            //Read paths
            try
            {
                // Order matters: paths are resolved first, then the thumbs and database folders
                // are created, and only then is \Music appended to PATH_TO_THUMBS and the
                // connection opened by CreateDatabase.
                if (File.Exists(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
                {
                    // ReadPaths resets the fields from the file, which stores the thumbs root
                    // without the \Music suffix, so as long as the file has a thumbs entry a
                    // second Connect does not stack the suffix.
                    ReadPaths();
                }
                else
                {
                    //If file doesn't exists use default paths
                    WritePaths();
                }

                //Create thumb folder, if needed
                if (!Directory.Exists(PATH_TO_THUMBS))
                {
                    try
                    {
                        // Creates only the root thumbs folder; the \Music subfolder is not created
                        // here.
                        Directory.CreateDirectory(PATH_TO_THUMBS);
                    }
                    catch (Exception e)
                    {
                        logging.ErrorLogger.Log("SeriesDatabase.Connect(); An error occurred while trying to create thumbs folder, default thumbs folder will be used", e);

                        //Chane paths to default and try again
                        PATH_TO_THUMBS = GlobalSettings.THUMBS_FOLDER;
                        // The fallback root is saved to paths.xml; if creating the default folder
                        // also fails, the exception reaches the outer catch and Connect returns
                        // false.
                        WritePaths();
                        Directory.CreateDirectory(PATH_TO_THUMBS);
                    }
                }

                //Create database, if needed
                if (!File.Exists(PATH_TO_DB + "\\MusicDatabase.db3"))
                {
                    try
                    {
                        Directory.CreateDirectory(PATH_TO_DB);
                        // Creates an empty database file; CreateDatabase adds the tables later.
                        SQLiteConnection.CreateFile(PATH_TO_DB + "\\MusicDatabase.db3");
                    }
                    catch (Exception e)
                    {
                        logging.ErrorLogger.Log("MusicDatabase.Connect(); An error occurred while trying to create database (folder), default database folder will be used", e);

                        //Chane paths to default and try again
                        PATH_TO_DB = GlobalSettings.DATABASE_FOLDER;
                        WritePaths();
                        // The default folder may already hold a database file, so one is created
                        // only if missing.
                        if (!File.Exists(PATH_TO_DB + "\\MusicDatabase.db3"))
                        {
                            Directory.CreateDirectory(PATH_TO_DB);
                            SQLiteConnection.CreateFile(PATH_TO_DB + "\\MusicDatabase.db3");
                        }
                    }
                }

                //Adding prefix folder for music files
                PATH_TO_THUMBS += "\\Music";
            }
            catch (Exception e)
            {
                // Any failure while resolving folders ends here with false and no connection
                // opened.
                logging.ErrorLogger.Log("MusicDatabase.Connect(); An error occurred while trying to connect to a music database", e);
                return false;
            }

            //Ok, open
            return this.CreateDatabase();
        }

        /// <summary>
        /// Reads database and thumbs paths from a XML file.
        /// </summary>
        private void ReadPaths()
        {
            XmlReader reader = null;
            try
            {
                //Reading from XML file
                using (reader = XmlReader.Create(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
                {
                    // Scans every element; for database and thumbs it advances one node and takes
                    // that node's value, which is the element's text. If an element appears more
                    // than once, the last one wins.
                    while (reader.Read())
                    {
                        //Only detect start elements
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            //Search elements using element name
                            if (reader.Name.Equals("database"))
                            {
                                //Read actual element value
                                reader.Read();
                                PATH_TO_DB = reader.Value;
                            }
                            else if (reader.Name.Equals("thumbs"))
                            {
                                //Read actual element value
                                reader.Read();
                                PATH_TO_THUMBS = reader.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logging.ErrorLogger.Log("MusicDatabase.ReadPaths(); An error occurred while trying to read the xml file 'info\\paths.xml'", e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            //Clear/validate path
            if (String.IsNullOrEmpty(PATH_TO_DB))
            {
                // A missing or unreadable file leaves a field empty or unchanged, and an empty one
                // falls back to the GlobalSettings default.
                PATH_TO_DB = GlobalSettings.DATABASE_FOLDER;
            }

            //Clear/validate path
            if (String.IsNullOrEmpty(PATH_TO_THUMBS))
            {
                PATH_TO_THUMBS = GlobalSettings.THUMBS_FOLDER;
            }
        }

        /// <summary>
        /// Writes database and thumbs paths to a XML file.
        /// </summary>
        private void WritePaths()
        {
            // When paths.xml does not exist yet, both paths are first reset to the defaults, so
            // the first Connect writes and uses the default folders; when it exists, the current
            // field values are written over it.
            if (!File.Exists(GlobalSettings.INFO_FOLDER + "\\paths.xml"))
            {
                PATH_TO_DB = GlobalSettings.DATABASE_FOLDER;
                PATH_TO_THUMBS = GlobalSettings.THUMBS_FOLDER;
            }

            //Create info folder, if needed
            if (!Directory.Exists(GlobalSettings.INFO_FOLDER))
            {
                Directory.CreateDirectory(GlobalSettings.INFO_FOLDER);
            }
            XmlTextWriter writer = null;
            try
            {
                //Writing in XML file
                using (writer = new XmlTextWriter(GlobalSettings.INFO_FOLDER + "\\paths.xml", System.Text.Encoding.UTF8))
                {
                    // Writes a paths root element holding database and thumbs elements, the names
                    // ReadPaths looks for.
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
                logging.ErrorLogger.Log("MusicDatabase.WritePaths(); An error occurred while trying to write the xml file 'info\\paths.xml'", e);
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
        /// Closes the database connection.
        /// </summary>
        public void Disconnect()
        {
            // Only an open connection is closed, disposed and set to null; an unopened one from
            // the constructor is left as it is. CreateDatabase and DropDatabase call this before
            // creating their own connection.
            if (this.connection != null && this.connection.State == System.Data.ConnectionState.Open)
            {
                this.connection.Close();
                this.connection.Dispose();
                this.connection = null;
            }
        }
        #endregion
        #endregion
    }
}
