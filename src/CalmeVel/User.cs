namespace CalmeVel
{
    /// <summary>
    /// The user's default modules, by abbreviation. The program sets them; they are empty until
    /// then.
    /// </summary>
    public static class User
    {
        public static string DefaultVersion = G.EmptyString;
        public static string DefaultGreekLexicon = G.EmptyString;
        public static string DefaultHebrewLexicon = G.EmptyString;
    }
}
