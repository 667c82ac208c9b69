/*
 * Holds the video id and title that TrailerSearcher reads from its reply.
 */
namespace HomeMedia_Main.Movie_Files.YouTube
{
    public class YoutubeTrailer
    {
        public string VideoId { get; set; }

        public string Title { get; set; }
    }
}
