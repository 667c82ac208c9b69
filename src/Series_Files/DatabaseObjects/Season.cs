/*
 * Holds one season: its local and online ids, number, watched flag, count, poster path, series
 * link and episodes. Episodes is an ObservableCollection, which raises change notifications on
 * adds and removals. The constructor sets only the id, number and episodes.
 */
using System.Collections.ObjectModel;

namespace HomeMedia_Main.Series_Files.DatabaseObjects
{
    public class Season
    {
        public int Id { get; set; }

        public int OnlineId { get; set; }

        public int Number { get; set; }

        public bool Watched { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// The online id of the series of this season
        /// </summary>
        public int SeriesId { get; set; }

        public ObservableCollection<Episode> Episodes { get; set; }

        public string PosterPath { get; set; }

        public Season(int id, int number, ObservableCollection<Episode> episodes)
        {
            Id = id;
            Number = number;
            Episodes = episodes;
        }
    }
}
