/*
 * Carries one artist row with its albums, a Count from counting queries, and poster and backdrop
 * paths. The constructor sets only the id, name and albums, so the paths start null and Count
 * starts at zero.
 */
using System.Collections.ObjectModel;

namespace HomeMedia_Main.Music_Files.DatabaseObjects
{
    public class Artist
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public ObservableCollection<Album> Albums { get; set; }

        public int Count { get; set; }

        public string PosterPath { get; set; }

        public string BackdropPath { get; set; }

        public Artist(int id, string name, ObservableCollection<Album> albums)
        {
            Id = id;
            Name = name;
            Albums = albums;
        }
    }
}
