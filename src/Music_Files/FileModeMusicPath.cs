/*
 * Wraps one track file path, which only the constructor sets.
 */
namespace HomeMedia_Main.Music_Files
{
    public class FileModeMusicPath
    {
        public string Path { get; private set; }

        public FileModeMusicPath(string path)
        {
            Path = path;
        }
    }
}
