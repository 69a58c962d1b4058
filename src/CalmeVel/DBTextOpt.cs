using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;  // required to use [StructLayout()]

namespace CalmeVel
{
	// Object that supports loading the search engine for the crosswire libraries:
	public partial class DBTextOpt : BaseClass		// TextOptFetching
	{
        // Constants used for range checking id tokens:
        private const int ArrayBase = 128;
        private const int ArrayMembers = 896;

        // Constants defining the maximum number of significant characters in a key:
        private const int HotTokenSize = 10;
        private const int HotTokenSizeU = 19;

        // This is the hard wired CHAR used to indicate case sensitivity:
        public const char Quote = '\'';

        // ANSI CHAR constants used to convert CROSSWIRE STRINGS to Windows
        //  compatible STRINGS:
        private const char AsciiClosingQuote = '\'';
        private const char Ascii2ClosingQuote = '\u0091';
        private const char AsciiOpeningQuote = '`';
        private const char Ascii2OpeningQuote = '\u0092';
        public const char AsciiDash = '-';
        private const char Ascii2Dash = '\u0096';
        private const char AsciiParaGraphMarker = (char)20;
        private const char AsciiItalicOn = '[';
        private const char AsciiItalicOff = ']';

        private const char AnsiOpeningQuote = '‘';
        public const char AnsiClosingQuote = '’';
        public const char AnsiOpeningDoubleQuoteChar = '“';
        public const char AnsiDash = '–';	// En dash
        public const char AnsiLongDashChar = '—';
        private const char AnsiParaGraphMarker = '¶';
        private const char AnsiItalicOn = 'ｔ';
        private const char AnsiItalicOff = 'ｔ';

        /// <summary>
        /// Key, CaseTable and Words are parallel arrays indexed by the same slot. Words is kept
        /// sorted to support the binary search.
        /// </summary>
        private int[] Key;
        private bool[] CaseTable;
        private string[] Words;

        // Strings used to convert ASCII encoded character
        //  sequences into Microsoft ANSI equivalents:
        private static readonly string AsciiDitto = "...";
        private static readonly string AsciiOpeningDoubleQuote = "``";
        private static readonly string Ascii2OpeningDoubleQuote = "\u0093";
        private static readonly string AsciiClosingDoubleQuote = "''";
        private static readonly string Ascii2ClosingDoubleQuote = "\u0094";
        private static readonly string AsciiLongDash = "--";
        private static readonly string AsciiSmallFontOn = "<<";
        private static readonly string AsciiSmallFontOff = ">>";
        private static readonly string AsciiFootnoteBeginMarker = char.ToString('{');
        private static readonly string AsciiFootnoteEndMarker = char.ToString('}');

        private static readonly string AnsiDitto = "…";
        private static readonly string AnsiOpeningDoubleQuote = "“";
        private static readonly string AnsiClosingDoubleQuote = "”";
        public static readonly string AnsiLongDash = "—";
        private static readonly string AnsiSmallFontOn = char.ToString('ｏ');
        private static readonly string AnsiSmallFontOff = char.ToString('ｏ');
        private static readonly string AnsiFootnoteBeginMarker = char.ToString('ｖ') + char.ToString('{');
        private static readonly string AnsiFootnoteEndMarker = char.ToString('}') + char.ToString('ｖ');

        public static readonly string[] AnsiCharStrings = { AnsiDitto, char.ToString(AnsiOpeningQuote), char.ToString(AnsiClosingQuote), AnsiOpeningDoubleQuote, AnsiClosingDoubleQuote, char.ToString(AnsiDash), AnsiLongDash };
        public static readonly char[] AnsiChars = { AnsiDitto[0], AnsiOpeningQuote, AnsiClosingQuote, AnsiOpeningDoubleQuote[0], AnsiClosingDoubleQuote[0], AnsiDash, AnsiLongDash[0] };

        // There seems to be some memory sharing problem with this class so we
        //  incurr and extra run time copy by returning a copy of the text:
        static private StringBuilder _Token = new StringBuilder(32);

        /// <summary>
        /// This uses the shared static buffer _Token, so calls must not overlap. If no replacement
        /// changed anything, the caller's own string instance is returned and no new string is
        /// allocated.
        /// </summary>
        public static string ConvertToWindowsToken(string Token, TNoteType NoteType)
        {
            _Token.Length = 0;
            _Token.Append(Token);
            DBTextOpt.ConvertToWindowsToken(_Token, NoteType);
            if (Common.Compare(_Token, Token) == 0)
            // Nothing done so return original string without new huge alloc:
            {
                return Token;
            }
            else
            {
                return _Token.ToString();
            }
        }

        public static void ConvertToWindowsToken(StringBuilder Token, TNoteType NoteType)
        {
            char Save;

            // Position 1 is masked with '*' so that no replacement below can match or change it.
            // The original character is put back at the end, where the mask then stands: a
            // footnote marker at position 0 grows by one character and moves it. The token must
            // hold at least two characters.
            Save = Token[1];
            Token[1] = '*';

            // Alternate code-page characters are first folded back to their plain ASCII forms, so
            // a single set of ASCII-to-typographic rules handles both spellings.
            Common.ReplaceString(Token, Ascii2Dash, AsciiDash);
            // Backslash codes are replaced before quotes and dashes are converted. This way "\-"
            // becomes a code character and is never picked up as a dash.
            Token = BTFormatCodes(Token);
            // "--" must become a long dash before the single dash rule further down runs.
            // Otherwise "--" would turn into two en dashes.
            Common.ReplaceString(Token, AsciiLongDash, AnsiLongDash);
            Common.ReplaceString(Token, Ascii2ClosingDoubleQuote, AsciiClosingDoubleQuote);
            Common.ReplaceString(Token, Ascii2OpeningDoubleQuote, AsciiOpeningDoubleQuote);
            Common.ReplaceString(Token, Ascii2ClosingQuote, AsciiClosingQuote);
            Common.ReplaceString(Token, Ascii2OpeningQuote, AsciiOpeningQuote);
            // Double quotes are converted before single ones. Otherwise "''" would become two
            // closing single quotes.
            Common.ReplaceString(Token, AsciiOpeningDoubleQuote, AnsiOpeningDoubleQuote);
            Common.ReplaceString(Token, AsciiOpeningQuote, AnsiOpeningQuote);
            Common.ReplaceString(Token, AsciiClosingDoubleQuote, AnsiClosingDoubleQuote);
            Common.ReplaceString(Token, AsciiClosingQuote, AnsiClosingQuote);
            // Italic and small-font markers are only converted for Vsn notes. In other note types
            // '[', ']', "<<" and ">>" stay as literal text.
            if (NoteType == TNoteType.Vsn)
            {
                Common.ReplaceString(Token, AsciiItalicOn, AnsiItalicOn);
                Common.ReplaceString(Token, AsciiItalicOff, AnsiItalicOff);
                Common.ReplaceString(Token, AsciiSmallFontOn, AnsiSmallFontOn);
                Common.ReplaceString(Token, AsciiSmallFontOff, AnsiSmallFontOff);
            }
            // "..." is converted after the quote rules and before the dash rule. None of those
            // rules touch '.', so the result is the same either way.
            Common.ReplaceString(Token, AsciiDitto, AnsiDitto);
            Common.ReplaceString(Token, AsciiDash, AnsiDash);

            // "{" becomes "ｖ{" and "}" becomes "}ｖ". Text that already contained "{ｑ" / "ｑ}" is
            // then reordered to "ｑ{" / "}ｑ" by the block below.
            Common.ReplaceString(Token, AsciiFootnoteBeginMarker, AnsiFootnoteBeginMarker);
            Common.ReplaceString(Token, AsciiFootnoteEndMarker, AnsiFootnoteEndMarker);
            Common.ReplaceString(Token, (char)31 /*BasicParaMarker*/, 'ｇ');
            {
                Common.ReplaceString(Token, OldFootnoteBegin, NewFootnoteBegin);
                Common.ReplaceString(Token, OldFootnoteEnd, NewFootnoteEnd);
            }
            Token[Common.Pos('*', Token, 1)] = Save;
        }

        /// <summary>
        /// This edits Word in place and returns the same builder. A backslash followed by one of
        /// the listed characters becomes a single character 65351 + its position in the list. For
        /// example, "\=" (position 2) becomes char 65353. A backslash followed by any other
        /// character is left unchanged.
        /// </summary>
        public static StringBuilder BTFormatCodes(StringBuilder Word)
        {
		    int Start, Index;

		    Start = Common.Pos('\\', Word);
		    if (Start >= 0)
		    {
                // The bound stops one short of the end, so Word[Index + 1] always exists. The
                // bound is re-read on each pass, which matters because Remove shortens Word.
                for (Index = Start; Index < (Word.Length - 1); Index++)
                {
                    if (Word[Index] == '\\')
                    {
                        int Pos = "&+=-~^;.!$\\_%@".IndexOf(Word[Index + 1]);
                        if (Pos >= 0)
                        {
                            // After the backslash is removed, Word[Index] is the code character
                            // itself, and it is overwritten. For "\\\\" the second backslash
                            // becomes a code character and does not start a new escape.
                            Word.Remove(Index, 1);
                            Word[Index] = (char)(65351 + Pos);
                        }
                    }
                }
                // for Index := Start ...
            }
		    // if Start >= 0 then ...
		    return Word;
		}

        private static readonly string OldFootnoteBegin = char.ToString('{') + char.ToString('ｑ');
        private static readonly string OldFootnoteEnd = char.ToString('ｑ') + char.ToString('}');
        private static readonly string NewFootnoteBegin = char.ToString('ｑ') + char.ToString('{');
        private static readonly string NewFootnoteEnd = char.ToString('}') + char.ToString('ｑ');

        private static readonly char[] AsciiChars = { AnsiDitto[0], AsciiClosingQuote, AsciiClosingQuote, AsciiClosingQuote, AsciiClosingQuote, AsciiDash, AsciiDash };

        struct TTextOpt
        {
            public int Count;

            // These values must remain sorted.  Memory managment is not relevant:
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ArrayMembers)]
            public int[] Keys;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ArrayMembers)]
            public byte[] CaseTables;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ArrayMembers * HotTokenSize)]
            public byte[] PascalStrings;
        }

        struct TTextOptU
        {
            public int Count;

            // These values must remain sorted.  Memory managment is not relevant:
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ArrayMembers)]
            public int[] Keys;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ArrayMembers)]
            public byte[] CaseTables;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ArrayMembers * HotTokenSizeU)]
            public byte[] PascalUnicodeStrings;
        }

        /// <summary>
        /// The expected sizes are the cache file layouts. 13444 = 4 (Count) + 896*4 (Keys) + 896
        /// (CaseTables) + 896*10 (strings). 21508 = 4 + 3584 + 896 + 896*19.
        /// </summary>
        static DBTextOpt()
        {
            // Sizes of the structures as stored in the cache files:
            if (Marshal.SizeOf(typeof(TTextOpt)) != 13444)
            {
                Debug.SignalError("DBTextOpt: TTextOpt structure mismatch");
            }
            if (Marshal.SizeOf(typeof(TTextOptU)) != 21508)
            {
                Debug.SignalError("DBTextOpt: TTextOptU structure mismatch");
            }
        }

        public DBTextOpt(string FilePath)
		{
            InitializeDataStructures();
			if (IO.FileExists(FilePath))
			{
                byte[] CopiedBytes = IO.ReadFileIntoMemory(FilePath, 1);
                long FileLength = IO.FileLength(FilePath);
                // Only a file of exactly the 8-bit layout size takes the first path. Any other
                // length, including a short one, is handed to the Unicode converter.
                if (FileLength == Marshal.SizeOf(typeof(TTextOpt)))
			    {
                    ConvertDataStructureToCS(CopiedBytes);
			    }
			    else
			    {
    			    ConvertDataStructureToCSU(CopiedBytes);
                }
            }
        }

		/// <summary>
		/// Dispose only releases the tables on the first call. Later calls only set Disposed again.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
            if (!Disposed)
            {
                InitializeDataStructures();
            }
            Disposed = true;
		}

		private void ConvertDataStructureToCS(byte[] CopiedBytes)
		{
            ConvertDataStructure(CopiedBytes, HotTokenSize);
		}

		private void ConvertDataStructureToCSU(byte[] CopiedBytes)
		{
            ConvertDataStructure(CopiedBytes, HotTokenSizeU);
		}

		/// <summary>
		/// Fills Key, CaseTable and Words from a cache file laid out as TTextOpt (TokenSize 10,
		/// 8-bit strings) or TTextOptU (TokenSize 19, UTF-16 strings): Count at 0, the keys at 4,
		/// the case bytes after them, then the strings, all little-endian. With Count 0 the
		/// tables stay null.
		/// </summary>
		private unsafe void ConvertDataStructure(byte[] CopiedBytes, int TokenSize)
		{
            fixed (byte* p = CopiedBytes)
            {
                int Count = Common.ToInt32(p);
                if (Count > 0)
                {
                    byte* Keys = p + sizeof(int);
                    byte* CaseTables = Keys + ArrayMembers * sizeof(int);
                    byte* Strings = CaseTables + ArrayMembers;
                    Key = new int[Count];
                    CaseTable = new bool[Count];
                    Words = new string[Count];
                    for (int I = 0; I < Count; I++)
                    {
                        Key[I] = Common.ToInt32(Keys + I * sizeof(int));
                        CaseTable[I] = CaseTables[I] != 0;
                        if (TokenSize == HotTokenSize)
                        {
                            Words[I] = Common.PascalStringToString(Strings + I * TokenSize);
                        }
                        else
                        {
                            Words[I] = Common.PascalUnicodeStringToString(Strings + I * TokenSize);
                        }
                    }
                }
            }
		}

		private void InitializeDataStructures()
		{
			Key = null;
			CaseTable = null;
			Words = null;
		}

		/// <summary>
		/// The search keeps Words[Min] &lt;= Token &lt; Words[Max] while the gap is more than 1.
		/// When the gap closes, both end points have to be checked, because the match can be at
		/// either one. This only works if Words is in the same order that Common.Compare uses.
		/// </summary>
		public int LookupTokenInTextOptCache (StringBuilder Token)
		// This version assumes the request token IS sorted:
		{
			int Index = -1;
            if (Words != null)
            {
                int Min = Words.GetLowerBound(0);
                int Max = Words.GetUpperBound(0);
                while ((Max - Min) > 1)
                {
                    int Base = (Max + Min) / 2;
                    if (Common.Compare(Token, Words[Base]) >= 0)
                    {
                        Min = Base;
                    }
                    else
                    {
                        Max = Base;
                    }
                }

                // Check if one or both (last ResultMin = ResultMax) ends points correct:
                if (Common.Compare(Token, Words[Min]) == 0)
                {
                    // Key runs parallel to Words, so the matching slot gives the token id. The
                    // result is -1 when there is no table or no match.
                    Index = Key[Min];
                }
                else if (Common.Compare(Token, Words[Max]) == 0)
                {
                    Index = Key[Max];
                }

            }

			return Index;
		}

		/// <summary>
		/// The word whose key is TokenID, with its case flag; null and false when there is none.
		/// </summary>
		public string LookupTokenIdInTextOptCache (int TokenID, out bool Case)
		{
            Case = false;
            if (Key != null)
            {
                int Index = Array.IndexOf(Key, TokenID);
                if (Index >= 0)
                {
                    Case = CaseTable[Index];
                    return Words[Index];
                }
            }
            return null;
		}
                        
		/// <summary>
		/// This accepts null. The reference is always left null afterwards, whether or not it
		/// pointed to an object.
		/// </summary>
		public static void FreeAndNull(ref DBTextOpt Object)
		{
            if (Object != null)
                Object.Dispose();
            Object = null;
        }

        public static char MapAnsiToAsciiForSwitchStatement(char c)
        {
            char ReturnChar = c;
            if (c > 127)
            {
                for (int Loop = AnsiChars.GetLowerBound(0); Loop <= AnsiChars.GetUpperBound(0); Loop++)
                {
                    if (AnsiChars[Loop] == c)
                    {
                        ReturnChar = DBTextOpt.AsciiChars[Loop];
                        break;
                    }
                }
            }
            return ReturnChar;
        }
    }
}
