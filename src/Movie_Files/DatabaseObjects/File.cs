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
    }
}
