using System.Text;

namespace CalmeVel
{
    /// <summary>
    /// Case folding and letter tests for module text. Each Database holds one instance in
    /// ClassDBFontsMap; the static members serve where no database is at hand.
    /// </summary>
    public class DBFontsMap
    {
        public static char ToLocalLower(char c)
        {
            return char.ToLower(c);
        }

        /// <summary>
        /// Lowercases the builder in place.
        /// </summary>
        public static void ToLocalLower(StringBuilder SB)
        {
            for (int I = 0; I < SB.Length; I++)
            {
                SB[I] = ToLocalLower(SB[I]);
            }
        }

        public void ToLower(StringBuilder SB)
        {
            ToLocalLower(SB);
        }

        /// <summary>
        /// True when the builder is not empty and every character is a letter.
        /// </summary>
        public bool IsAlpha(StringBuilder SB)
        {
            for (int I = 0; I < SB.Length; I++)
            {
                if (!char.IsLetter(SB[I]))
                {
                    return false;
                }
            }
            return SB.Length > 0;
        }
    }
}
