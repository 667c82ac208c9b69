namespace HomeMedia_Main.Movie_Files
{
    public enum PersonRole
    {
        Director,
        Actor
    }
}
