/*
 * Holds a year value and a Count that counting queries fill; the constructor leaves Count at zero.
 */
namespace HomeMedia_Main.Music_Files.DatabaseObjects
{
    public class Year
    {
        public int Value { get; set; }

        public int Count { get; set; }

        public Year(int year)
        {
            Value = year;
        }
    }
}
