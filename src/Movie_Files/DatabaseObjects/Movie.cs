/*
 * Carries one movie's details: title, tagline, plot, rating, year, runtime, watched flag, genre
 * and language ids, certification, update time, cover and backdrop paths, and lists of files,
 * directors and actors. The constructor sets only the id, the title and the three lists. Every
 * other property keeps its default until assigned, as the example does for GenreId and LangId.
 */
using System;
using System.Collections.Generic;

namespace HomeMedia_Main.Movie_Files.DatabaseObjects
{
    public class Movie
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Tagline { get; set; }

        public string Plot { get; set; }

        public double Rating { get; set; }

        public int Year { get; set; }

        public int Runtime { get; set; }

        public bool Watched { get; set; }

        public int GenreId { get; set; }

        public string Type { get; set; }

        public int LangId { get; set; }

        public string Certification { get; set; }

        public DateTime UpdatedOn { get; set; }

        public string CoverPath { get; set; }

        public string BackdropPath { get; set; }

        public List<File> Files { get; set; }

        public List<Person> Director { get; set; }

        public List<Person> Actors { get; set; }

        public Movie(int id, string title, List<File> files, List<Person> director, List<Person> actors)
        {
            Id = id;
            Title = title;
            Files = files;
            Director = director;
            Actors = actors;
        }
    }
}
