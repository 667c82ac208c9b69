/*
 * Exercises MusicDatabase on a freshly deleted MusicDatabase.db3. The constructor connects and
 * seeds three genres, two artists and three albums holding five tracks, so each fact starts from
 * the same library. Insert methods write the new id back into the object passed in, and the
 * fixture relies on this when AddAlbum hands artist.Id to the album and album.Id to its tracks.
 * The facts check lookups by id, name pattern, path, genre, year and decade, the counts those
 * lookups return, and saving with clamped ratings. They also check moving albums and tracks, and
 * deletes that carry on to albums, artists and genres left empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using HomeMedia_Main.Common_Files.DatabaseObjects;
using HomeMedia_Main.Music_Files;
using HomeMedia_Main.Music_Files.DatabaseObjects;
using Xunit;

namespace HomeMedia_Main.Tests
{
    public class MusicDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so these objects and the database file are
        /// rebuilt for every fact.
        /// </summary>
        private readonly MusicDatabase db = new MusicDatabase();
        /// <summary>
        /// The genres start with id -1 and receive stored ids from the inserts in the constructor.
        /// pop is inserted but never given an album, so several facts use it as the unused genre.
        /// </summary>
        private readonly Genre rock = new Genre(-1, "Rock"), jazz = new Genre(-1, "Jazz"), pop = new Genre(-1, "Pop");
        private readonly Artist queen = new Artist(-1, "Queen", new ObservableCollection<Album>());
        private readonly Artist miles = new Artist(-1, "Miles Davis", new ObservableCollection<Album>());
        /// <summary>
        /// These are set in the constructor from AddAlbum, so they hold stored album and track ids.
        /// </summary>
        private readonly Album opera, news, blue;

        public MusicDatabaseTests()
        {
            // Genres and artists must be inserted before AddAlbum runs, because it reads their
            // ids.
            TestFolders.DeleteDatabase("MusicDatabase.db3");
            db.Connect();
            db.InsertGenre(rock);
            db.InsertGenre(jazz);
            db.InsertGenre(pop);
            db.InsertArtist(queen);
            db.InsertArtist(miles);
            opera = AddAlbum(queen, "A Night at the Opera", 1975, rock, "Death on Two Legs", "Lazing on a Sunday Afternoon");
            news = AddAlbum(queen, "News of the World", 1977, rock, "We Will Rock You");
            blue = AddAlbum(miles, "Kind of Blue", 1959, jazz, "So What", "Freddie Freeloader");
        }

        public void Dispose()
        {
            db.Disconnect();
        }

        /// <summary>
        /// Tracks are numbered from 1 in argument order, with the path
        /// '/music/&lt;artist&gt;/&lt;album&gt;/NN.mp3', so the second track gets '02.mp3'. Each
        /// track has duration 180 and rating 5.
        /// </summary>
        private Album AddAlbum(Artist artist, string title, int year, Genre genre, params string[] tracks)
        {
            var album = new Album(-1, title, new ObservableCollection<Track>()) { Year = year, Genre = genre, ArtistId = artist.Id };
            // InsertAlbum has to run before the tracks are built, since each track takes the
            // album.Id that the insert writes back.
            db.InsertAlbum(album);
            for (int i = 0; i < tracks.Length; i++)
            {
                var track = new Track(-1, tracks[i], string.Format("/music/{0}/{1}/{2:00}.mp3", artist.Name, title, i + 1))
                {
                    Number = i + 1,
                    Duration = 180,
                    Rating = 5,
                    AlbumId = album.Id
                };
                db.InsertTrack(track);
                // The in-memory album collects the inserted tracks, so facts can reach their ids
                // and paths without reading them back.
                album.Tracks.Add(track);
            }
            return album;
        }

        private static string[] Titles(IEnumerable<Album> albums)
        {
            return albums.Select(a => a.Title).ToArray();
        }

        private static string[] Names(IEnumerable<Artist> artists)
        {
            return artists.Select(a => a.Name).ToArray();
        }

        [Fact]
        public void ConnectAndDisconnect()
        {
            Assert.True(db.IsConnected);
            Assert.True(File.Exists(Path.Combine(GlobalSettings.DATABASE_FOLDER, "MusicDatabase.db3")));
            db.Disconnect();
            Assert.False(db.IsConnected);
        }

        [Fact]
        public void ArtistsAreFoundByIdNameGenreYearAndDecade()
        {
            // A positive id shows that InsertArtist wrote the stored id back into the object.
            Assert.True(queen.Id > 0);
            Artist read = db.GetArtist(queen.Id);
            Assert.Equal("Queen", read.Name);
            Assert.Equal(new[] { "A Night at the Opera", "News of the World" }, Titles(read.Albums));

            // Artists come back sorted by name. With true they carry the counts 1 and 2, matching
            // one album and two albums.
            Assert.Equal(new[] { "Miles Davis", "Queen" }, Names(db.GetArtists(false)));
            Assert.Equal(new[] { 1, 2 }, db.GetArtists(true).Select(a => a.Count));
            Assert.Equal(new[] { "Queen" }, Names(db.GetArtists(false, rock.Id)));
            Assert.Equal(2, Assert.Single(db.GetArtists(true, rock.Id)).Count);
            // '%' in the pattern matches the rest of the name.
            Assert.Equal(new[] { "Miles Davis" }, Names(db.GetArtistsByName(false, "Miles%")));
            Assert.Equal(new[] { "Queen" }, Names(db.GetArtistsByYear(false, 1977)));
            Assert.Equal(1, Assert.Single(db.GetArtistsByYear(true, 1975)).Count);
            // Decade 1970 covers the 1975 and 1977 albums, so the artist counts 2 there, and
            // decade 1980 has none.
            Assert.Equal(new[] { "Queen" }, Names(db.GetArtistsByDecade(false, 1970)));
            Assert.Equal(2, Assert.Single(db.GetArtistsByDecade(true, 1970)).Count);
            Assert.Empty(db.GetArtistsByDecade(false, 1980));

            // an artist of the same name is a new one, with its own id
            var namesake = new Artist(-1, "QUEEN", new ObservableCollection<Album>());
            // Names are not matched on insert, so a name that differs only in case becomes a
            // second artist.
            db.InsertArtist(namesake);
            Assert.NotEqual(queen.Id, namesake.Id);
            Assert.Equal("QUEEN", db.GetArtist(namesake.Id).Name);
        }

        [Fact]
        public void AlbumsAreFoundByIdGenreYearAndDecade()
        {
            Album read = db.GetAlbum(opera.Id);
            Assert.Equal("A Night at the Opera", read.Title);
            Assert.Equal(1975, read.Year);
            Assert.Equal("Rock", read.Genre.Name);
            Assert.Equal("Queen", read.ArtistName);
            // GetAlbum fills in the genre, the artist name and the tracks in track order.
            Assert.Equal(new[] { "Death on Two Legs", "Lazing on a Sunday Afternoon" }, read.Tracks.Select(t => t.Title));

            // Albums are sorted by title. With true, the counts 2, 2 and 1 match each album's
            // number of tracks.
            Assert.Equal(new[] { "A Night at the Opera", "Kind of Blue", "News of the World" }, Titles(db.GetAllAlbums(false)));
            Assert.Equal(new[] { 2, 2, 1 }, db.GetAllAlbums(true).Select(a => a.Count));
            Assert.Equal(new[] { "Kind of Blue" }, Titles(db.GetAllAlbumsByGenre(false, jazz.Id)));
            Assert.Equal(new[] { "News of the World" }, Titles(db.GetAllAlbumsByYear(true, 1977)));
            Assert.Equal(new[] { "A Night at the Opera", "News of the World" }, Titles(db.GetAllAlbumsByDecade(false, 1970)));

            // The 'For' lookups limit results to one artist and can add a title pattern, year,
            // genre or decade filter.
            Assert.Equal(new[] { "A Night at the Opera", "News of the World" }, Titles(db.GetAlbumsFor(false, queen.Id)));
            Assert.Equal(new[] { 2, 1 }, db.GetAlbumsFor(true, queen.Id).Select(a => a.Count));
            Assert.Equal(new[] { "News of the World" }, Titles(db.GetAlbumsForByTitle(false, queen.Id, "News%")));
            Assert.Equal(new[] { "A Night at the Opera" }, Titles(db.GetAlbumsFor(false, queen.Id, 1975)));
            // The artist has no album in that genre, and the result is an empty list.
            Assert.Empty(db.GetAlbumsForByGenre(false, queen.Id, jazz.Id));
            Assert.Equal(new[] { "Kind of Blue" }, Titles(db.GetAlbumsForByGenre(true, miles.Id, jazz.Id)));
            Assert.Equal(new[] { "Kind of Blue" }, Titles(db.GetAlbumsForDecade(false, miles.Id, 1950)));

            // an album of the same title by the same artist is a new one, with its own id
            Album reissue = AddAlbum(queen, "News of the World", 2017, rock);
            Assert.NotEqual(news.Id, reissue.Id);
            Assert.Equal(2017, db.GetAlbum(reissue.Id).Year);
        }

        [Fact]
        public void TracksAreFoundByIdPathAndAlbum()
        {
            Track soWhat = blue.Tracks[0];
            Track read = db.GetTrack(soWhat.Id);
            // The fields read back match what AddAlbum stored: number 1, duration 180 and rating
            // 5.
            Assert.Equal(new object[] { "So What", 1, 180, 5.0, blue.Id }, new object[] { read.Title, read.Number, read.Duration, read.Rating, read.AlbumId });
            Assert.Equal(soWhat.Id, db.GetTrack(soWhat.Path).Id);
            Assert.Equal(new[] { "So What", "Freddie Freeloader" }, db.GetTracksFor(blue.Id).Select(t => t.Title));
            Assert.True(db.IsTrackInDB(soWhat.Path));
            Assert.False(db.IsTrackInDB("/music/none.mp3"));

            // All five track paths come back, and the first is the lowest path in alphabetical
            // order.
            List<FileModeMusicPath> files = db.GetAllTrackFiles();
            Assert.Equal(5, files.Count);
            Assert.Equal("/music/Miles Davis/Kind of Blue/01.mp3", files[0].Path);

            // an underscore in a path stands for itself
            var copy = new Track(-1, "So What", "/music/Miles_Davis/Kind of Blue/01.mp3") { AlbumId = blue.Id };
            // A path that has '_' in place of a space is not reported as present. Inserting it
            // gives a new track, found by its exact path.
            Assert.False(db.IsTrackInDB(copy.Path));
            db.InsertTrack(copy);
            Assert.NotEqual(soWhat.Id, copy.Id);
            Assert.Equal(copy.Id, db.GetTrack(copy.Path).Id);
        }

        [Fact]
        public void GenresYearsAndDecadesAreCounted()
        {
            Assert.Equal(new[] { "Jazz", "Pop", "Rock" }, db.GetGenres(false, true).Select(g => g.Name));
            Assert.Equal(new[] { 1, 0, 1 }, db.GetGenres(false, true).Select(g => g.Count));
            Assert.Equal(new[] { 1, 0, 2 }, db.GetGenres(false, false).Select(g => g.Count));
            Assert.Equal(new[] { "Jazz", "Rock" }, db.GetGenres(true, (bool?)null).Select(g => g.Name));
            Assert.Equal(new[] { 1, 1 }, db.GetGenres(true, true).Select(g => g.Count));
            Assert.Equal(new[] { "Pop", "Rock" }, db.GetGenres(false, new[] { "Rock", "Pop" }).Select(g => g.Name));
            Assert.Equal(new[] { "Rock" }, db.GetGenres(true, new[] { "Rock", "Pop" }).Select(g => g.Name));

            Assert.Equal(new[] { 1959, 1975, 1977 }, db.GetYears(null).Select(y => y.Value));
            Assert.Equal(new[] { 1, 1, 1 }, db.GetYears(true).Select(y => y.Count));

            List<Decade> decades = db.GetDecades(false);
            Assert.Equal(new[] { 1950, 1970 }, decades.Select(d => d.Start));
            Assert.Equal(new[] { 1, 2 }, decades.Select(d => d.Count));
            Assert.Equal(new[] { 1, 1 }, db.GetDecades(true).Select(d => d.Count));
        }

        [Fact]
        public void SavingAnAlbumKeepsEditsDropsAndAddsItsTracks()
        {
            queen.Name = "Queen + Paul Rodgers";
            // SaveArtist stores the new name; the two other arguments are null here.
            db.SaveArtist(queen, null, null);
            Assert.Equal("Queen + Paul Rodgers", db.GetArtist(queen.Id).Name);

            Album album = db.GetAlbum(blue.Id);
            List<Track> tracks = db.GetTracksFor(blue.Id).ToList();
            tracks[0].Title = "So What (Take 3)";
            tracks.RemoveAt(1);
            tracks.Add(new Track(-1, "Blue in Green", "/music/Miles Davis/Kind of Blue/03.mp3") { Number = 3 });
            album.Title = "Kind of Blue (Legacy Edition)";
            album.Year = 1997;
            album.Genre = pop;
            // SaveAlbum compares the given list with the stored tracks. The edited first track
            // keeps its id under its new title, the removed second track is deleted, and the new
            // track with id -1 is inserted. The album's title, year and genre change as well.
            db.SaveAlbum(album, tracks, null);

            Album read = db.GetAlbum(blue.Id);
            Assert.Equal(new object[] { "Kind of Blue (Legacy Edition)", 1997, "Pop" }, new object[] { read.Title, read.Year, read.Genre.Name });
            Assert.Equal(new[] { "So What (Take 3)", "Blue in Green" }, read.Tracks.Select(t => t.Title));
            // The album object passed in ends up holding the saved tracks with their ids, so it
            // matches what a reload returns.
            Assert.Equal(read.Tracks.Select(t => t.Id), album.Tracks.Select(t => t.Id));
            Assert.False(db.IsTrackInDB("/music/Miles Davis/Kind of Blue/02.mp3"));
            // the genre that no album uses any more goes
            Assert.DoesNotContain("Jazz", db.GetGenres(false, (bool?)null).Select(g => g.Name));

            // an album whose tracks are all replaced stays, with the new ones
            db.SaveAlbum(db.GetAlbum(news.Id), new List<Track> { new Track(-1, "We Are the Champions", "/music/Queen/News of the World/02.mp3") }, null);
            // Replacing every track leaves the album in place, whereas deleting its last track on
            // its own removes it.
            Assert.Equal("We Are the Champions", Assert.Single(db.GetAlbum(news.Id).Tracks).Title);
        }

        [Fact]
        public void RatingsAreSavedAndClamped()
        {
            Track track = db.GetTrack(opera.Tracks[0].Id);
            track.Title = "Death on Two Legs (Dedicated to...)";
            track.Disc = 2;
            track.Rating = 9;
            // SaveTrack(track) writes the title, disc and rating from the object.
            db.SaveTrack(track);
            Track read = db.GetTrack(track.Id);
            Assert.Equal(new object[] { track.Title, 2, 9.0 }, new object[] { read.Title, read.Disc, read.Rating });

            // SaveTrack(id, rating) clamps the rating to 0..10, so 12 becomes 10 and -2 becomes 0.
            db.SaveTrack(track.Id, 12);
            Assert.Equal(10, db.GetTrack(track.Id).Rating);
            db.SaveTrack(track.Id, -2);
            Assert.Equal(0, db.GetTrack(track.Id).Rating);

            // UpdateAlbumTrackRating sets every track of that album, clamped the same way, and
            // leaves the other albums' tracks at 5.
            db.UpdateAlbumTrackRating(opera.Id, 7.5);
            Assert.Equal(new[] { 7.5, 7.5 }, db.GetTracksFor(opera.Id).Select(t => t.Rating));
            db.UpdateAlbumTrackRating(opera.Id, 11);
            Assert.Equal(new[] { 10.0, 10.0 }, db.GetTracksFor(opera.Id).Select(t => t.Rating));
            Assert.Equal(5, db.GetTrack(news.Tracks[0].Id).Rating);
        }

        [Fact]
        public void AlbumsAndTracksAreMoved()
        {
            Album album = db.GetAlbum(news.Id);
            // The album is passed by ref, and its ArtistId changes to the new artist.
            db.MoveAlbumToArtist(ref album, miles.Id);
            Assert.Equal(miles.Id, album.ArtistId);
            Assert.Equal(new[] { "Kind of Blue", "News of the World" }, Titles(db.GetAlbumsFor(false, miles.Id)));

            Album from = db.GetAlbum(news.Id);
            Album to = db.GetAlbum(blue.Id);
            // Moving tracks also adds them to the target object's Tracks, which now holds three.
            // The source album is emptied, and GetAlbum then returns an object with a null title
            // for it.
            db.MoveTracksToAlbum(from, to);
            Assert.Equal(3, to.Tracks.Count);
            Assert.Equal(new[] { "Freddie Freeloader", "So What", "We Will Rock You" }, db.GetTracksFor(blue.Id).Select(t => t.Title).OrderBy(t => t));
            Assert.Null(db.GetAlbum(news.Id).Title);
        }

        [Fact]
        public void DeletingCascadesToAlbumsArtistsAndGenres()
        {
            // the last track of an album takes the album with it, the last album its artist
            db.DeleteTrack(news.Tracks[0].Id);
            // Deleting the only track of the one-track album removes that album, which leaves the
            // artist with one album.
            Assert.Equal(new[] { "A Night at the Opera" }, Titles(db.GetAlbumsFor(false, queen.Id)));

            int artistId;
            // Deleting by path returns the removed track and reports its artist's id.
            Track deleted = db.DeleteTrack(opera.Tracks[0].Path, out artistId);
            Assert.Equal(opera.Tracks[0].Id, deleted.Id);
            Assert.Equal(queen.Id, artistId);
            db.DeleteTrack(opera.Tracks[1].Id);
            // When its last album goes, the artist goes too, and so does rock, which is now
            // unused.
            Assert.Equal(new[] { "Miles Davis" }, Names(db.GetArtists(false)));
            Assert.DoesNotContain("Rock", db.GetGenres(false, (bool?)null).Select(g => g.Name));

            Album again = AddAlbum(miles, "Bitches Brew", 1970, jazz, "Pharaoh's Dance");
            // DeleteAlbum with true also deletes the album's tracks. Jazz stays because the
            // artist's other album still uses it.
            db.DeleteAlbum(again.Id, miles.Id, true);
            Assert.False(db.IsTrackInDB(again.Tracks[0].Path));
            Assert.Contains("Jazz", db.GetGenres(false, (bool?)null).Select(g => g.Name));

            // DeleteArtist with true removes the artist's albums and tracks, and jazz goes with
            // them. Pop, which was never on any album, is kept.
            db.DeleteArtist(miles.Id, true);
            Assert.Empty(db.GetArtists(false));
            Assert.Empty(db.GetAllTrackFiles());
            Assert.Equal(new[] { "Pop" }, db.GetGenres(false, (bool?)null).Select(g => g.Name));
        }

        [Fact]
        public void DeletingAGenreTakesItsAlbumsAndTheirOnlyArtists()
        {
            // The artist also gets a rock album, so it still has its jazz album after rock goes.
            Album other = AddAlbum(miles, "Rock Jam", 1971, rock, "Jam");
            // DeleteGenre removes all three rock albums with their tracks, along with the artist
            // left without albums.
            db.DeleteGenre(rock.Id);

            Assert.Equal(new[] { "Jazz", "Pop" }, db.GetGenres(false, (bool?)null).Select(g => g.Name));
            Assert.Equal(new[] { "Miles Davis" }, Names(db.GetArtists(false)));
            Assert.Equal(new[] { "Kind of Blue" }, Titles(db.GetAllAlbums(false)));
            Assert.False(db.IsTrackInDB(other.Tracks[0].Path));
            Assert.Equal(2, db.GetAllTrackFiles().Count);
        }
    }
}
