namespace HomeMedia_Main.Movie_Files
{
    public enum PersonRole
    {
        Director,
        Actor
    }

    public class Person
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }

        public Person(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
