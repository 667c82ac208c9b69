/*
 * Holds a person's id, name and count, plus a role enum of director or actor. Equality and hashing
 * go by Id alone, so Name and Count play no part.
 */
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

        #region Object Overrides

        public override bool Equals(object other)
        {
            if (other is Person)
            {
                return ((Person)other).Id == Id;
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
