/*
 * Checks the string, number and binary helpers of Common by calling them on small literal inputs
 * and comparing the results, so each assertion records a rule the module code depends on. Most
 * tests work on StringBuilder arguments and expect the builder to be changed in place.
 * NoteFileAndPathNames calls Modules.Registry() first and builds its expected paths from the
 * folder it returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CalmeVel;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        static string[] Tokens(string S)
        {
            // Asks for six tokens, one more than the longest test line has, so a token past the
            // end can be checked to be empty.
            return Enumerable.Range(0, 6).Select(I => Common.Token(S, I)).ToArray();
        }

        [Fact]
        public void Tokens_AreSplitOnSeparatorsWithQuotedRunsWhole()
        {
            string[] Expected = { "1", "KJV", "King James", "/path", "True", "" };
            Assert.Equal(Expected, Tokens("1 KJV \"King James\" /path True"));
            StringBuilder Token = new StringBuilder();
            StringBuilder Line = new StringBuilder("1 KJV \"King James\" /path True");
            // The StringBuilder overload fills a caller's builder, which is reused for every
            // index, and must give the same tokens as the string overload.
            Assert.Equal(Expected, Enumerable.Range(0, 6).Select(I => { Common.Token(Line, I, Token); return Token.ToString(); }));
            // A separator after a separator is not skipped, and a display line ends the tokens.
            Assert.Equal(new[] { "1", "KJV", "12", "", "", "" }, Tokens("1 KJV 12"));
            // The test expects comma, carriage return and blank to separate tokens here, with "d"
            // never returned.
            Assert.Equal(new[] { "a", "b", "c", "", "", "" }, Tokens("a,,b\r c\uFF47d"));
        }

        [Fact]
        public void ComparesPadWithBlanksAndIgnoreCaseWhereTheyShould()
        {
            // The shorter side is compared as if padded with blanks, so "ab" equals "ab  " but
            // sorts before "abc".
            Assert.Equal(0, Common.Compare(new StringBuilder("ab"), "ab  "));
            Assert.True(Common.Compare(new StringBuilder("ab"), "abc") < 0);
            Assert.Equal(0, Common.Compare(new StringBuilder("xaby"), 1, "ab"));
            Assert.Equal(0, Common.CompareText(new StringBuilder("KJV"), new StringBuilder("kjv")));
            Assert.True(Common.CompareModuleAbr("Kjv", "KJV"));
            // Compares three characters from position 0, "Kjv", against "kJV", ignoring case.
            Assert.Equal(0, Common.CompareModuleAbr(new StringBuilder("Kjv 10"), 0, 3, new StringBuilder("kJV")));
            // '?' matches any character only in the first argument, so swapping the arguments
            // gives a mismatch.
            Assert.Equal(0, Common.AnyCharacterCompare(new StringBuilder("a?c"), new StringBuilder("abc")));
            Assert.NotEqual(0, Common.AnyCharacterCompare(new StringBuilder("abc"), new StringBuilder("a?c")));
        }

        [Fact]
        public void Pos_FindsCharactersAndStrings()
        {
            StringBuilder SB = new StringBuilder("hello world");
            Assert.Equal(4, Common.Pos('o', SB));
            // The search starts at index 5, which skips the "o" at 4 and finds the one at 7.
            Assert.Equal(7, Common.Pos('o', SB, 5));
            Assert.Equal(-1, Common.Pos('z', SB));
            Assert.Equal(6, Common.Pos("wor", SB));
            Assert.Equal(-1, Common.Pos("word", SB));
            Assert.Equal(2, Common.Pos(new StringBuilder("llo"), SB));
        }

        [Fact]
        public void EditsChangeTheBuilderInPlace()
        {
            StringBuilder SB = new StringBuilder("hello");
            // Replaces three characters from index 1, "ell", with "EY".
            Common.Replace(SB, 1, 3, "EY");
            Assert.Equal("hEYo", SB.ToString());
            // A count of 9 runs past the end, and only the "o" up to the end is replaced.
            Common.Replace(SB, 3, 9, new StringBuilder("!"));
            Assert.Equal("hEY!", SB.ToString());
            SB = new StringBuilder("a-b-c");
            Common.ReplaceString(SB, "-", "--");
            Assert.Equal("a--b--c", SB.ToString());
            // Each character of the third argument is replaced by the one at the same place in the
            // second, so "-" becomes "_".
            Common.Translate(SB, ":_", ".-");
            Assert.Equal("a__b__c", SB.ToString());
            // The two character sets differ in length, which is expected to throw.
            Assert.Throws<Exception>(() => Common.Translate(SB, "ab", "a"));
            SB = new StringBuilder("a   b  c");
            Common.DeleteRunsOfBlanks(SB);
            Assert.Equal("a b c", SB.ToString());
            Assert.Equal("x y", Common.Trim(new StringBuilder(" \t x y \n")).ToString());
            Assert.Equal("cba", Common.ReverseString("abc"));
        }

        [Fact]
        public void TrimPositions_StayInsideTheirRange()
        {
            StringBuilder SB = new StringBuilder("   x  ");
            Assert.Equal(3, Common.TrimStartPos(SB, 0, 6));
            // A range of blanks only gives its start for TrimStartPos and its last position for
            // TrimEndPos: (4,2) covers 4 and 5, giving 4 and 5.
            Assert.Equal(0, Common.TrimStartPos(SB, 0, 3));
            Assert.Equal(4, Common.TrimStartPos(SB, 4, 2));
            Assert.Equal(3, Common.TrimEndPos(SB, 0, 6));
            Assert.Equal(5, Common.TrimEndPos(SB, 4, 2));
        }

        [Fact]
        public void Numbers_AreReadAndWritten()
        {
            Assert.True(Common.IsNumber("042"));
            Assert.False(Common.IsNumber(new StringBuilder("")));
            Assert.False(Common.IsNumber("-4"));
            Assert.Equal(1234, Common.ToInt(new StringBuilder("x1234"), 1, 4));
            // ToIntDef accepts a leading minus but returns the default, 99, when a minus comes
            // after a digit.
            Assert.Equal(-12, Common.ToIntDef(new StringBuilder("-12"), 0, 3, 99));
            Assert.Equal(99, Common.ToIntDef(new StringBuilder("1-2"), 0, 3, 99));
            Assert.Throws<Exception>(() => Common.ToInt(new StringBuilder("12a")));
            Assert.Throws<Exception>(() => Common.ToInt("1a2"));
            // Each number is followed by a blank after the prefix, and FromString reads that form
            // back.
            StringBuilder List = Common.ToString("V ", new[] { 2, 5, 7 });
            Assert.Equal("V 2 5 7 ", List.ToString());
            Assert.Equal(new[] { 2, 5, 7 }, Common.FromString("V ", List));
            Assert.Equal(14, Common.SumIntArray(new[] { 2, 5, 7 }));
        }

        [Fact]
        public unsafe void BinaryValues_AreLittleEndian()
        {
            byte[] Bytes = { 0x01, 0x02, 0x03, 0x84, 3, (byte)'a', (byte)'b', (byte)'c', 0xFF, 4, 0x41, 0x00, 0xBB, 0x03 };
            fixed (byte* p = Bytes)
            {
                // Values are read low byte first: 0x01 then 0x02 gives 0x0201, and four bytes with
                // a high bit set give a negative int.
                Assert.Equal(0x0201, Common.ToUInt16(p));
                Assert.Equal(0x030201, Common.ToInt24(p));
                Assert.Equal(unchecked((int)0x84030201), Common.ToInt32(p));
                Assert.Equal('A', Common.ToChar(p + 10));
                // The byte at p + 4 is the length, 3, of the characters that follow it.
                Assert.Equal("abc", Common.PascalStringToString(p + 4));
                Assert.Equal(0xFF, Bytes[8]);
                Assert.Equal("Aλ", Common.PascalUnicodeStringToString(p + 9));
            }
        }

        [Fact]
        public void NoteFileAndPathNames()
        {
            // The letter is followed by the number padded with zeros to five digits.
            Assert.Equal("N00042", Common.MakeNoteFileNameString('N', 42));
            string Dir = Modules.Registry();
            // The test expects the abbreviation in capitals with "06" appended for "nts", the
            // plain folder for "KJV" and an empty path for "NONE".
            Assert.Equal(Path.Combine(Dir, "NTS") + "06", Common.MakeNotePathName("nts", 7500).ToString());
            Assert.Equal(Path.Combine(Dir, "KJV"), Common.MakeNotePathName("KJV", 7500).ToString());
            Assert.Equal("", Common.MakeNotePathName("NONE", 7500).ToString());
            Assert.Equal(Path.Combine(Path.Combine("data", "Unlock"), "KJV"), Common.GetLockedDBPath("data", "KJV"));
        }

        [Fact]
        public void NoteLines_StartAfterTheSkipMarker()
        {
            StringBuilder Text = new StringBuilder("\uFF4Eab\uFF47cd\uFF47");
            Assert.Equal(2, Common.LineCount(Text));
            Assert.Equal(new[] { 1, 4 }, Common.Lines(Text));
        }

        [Fact]
        public void LookupWord_FindsAWordInAListOrThroughAnIterator()
        {
            string[] Words = { "alpha", "beta", "gamma" };
            Assert.Equal(1, Common.LookupWord("beta", Words));
            Assert.Equal(2, Common.LookupWord(new StringBuilder("gamma"), Words));
            // The iterator form stops at the first null and gives -1 when no word matched.
            Assert.Equal(-1, Common.LookupWord(new StringBuilder("delta"), I => I < Words.Length ? Words[I] : null));
            Assert.Equal(1, Common.LookupWord(new StringBuilder("beta"), I => I < Words.Length ? Words[I] : null));
            // Only the first three characters, "gam", are compared, which matches "gamma" at index
            // 2.
            Assert.Equal(2, Common.LookupWordPrefix(new StringBuilder("gamut"), 3, Words));
            Assert.Equal(0, Common.LookupWordPrefix(new StringBuilder("alps"), 2, I => I < Words.Length ? Words[I] : null));
        }
    }
}
