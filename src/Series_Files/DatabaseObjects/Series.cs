/*
 * Holds one series: its local and online ids, title, plot, watched flag, count, banner, poster and
 * backdrop paths, and its seasons. Seasons is an ObservableCollection that raises change
 * notifications. The constructor sets only the id, title and seasons.
 */
using System.Collections.ObjectModel;

namespace HomeMedia_Main.Series_Files.DatabaseObjects
{
    public class Series
    {
        public int Id { get; set; }

        public int OnlineId { get; set; }

        public string Title { get; set; }

        public string Plot { get; set; }

        public bool Watched { get; set; }

        public int Count { get; set; }

        public ObservableCollection<Season> Seasons { get; set; }

        public string BannerPath { get; set; }

        public string PosterPath { get; set; }

        public string BackdropPath { get; set; }

        public Series(int id, string title, ObservableCollection<Season> seasons)
        {
            Id = id;
            Title = title;
            Seasons = seasons;
        }
    }
}
