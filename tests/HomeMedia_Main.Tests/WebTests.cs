/*
 * Tests trailer search and the HtmlUtil web helpers against the server in stubs/. Through
 * IClassFixture, xUnit creates one StandInServer for the class and hands it to the constructor.
 * Its Folder lets the download test compare bytes with the served file.
 */
using System.IO;
using System.Text;
using HomeMedia_Main.Movie_Files.YouTube;
using Xunit;

namespace HomeMedia_Main.Tests
{
    public class WebTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public WebTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void TrailersAreFoundByTitleAndYear()
        {
            // A match needs both title and year. A wrong year, an empty title or a null title
            // still returns a trailer object, only with a null VideoId.
            YoutubeTrailer alien = TrailerSearcher.SearchTrailerFor("Alien", 1979);
            Assert.Equal("st4Al1en79x", alien.VideoId);
            Assert.Equal("Alien (1979) - Official Trailer", alien.Title);

            // A colon, a subtitle and a bracketed part in the title still lead to a trailer.
            YoutubeTrailer starWars = TrailerSearcher.SearchTrailerFor("Star Wars: Episode IV - A New Hope [Remastered]", 1977);
            Assert.Equal("st4SW4hope7", starWars.VideoId);
            Assert.Equal("Star Wars (1977) - Original Trailer", starWars.Title);

            Assert.Equal("st4Fast0009", TrailerSearcher.SearchTrailerFor("Fast & Furious", 2009).VideoId);
            Assert.Null(TrailerSearcher.SearchTrailerFor("Alien", 1986).VideoId);
            Assert.Null(TrailerSearcher.SearchTrailerFor("", 1979).VideoId);
            Assert.Null(TrailerSearcher.SearchTrailerFor(null, 1979).VideoId);
        }

        [Fact]
        public void TheOnlineVersionIsTheNewestOfTheUpdateServer()
        {
            Assert.Equal("1.10.0", HtmlUtil.GetOnlineVersion());
        }

        [Fact]
        public void PagesAreReadByGetPostAndGzip()
        {
            const string url = "http://trailers.example/youtubeTrailer/";
            // A GET with the query in the URL, a POST with the same fields as a body, and the
            // gzip-reading variant all return the same text.
            Assert.Equal("st4Matrix99\nThe Matrix - Trailer HD\n", HtmlUtil.GetPageContent(url + "?title=The%20Matrix&year=1999", Encoding.UTF8));
            Assert.Equal("st4Matrix99\nThe Matrix - Trailer HD\n", HtmlUtil.GetPageContent(url, "title=The+Matrix&year=1999", Encoding.UTF8));
            Assert.Equal("st4Matrix99\nThe Matrix - Trailer HD\n", HtmlUtil.GetPageContentUnGzipped(url + "?title=The%20Matrix&year=1999", Encoding.UTF8));

            // the reply is read in the encoding given
            const string amelie = "st4Amelie01\nAmélie (2001) – Bande-annonce\n";
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            Assert.Equal(amelie, HtmlUtil.GetPageContent(url, "title=Amelie&year=2001", Encoding.UTF8));
            // é is two bytes in UTF-8, C3 A9, so reading the same reply as Latin-1 turns it into
            // two characters; the expected value is built the same way.
            Assert.Equal(latin1.GetString(Encoding.UTF8.GetBytes(amelie)), HtmlUtil.GetPageContent(url, "title=Amelie&year=2001", latin1));

            // A missing page gives an empty string for GET and POST alike, rather than an
            // exception.
            Assert.Equal("", HtmlUtil.GetPageContent("http://trailers.example/missing.html", Encoding.UTF8));
            Assert.Equal("", HtmlUtil.GetPageContent("http://trailers.example/missing.html", "a=b", Encoding.UTF8));
        }

        [Fact]
        public void CoversAreDownloaded()
        {
            using (MemoryStream cover = HtmlUtil.DownloadCover("http://trailers.example/trailers.tsv"))
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(server.Folder, "trailers.tsv")), cover.ToArray());
            }
        }

        [Fact]
        public void UrlsAreEncodedByteForByte()
        {
            // Every byte is percent-encoded, letters included: A gives %41 and a space %20. é is
            // %C3%A9 in UTF-8 but %E9 in Latin-1, and an empty string stays empty.
            Assert.Equal("%41%20%26", HtmlUtil.UrlEncode("A &", Encoding.ASCII));
            Assert.Equal("%43%61%66%C3%A9", HtmlUtil.UrlEncode("Café", Encoding.UTF8));
            Assert.Equal("%43%61%66%E9", HtmlUtil.UrlEncode("Café", Encoding.GetEncoding("ISO-8859-1")));
            Assert.Equal("", HtmlUtil.UrlEncode("", Encoding.UTF8));
        }
    }
}
