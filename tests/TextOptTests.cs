/*
 * Writes word-cache files in the layout described at CacheFile and checks that DBTextOpt looks
 * words up both by text and by key, in the narrow and the wide layout. The lookups give -1 or null
 * for anything not in the cache. The static helpers that turn typed marks into typographic
 * characters and map them back are tested too.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CalmeVel;
using Xunit;

namespace Tests
{
    public class TextOptTests
    {
        // A cache file: Count, 896 keys, 896 case bytes, then 896 strings of StringSize bytes
        // (a length byte and the characters), all little-endian.
        static string CacheFile(int StringSize, bool Unicode, int[] Keys, bool[] Cases, string[] Words)
        {
            // Slots for all 896 words are written even when fewer are used; with StringSize 10 the
            // file is 4 + 4480 + 8960 = 13444 bytes.
            byte[] Data = new byte[4 + 896 * 5 + 896 * StringSize];
            BitConverter.GetBytes(Words.Length).CopyTo(Data, 0);
            for (int I = 0; I < Words.Length; I++)
            {
                BitConverter.GetBytes(Keys[I]).CopyTo(Data, 4 + I * 4);
                Data[4 + 896 * 4 + I] = (byte)(Cases[I] ? 1 : 0);
                // The length byte counts bytes, not characters, so a 5-character UTF-16 word
                // records 10.
                byte[] Text = Unicode ? Encoding.Unicode.GetBytes(Words[I]) : Encoding.ASCII.GetBytes(Words[I]);
                // A word must fit in StringSize - 1 bytes: "wonderful" takes 9 of 10, and with 19
                // a UTF-16 word may have up to 9 characters.
                Data[4 + 896 * 5 + I * StringSize] = (byte)Text.Length;
                Text.CopyTo(Data, 4 + 896 * 5 + I * StringSize + 1);
            }
            string Path = System.IO.Path.GetTempFileName();
            File.WriteAllBytes(Path, Data);
            return Path;
        }

        [Fact]
        public void BothCacheLayoutsLoadAndAreLookedUpBothWays()
        {
            string Ansi = CacheFile(10, false, new[] { 200, 201, 202 }, new[] { false, true, false }, new[] { "and", "god", "wonderful" });
            string Wide = CacheFile(19, true, new[] { 300, 301 }, new[] { true, false }, new[] { "agape", "λόγος" });
            // These two sizes pin down the narrow and wide layouts: 896 * 19 = 17024 string bytes
            // give 21508 bytes in all.
            Assert.Equal(13444, new FileInfo(Ansi).Length);
            Assert.Equal(21508, new FileInfo(Wide).Length);
            foreach (DBTextOpt Cache in new[] { new DBTextOpt(Ansi), new DBTextOpt(Wide) })
            {
                bool Case;
                // Misses: an unknown word gives -1, and an unknown key gives null with the case
                // flag false.
                Assert.Equal(-1, Cache.LookupTokenInTextOptCache(new StringBuilder("zzz")));
                Assert.Null(Cache.LookupTokenIdInTextOptCache(999, out Case));
                Assert.False(Case);
            }
            DBTextOpt Words = new DBTextOpt(Ansi);
            bool GodCase;
            Assert.Equal(new[] { 200, 201, 202 }, new[] { "and", "god", "wonderful" }.Select(W => Words.LookupTokenInTextOptCache(new StringBuilder(W))));
            // The case flag comes from the case byte written for that word.
            Assert.Equal("god", Words.LookupTokenIdInTextOptCache(201, out GodCase));
            Assert.True(GodCase);
            DBTextOpt Greek = new DBTextOpt(Wide);
            bool LogosCase;
            Assert.Equal(301, Greek.LookupTokenInTextOptCache(new StringBuilder("λόγος")));
            Assert.Equal("λόγος", Greek.LookupTokenIdInTextOptCache(301, out LogosCase));
            Assert.False(LogosCase);
            // A cache whose count is 0 finds nothing.
            Assert.Equal(-1, new DBTextOpt(CacheFile(10, false, new int[0], new bool[0], new string[0])).LookupTokenInTextOptCache(new StringBuilder("and")));
        }

        [Fact]
        public void ConvertToWindowsToken_TurnsTypingIntoTypography()
        {
            // Paired backquotes and apostrophes become curly quotes, "--" and "-" become two kinds
            // of dash, "..." becomes an ellipsis, and the bracket and backslash codes become the
            // characters shown.
            Assert.Equal("x “quoted” — dash – and \uFF49 code … ‘a’ ｔitalicｔ", DBTextOpt.ConvertToWindowsToken("x ``quoted'' -- dash - and \\= code ... `a' [italic]", TNoteType.Vsn));
            // Italics are marked for Bible text only; position 1 is never changed.
            Assert.Equal("a-[b]", DBTextOpt.ConvertToWindowsToken("a-[b]", TNoteType.Nts));
            // A footnote marker in position 0 grows, and position 1 is still given back.
            Assert.Equal("\uFF56{ab}\uFF56", DBTextOpt.ConvertToWindowsToken("{ab}", TNoteType.Nts));
            // Only the \& code is replaced; the \x sequence and the trailing backslash are left as
            // they are.
            Assert.Equal("\uFF47b\\xc\\", DBTextOpt.BTFormatCodes(new StringBuilder("\\&b\\xc\\")).ToString());
        }

        [Fact]
        public void MapAnsiToAscii_MapsTypographicCharactersBack()
        {
            // Each dash maps to a hyphen and each curly single quote to an apostrophe, while plain
            // letters pass through unchanged.
            Assert.Equal("-'-'a", new string("–’—‘a".Select(DBTextOpt.MapAnsiToAsciiForSwitchStatement).ToArray()));
        }
    }
}
