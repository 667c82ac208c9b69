/*
 * Carries one album row: its id, title, year and genre, its owning artist by id and name, a Count
 * from counting queries, a cover path and its tracks. The parameterless constructor leaves Tracks
 * null, and the other sets only the id, title and tracks.
 */
using System.Collections.ObjectModel;
using HomeMedia_Main.Common_Files.DatabaseObjects;

namespace HomeMedia_Main.Music_Files.DatabaseObjects
{
    public class Album
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public int Year { get; set; }

        public Genre Genre { get; set; }

        public int ArtistId { get; set; }

        public string ArtistName { get; set; }

        public int Count { get; set; }

        public string CoverPath { get; set; }

        public ObservableCollection<Track> Tracks { get; set; }

        public Album()
        {
        }

        public Album(int id, string title, ObservableCollection<Track> tracks)
        {
            Id = id;
            Title = title;
            Tracks = tracks;
        }
    }
}
