/*
 * Looks up a YouTube trailer by title and year from a web service that answers in plain text. The
 * first line of the reply is the video id, the second is the title, and anything after that is
 * ignored. A null or empty reply leaves both properties null.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace HomeMedia_Main.Movie_Files.YouTube
{
    public class TrailerSearcher
    {
        /// <summary>
        /// Strips #, -, ., :, parentheses, underscores, brackets and bracketed text. For example,
        /// Alien: [HD] becomes Alien followed by a space.
        /// </summary>
        protected static string REPLACE_PATTERN = @"(#|-|\.|:|\(|\)|(\[.*?\])|\[|\]|_)*";

        public static YoutubeTrailer SearchTrailerFor(string title, int year)
        {
            YoutubeTrailer trailer = new YoutubeTrailer();
            if (!String.IsNullOrEmpty(title))
            {
                title = Regex.Replace(title, REPLACE_PATTERN, "");
                title = Uri.EscapeDataString(title);
            }
            string url = String.Format(@"http://trailers.example/youtubeTrailer/?title={0}&year={1}", title, year);
            string content = HtmlUtil.GetPageContent(url, Encoding.UTF8);
            if (content == null)
            {
                content = string.Empty;
            }
            using (StringReader sr = new StringReader(content))
            {
                string line;
                int lineNr = 0;
                while ((line = sr.ReadLine()) != null)
                {
                    if (lineNr == 0)
                    {
                        trailer.VideoId = line;
                    }
                    else if (lineNr == 1)
                    {
                        trailer.Title = line;
                        break;
                    }
                    lineNr++;
                }
            }
            return trailer;
        }
    }
}
