/*
 * Holds a language's database id and name, plus a Count that query results fill; the constructor
 * leaves Count at zero.
 */
namespace HomeMedia_Main.Common_Files.DatabaseObjects
{
    public class Language
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }

        public Language(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
