/*
 * Holds one series episode: its local and online ids, title, number, file path, plot, watched flag
 * and banner path, plus its season link in SeasonId. The constructor fills only the id, title,
 * number and path; the rest stay at their defaults until set.
 */
namespace HomeMedia_Main.Series_Files.DatabaseObjects
{
    public class Episode
    {
        public int Id { get; set; }

        public int OnlineId { get; set; }

        public string Title { get; set; }

        public int Number { get; set; }

        public string Path { get; set; }

        public string Plot { get; set; }

        public bool Watched { get; set; }

        /// <summary>
        /// The online id of the season of this episode
        /// </summary>
        public int SeasonId { get; set; }

        public string BannerPath { get; set; }

        public Episode(int id, string title, int number, string path)
        {
            Id = id;
            Title = title;
            Number = number;
            Path = path;
        }
    }
}
