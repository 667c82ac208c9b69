/*
 * Holds a movie file's id and path; equality and hashing use only the id, so new File(-1, "a")
 * equals new File(-1, "b").
 */
namespace HomeMedia_Main.Movie_Files.DatabaseObjects
{
    public class File
    {
        public int Id { get; set; }

        public string Path { get; set; }

        public File(int id, string path)
        {
            Id = id;
            Path = path;
        }

        #region Object Overrides

        public override bool Equals(object other)
        {
            if (other is File)
            {
                return ((File)other).Id == Id;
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
