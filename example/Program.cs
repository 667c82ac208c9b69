/*
 * Turns a movie file path into a title, then saves that path as a movie with one director, one
 * actor and the Science Fiction genre unless the database already reports the file. It then prints
 * each movie GetMovies returns, with its genre, files, directors and actors.
 */
using System;
using System.Collections.Generic;
using HomeMedia_Main.Common_Files.DatabaseObjects;
using HomeMedia_Main.Movie_Files;
using HomeMedia_Main.Movie_Files.DatabaseObjects;
using File = HomeMedia_Main.Movie_Files.DatabaseObjects.File;

namespace HomeMedia_Example
{
    /// <summary>
    /// Saves a movie in the movie database as the HomeMedia programs do, then lists the stored movies.
    /// Arguments: [file path] [director] [actor]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Arguments are read by position, so giving only a path keeps the default director and
            // actor.
            string path = args.Length > 0 ? args[0] : "/media/Movies/the.matrix.1999.720p.mkv";
            string director = args.Length > 1 ? args[1] : "Lana Wachowski";
            string actor = args.Length > 2 ? args[2] : "Keanu Reeves";

            // The title comes from the file name, as the folder scan finds it
            FileModeMoviePath moviePath = new FileModeMoviePath(path);
            moviePath.Parse();
            // If parsing fails, the raw path becomes the title, so the movie is still saved under
            // a less readable name.
            string title = moviePath.HasParseFailed ? path : moviePath.ParsedMovieTitle;
            Console.WriteLine("Parsed '{0}' as '{1}'", path, title);

            MovieDatabase database = new MovieDatabase();
            database.Connect();
            // Every later call needs the open database, so the program stops here.
            if (!database.IsConnected)
            {
                Console.WriteLine("The movie database could not be opened; see info/error.log");
                return;
            }

            // When this check succeeds, the save is skipped and the run only lists what is stored.
            if (database.IsFileInDB(new File(-1, path)))
            {
                Console.WriteLine("'{0}' is already in the database", path);
            }
            else
            {
                Genre genre = database.AddGenre(new Genre(-1, "Science Fiction"));
                Movie movie = new Movie(-1, title, new List<File>(), new List<Person>(), new List<Person>())
                {
                    GenreId = genre.Id,
                    LangId = database.GetDefaultLanguageId()
                };
                // Assigning SaveMovie's result back to movie is what supplies the Id printed
                // below; every object passed in carries id -1.
                movie = database.SaveMovie(movie, new List<File> { new File(-1, path) },
                    new List<Person> { new Person(-1, director) }, new List<Person> { new Person(-1, actor) }, null, null);
                Console.WriteLine("Saved '{0}' with id {1}", movie.Title, movie.Id);
            }

            Console.WriteLine("Movies in the database:");
            foreach (Movie movie in database.GetMovies())
            {
                // GetGenre is called once for each listed movie to turn its GenreId into a name.
                Console.WriteLine("  {0} (genre: {1})", movie.Title, database.GetGenre(movie.GenreId).Name);
                foreach (File file in movie.Files)
                {
                    Console.WriteLine("    file:     {0}", file.Path);
                }
                foreach (Person person in movie.Director)
                {
                    Console.WriteLine("    director: {0}", person.Name);
                }
                foreach (Person person in movie.Actors)
                {
                    Console.WriteLine("    actor:    {0}", person.Name);
                }
            }

            database.Disconnect();
        }
    }
}
