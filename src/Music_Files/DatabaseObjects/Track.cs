/*
 * Carries one track row: title, file path, number, disc, duration, rating and owning album id. Two
 * tracks are equal when their ids are equal, whatever their other fields hold. The hash follows
 * the id, so hashed collections agree with Equals.
 */
namespace HomeMedia_Main.Music_Files.DatabaseObjects
{
    public class Track
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Path { get; set; }

        public int Number { get; set; }

        public int Disc { get; set; }

        public int Duration { get; set; }

        public double Rating { get; set; }

        public int AlbumId { get; set; }

        public Track(int id, string title, string path)
        {
            Id = id;
            Title = title;
            Path = path;
        }

        #region Object Overrides

        /// <summary>
        /// Unstored tracks built with id -1 all compare equal to one another. Null or any other
        /// type gives false.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is Track)
            {
                return ((Track)other).Id == Id;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        #endregion
    }
}
