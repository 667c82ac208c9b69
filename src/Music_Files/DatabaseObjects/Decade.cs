/*
 * Pairs the first year of a decade, such as 1970 for an album from 1975, with a count of items.
 */
namespace HomeMedia_Main.Music_Files.DatabaseObjects
{
    public class Decade
    {
        public int Start { get; set; }

        public int Count { get; set; }

        public Decade(int start, int count)
        {
            Start = start;
            Count = count;
        }
    }
}
