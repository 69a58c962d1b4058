/*
 * Static helpers for text kept in reusable StringBuilder buffers: comparing, searching, splitting
 * into tokens, parsing numbers, trimming and replacing, plus little-endian readers for raw byte
 * buffers. Most comparisons read any position past the end of a buffer as a blank, so a shorter
 * text compares as if padded with blanks. MakeNoteFileName, MakeNotePathName and
 * PascalUnicodeStringToString hand back or fill static buffers that the next call overwrites, so a
 * caller must copy a result before calling again. Note text is split into display lines at
 * NoteDisplayEOL markers, and a leading NoteSkipChar is stepped over by StartOfNoteText.
 * ToString(Name, int[]) and FromString write and read the same counted-integer text layout.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;

#pragma warning disable 219, 162

namespace CalmeVel
{
  public static class Common
  {
    private const char EqualSign = '=';
    private const char CR = '\r';
    private const char LF = '\n';
    private const char DoubleQuote = '"';
    private const char Blank = ' ';
    private const char Comma = ',';
    /// <summary>
    /// Ends each display line in note text; LineCount, Lines and the tokenizers all split on it.
    /// </summary>
    private const char NoteDisplayEOL = '\uFF47';
    /// <summary>
    /// When it is the first character of a note, StartOfNoteText excludes it from the text proper.
    /// </summary>
    private const char NoteSkipChar = '\uFF4E';
    /// <summary>
    /// A module name starting with this character is a user-text name rather than a compiled one.
    /// </summary>
    private const char UsertextPrefixCharacter = '_';

    /// <summary>
    /// Subfolder name that GetLockedDBPath places between the database path and the module
    /// abbreviation.
    /// </summary>
    public static readonly string LockedDataPath = "Unlock";
    public static int ModalFormCount = 0;
    /// <summary>
    /// Scratch buffer shared by every call to PascalUnicodeStringToString; each call overwrites
    /// what the last one returned.
    /// </summary>
    private static StringBuilder SBU = new StringBuilder(10);

    /// <summary>
    /// Returns null rather than throwing when the buffer cannot be created. After a failure it
    /// forces a collection and retries only if GarbageCollect reports a total larger than Size; Tag
    /// plays no part in the result.
    /// </summary>
    public static StringBuilder AllocateSB(
      int Size,
      string Tag
    )
    {
      StringBuilder SB = null;
      try
      {
        SB = new StringBuilder(Size);
      }
      catch
      {
        if (GarbageCollect() > Size)
          SB = new StringBuilder(Size);
        else
          SB = null;
      }

      return SB;
    }

    // Trick for matching Codes for other languages

    public static int AnyCharacterCompare(StringBuilder SB1, StringBuilder SB2)
    {
      // A '?' in SB1 matches any character of SB2 at that position; only SB2 has no wildcard. The
      // shorter buffer is padded with blanks, so "A?" against "AX" gives 0, and "AB" against "AB "
      // also gives 0.
      int Length = Math.Max(SB1.Length, SB2.Length);
      int CompareResult = 0;

      for (int n = 0; CompareResult == 0 && n < Length; n++)
      {
        char c1 = n >= SB1.Length ? Blank : SB1[n];
        char c2 = n >= SB2.Length ? Blank : SB2[n];

        if (c1 != '?')
          CompareResult = c1.CompareTo(c2);
      }

      return CompareResult;
    }

    /// <summary>
    /// Copies SB2[Start] through SB2[Start + Length - 1] onto the end of SB1; nothing is clamped,
    /// so the range must lie inside SB2.
    /// </summary>
    public static StringBuilder Append(
      StringBuilder SB1,
      StringBuilder SB2,
      int Start,
      int Length
    )
    {
      for (int n = Start; n < Start + Length; n++)
      {
        char c = SB2[n];

        SB1.Append(c);
      }

      return SB1;
    }

    /// <summary>
    /// The Assign overloads clear SB1 and refill it in place, so a caller can reuse a buffer
    /// instead of allocating a new one.
    /// </summary>
    public static StringBuilder Assign(
      StringBuilder SB,
      string S
    )
    {
      SB.Length = 0;
      SB.Append(S);

      return SB;
    }

    public static StringBuilder Assign(
      StringBuilder SB1,
      StringBuilder SB2
    )
    {
      SB1.Length = 0;

      SB1.Append(SB2);

      return SB1;
    }

    public static StringBuilder Assign(
      StringBuilder SB1,
      StringBuilder SB2,
      int Start,
      int Length
    )
    {
      SB1.Length = 0;
      Append(SB1, SB2, Start, Length);

      return SB1;
    }

    /// <summary>
    /// Reading past the end gives a blank instead of throwing; a negative Offset is not guarded.
    /// </summary>
    public static char Character(
      string S,
      int Offset
    )
    {
      return Offset >= S.Length ? Blank : S[Offset];
    }

    public static char Character(
      StringBuilder SB,
      int Offset
    )
    {
      return Offset >= SB.Length ? Blank : SB[Offset];
    }

    #region Compare
    /// <summary>
    /// Compares over the longer of the two lengths with blank padding, so trailing blanks do not
    /// matter: "AB" equals "AB  ".
    /// </summary>
    public static int Compare(
      StringBuilder SB,
      string S
    )
    {
      return Compare(SB, 0, Math.Max(SB.Length, S.Length), S);
    }
    
    /// <summary>
    /// A prefix test: only S.Length characters are compared, beginning at Start, so text in SB
    /// after that point is ignored.
    /// </summary>
    public static int Compare(
      StringBuilder SB,
      int Start,
      string S
    )
    {
      return Compare(SB, Start, S.Length, S);
    }

    /// <summary>
    /// Ordinal comparison of Length characters, where either side reads as a blank once it runs
    /// out. Both the return value and its sign follow char.CompareTo for the first pair that
    /// differs.
    /// </summary>
    public static int Compare(
      StringBuilder SB,
      int Start,
      int Length,
      string S
    )
    {
      int SB_Index = Start;
      int CompareResult = 0;

      for (int n = 0; CompareResult == 0 && n < Length; n++)
      {
        char c1 = SB_Index < SB.Length ? SB[SB_Index++] : Blank;
        char c2 = n < S.Length ? S[n] : Blank;

        CompareResult = c1.CompareTo(c2);
      }

      return CompareResult;
    }

    public static int Compare(
      StringBuilder SB1,
      StringBuilder SB2
    )
    {
      return Compare(SB1, 0, Math.Max(SB1.Length, SB2.Length), SB2);
    }

    public static int Compare(
      StringBuilder SB1,
      int Length,
      StringBuilder SB2
    )
    {
      return Compare(SB1, 0, Length, SB2);
    }

    /// <summary>
    /// A negative Start is raised to 0, so the comparison then begins at the start of SB1.
    /// </summary>
    public static int Compare(
      StringBuilder SB1,
      int Start,
      int Length,
      StringBuilder SB2
    )
    {
      Start = Math.Max(Start, 0);
      int SB1_Index = Start;
      int CompareResult = 0;

      for (int n = 0; CompareResult == 0 && n < Length; n++)
      {
        char c1 = SB1_Index < SB1.Length ? SB1[SB1_Index++] : Blank;
        char c2 = n < SB2.Length ? SB2[n] : Blank;

        CompareResult = c1.CompareTo(c2);
      }

      return CompareResult;
    }
    #endregion

    public static bool CompareEquals(StringBuilder SB, char c)
    {
      return SB.Length == 1 && SB[0] == c;
    }

    // Optimized case-tolerant string comparison

    public static int CompareModuleAbr(
      StringBuilder SB1,
      int Start,
      int Length,
      StringBuilder SB2)
    {
      // Works like Compare but folds both characters with char.ToLower, which uses the current
      // culture, so "ABC" and "abc" compare equal over Length 3.
      int SB1_Index = Start;
      int CompareResult = 0;

      for (int n = 0; CompareResult == 0 && n < Length; n++)
      {
        char c1 = SB1_Index < SB1.Length ? char.ToLower(SB1[SB1_Index++]) : Blank;
        char c2 = n < SB2.Length ? char.ToLower(SB2[n]) : Blank;

        CompareResult = c1.CompareTo(c2);
      }

      return CompareResult;
    }

    /// <summary>
    /// True when the two strings are equal ignoring case, through string.Compare with ignoreCase
    /// under the current culture.
    /// </summary>
    public static bool CompareModuleAbr(
      string ModuleAbr1,
      string ModuleAbr2
    )
    {
      return CompareText(ModuleAbr1, ModuleAbr2);
    }

    #region CompareText
    public static bool CompareText(string S1, string S2)
    {
      return string.Compare(S1, S2, true) == 0;
    }

    public static int CompareText(StringBuilder SB1, StringBuilder SB2)
    {
      return CompareText(SB1, 0, SB1.Length, SB2, SB2.Length);
    }

    public static int CompareText(
      StringBuilder SB1,
      StringBuilder SB2,
      int SB2_Length
    )
    {
      return CompareText(SB1, 0, SB1.Length, SB2, SB2_Length);
    }

    /// <summary>
    /// Folds both sides with DBFontsMap.ToLocalLower before an ordinal compare. SB1 is read from
    /// SB1_Start up to the clamped stop index and then as blanks, and SB2 reads as blanks past its
    /// own end.
    /// </summary>
    private static int CompareText(
      StringBuilder SB1,
      int SB1_Start,
      int SB1_Length,
      StringBuilder SB2,
      int SB2_Length
    )
    {
      int SB1_Index = SB1_Start;
      int CompareResult = 0;
      int SB1_Stop_Index = Math.Min(SB1_Start + SB1_Length, SB1.Length);

      int L = Math.Max(SB2_Length, SB1_Stop_Index);
      for (int n = 0; CompareResult == 0 && n < L; n++)
      {
        char c1 = SB1_Index < SB1_Stop_Index ? SB1[SB1_Index++] : Common.Blank;
        char c2 = n < SB2.Length ? SB2[n] : Common.Blank;
        c1 = DBFontsMap.ToLocalLower(c1);
        c2 = DBFontsMap.ToLocalLower(c2);
        CompareResult = c1.CompareTo(c2);
      }

      return CompareResult;
    }
    #endregion

    /// <summary>
    /// Compacts in place: a character is kept unless both it and the character kept before it are
    /// blanks, so "a   b" becomes "a b" and a leading run of blanks shrinks to one blank.
    /// </summary>
    public static void DeleteRunsOfBlanks(
      StringBuilder SB
    )
    {
      if (SB.Length > 0)
      {
        int j = 1;
        char c1 = SB[0];
        for (int n = 1; n < SB.Length; n++)
        {
          char c2 = SB[n];
          if (c1 != c2 || c2 != Blank)
          {
            SB[j++] = c2;
            c1 = c2;
          }
        }

        SB.Length = j;
      }
    }

    /// <summary>
    /// Clears every element before dropping the array, and because Strings is passed by ref the
    /// caller's variable ends up null.
    /// </summary>
    public static void FreeAndNullStringArray(
      ref string[] Strings
    )
    {
      if (Strings != null)
      {
        for (
          int n = Strings.GetLowerBound(0);
          n <= Strings.GetUpperBound(0);
          n++
        )
          Strings[n] = null;

        Strings = null;
      }
    }
    // converts string of numbers delimited by spaces to int array

    private static StringBuilder _Number = new StringBuilder();
    /// <summary>
    /// Reads the layout written by ToString(Name, int[]): token 1 of SB is the count, and the
    /// numbers after Name are each ended by a blank. Name must therefore be exactly one token
    /// ending in a separator. Example with Name "W " and SB "W 2 5 7 ": token 1 is "2", the array
    /// has 3 slots, and it is filled with {2, 5, 7}.
    /// </summary>
    public static int[] FromString(
      string Name,
      StringBuilder SB
    )
    {
      int n = Name.Length;
      Token(SB, 1, _Number);
      // One slot more than the count, because the count itself is stored in slot 0.
      int[] w = new int[Common.ToInt(_Number) + 1];
      int I = 0;

      // A number is parsed only when a blank follows it, so digits left at the end without a
      // trailing blank are not stored.
      for (int k = n; k < SB.Length; k++)
        if (SB[k] == Blank)
        {
          w[I++] = ToInt(SB, n, k - n);
          n = k + 1;
        }

      return w;
    }

    /// <summary>
    /// Forces a collection and returns GC.GetTotalMemory(true), cast to int, which is the managed
    /// memory the runtime counts as allocated after collecting.
    /// </summary>
    public static int GarbageCollect()
    {
      GC.Collect();

      return (int)(GC.GetTotalMemory(true));
    }

    public static string GetProgramsFolder()
    {
      return "";
    }

    /// <summary>
    /// Every edge is inclusive, so a click exactly on the border counts as inside.
    /// </summary>
    public static bool IsInRectangle(
      int X1,
      int Y1,
      int X2,
      int Y2,
      int ClickX,
      int ClickY
    )
    {
      return X1 <= ClickX && ClickX <= X2 && Y1 <= ClickY && ClickY <= Y2;
    }

    /// <summary>
    /// True only for a non-empty string in which every character passes char.IsDigit; that test
    /// also accepts decimal digits from other Unicode scripts.
    /// </summary>
    public static bool IsNumber(
      string S
    )
    {
      for (int n = 0; n < S.Length; n++)
        if (!Char.IsDigit(S[n]))
          return false;

      return S.Length > 0;
    }

    public static bool IsNumber(
      StringBuilder SB
    )
    {
      for (int n = 0; n < SB.Length; n++)
        if (!char.IsDigit(SB[n]))
          return false;

      return SB.Length > 0;
    }

    /// <summary>
    /// Tests only the first character and does not check what follows it.
    /// </summary>
    public static bool IsUserTextModuleName(
      StringBuilder Module
    )
    {
      return Module.Length > 0 && Module[0] == UsertextPrefixCharacter;
    }

    /// <summary>
    /// True when the address is even; the int cast keeps bit 0 even on a 64-bit address.
    /// </summary>
    public static unsafe bool IsValidCharacterPointer(
      void* p
    )
    {
      return ((int)p & 1) == 0;
    }

    /// <summary>
    /// Counts NoteDisplayEOL markers, so text whose last line has no marker counts one line fewer
    /// than it shows.
    /// </summary>
    public static int LineCount(StringBuilder Text)
    {
      int I = 0;

      for (int n = 0; n < Text.Length; n++)
        if (Text[n] == NoteDisplayEOL)
          ++I;

      return I;
    }

    // Cumulative byte length of lines

    public static int[] Lines(StringBuilder Text)
    {
      // Holds the start offset of each terminated line. The first entry is StartOfNoteText and
      // each later one is one past the previous marker. Example: NoteSkipChar, "ab", EOL, "c", EOL
      // gives {1, 4}.
      int[] w = new int[LineCount(Text)];
      int I = 0;
      int n = StartOfNoteText(Text);

      for (int k = 0; k < Text.Length; k++)
        if (Text[k] == NoteDisplayEOL)
        {
          w[I++] = n;
          n = k + 1;
        }

      return w;
    }

    /// <summary>
    /// Builds DBPath, then the LockedDataPath folder, then ModuleAbr, with Path.Combine.
    /// </summary>
    public static string GetLockedDBPath(
      string DBPath,
      string ModuleAbr
    )
    {
      return Path.Combine(Path.Combine(DBPath, LockedDataPath), ModuleAbr);
    }

    #region Lookup
    /// <summary>
    /// Returns the index of the first exact, case-sensitive match, or -1; the loop works from the
    /// array's own bounds.
    /// </summary>
    public static int LookupWord(string Word, string[] Words)
    {
      for (
        int n = Words.GetLowerBound(0);
        n <= Words.GetUpperBound(0);
        n++
      )
        if (Word == Words[n])
          return n;

      return -1;
    }

    /// <summary>
    /// Same search, but a match is decided by Compare(StringBuilder, string), so trailing blanks on
    /// either side are ignored.
    /// </summary>
    public static int LookupWord(
      StringBuilder Word,
      string[] Words
    )
    {
      for (
        int n = Words.GetLowerBound(0);
        n <= Words.GetUpperBound(0);
        n++
      )
        if (Compare(Word, Words[n]) == 0)
          return n;

      return -1;
    }

    //When done with run-time iterator and need the length of the collection.

    public static int LookupWord(
      StringBuilder Word,
      Database.DelegateLookup LookupMethod)
    {
      // Asks LookupMethod for entries 0, 1, 2, and so on until it returns null, which ends the
      // list and yields -1; the first entry that matches gives its index.
      int n = 0;
      string LookupString;

      while (true)
      {
        LookupString = LookupMethod(n);
        if (LookupString == null)
          return -1;

        if (Compare(Word, LookupString) == 0)
          break;

        ++n;
      }

      return n;
    }

    /// <summary>
    /// Matches when the first Length characters of Word agree with the start of an entry, so Word
    /// "ab" with Length 2 matches "abc". An entry shorter than Length is padded with blanks.
    /// </summary>
    public static int LookupWordPrefix(
      StringBuilder Word,
      int Length,
      string[] Words
    )
    {
      for (
        int n = Words.GetLowerBound(0);
        n <= Words.GetUpperBound(0);
        n++
      )
        if (Compare(Word, 0, Length, Words[n]) == 0)
          return n;

      return -1;
    }

    //When done with run-time iterator and need the length of the collection.

    public static int LookupWordPrefix(
      StringBuilder Word,
      int Length,
      Database.DelegateLookup LookupMethod
    )
    {
      // Prefix search like the array form above, pulling entries from LookupMethod by index until
      // it returns null.
      int n = 0;
      string LookupString;

      while (true)
      {
        LookupString = LookupMethod(n);
        if (LookupString == null)
          return -1;

        if (Compare(Word, 0, Length, LookupString) == 0)
          break;

        ++n;
      }

      return n;
    }
    #endregion

    /// <summary>
    /// Drops the first character without checking it, so call it only when IsUserTextModuleName is
    /// true; on an empty buffer Remove throws.
    /// </summary>
    public static void MakeCompiledModuleNameFromUserTextModuleName(
      StringBuilder Module
    )
    {
      Module.Remove(0, 1);
    }

    public static void MakeUserTextModuleNameFromCompiledModuleName(
      StringBuilder Module
    )
    {
      G._c[0] = UsertextPrefixCharacter;
      Module.Insert(0, G._c);
    }

    /// <summary>
    /// Shared buffer returned by MakeNoteFileName; each call overwrites it.
    /// </summary>
    private static StringBuilder _NoteFileName = new StringBuilder(6);

    /// <summary>
    /// Adding 100000 zero-pads the number to six digits, and the leading '1' is then replaced by
    /// the prefix. Example: 'X' and 42 give "100042", which becomes "X00042". Numbers of 900000 or
    /// more produce a longer name.
    /// </summary>
    public static StringBuilder MakeNoteFileName(
      char PrefixCharacter,
      int NoteNumber
    )
    {
      _NoteFileName.Length = 0;
      _NoteFileName.Append(NoteNumber + 100000);
      _NoteFileName[0] = PrefixCharacter;

      return _NoteFileName;
    }

    private static StringBuilder _NotePathName = new StringBuilder(64);

    /// <summary>
    /// The result is empty when DBConfiguration.FindModuleAbr returns false. For non-binary
    /// modules, two digits picked from NoteNumber are appended to the module path.
    /// </summary>
    public static StringBuilder MakeNotePathName(
      string ModuleAbr,
      int NoteNumber
    )
    {
      _NotePathName.Length = 0;

      if (DBConfiguration.FindModuleAbr(ModuleAbr))
      {
        _NotePathName.Append(DBConfiguration.ModulePath);

        // for binary files the NoteNumber is a byte offset - do not divide by 3000.

        if (!DBConfiguration.ModuleBinary)
        {
          // Integer division rounds down to a multiple of 3000, divides by 1000 and adds 100 so
          // the value has at least three digits. Example: 7500 gives 6000, then 6, then 106, and
          // Substring(1, 2) appends "06".
          NoteNumber = NoteNumber / 3000 * 3000 
            / 1000 + 100;
          _NotePathName.Append(NoteNumber.ToString().Substring(1, 2));
        }
      }

      return _NotePathName;
    }

    public static string MakeNoteFileNameString(
      char PrefixCharacter,
      int NoteNmbr
    )
    {
      return Common.MakeNoteFileName(PrefixCharacter, NoteNmbr).ToString();
    }

    /// <summary>
    /// The first byte is the length. The byte just after the text is zeroed for the length of the
    /// conversion and then put back, so the buffer must be writable and have a byte at that
    /// position.
    /// </summary>
    public static unsafe string PascalStringToString(
      byte* p
    )
    {
      int l = *p++;
      byte t = p[l];
      p[l] = 0;
      string R = new string((sbyte*)p);
      p[l] = t;

      return R;
    }

    /// <summary>
    /// Our pascal code works in bytes. Our macbible code works in 8-bit characters.
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public static unsafe string PascalUnicodeStringToString(
      byte* p
    )
    {
      // The length byte counts bytes, so halving it gives the number of characters. Each character
      // is read as a little-endian pair by ToChar.
      SBU.Length = *p++ / 2;

      for (int n = 0; n < SBU.Length; n++)
      {
        SBU[n] = Common.ToChar(p);
        p += 2;
      }

      return SBU.ToString();
    }

    /// <summary>
    /// Position of the first instance of a character in the StringBuilder.
    /// </summary>
    /// <param name="c"></param>
    /// <param name="SB"></param>
    /// <returns>0-based position of c in SB; or -1 if c is not in SB</returns>
    public static int Pos(
      char c,
      StringBuilder SB
    )
    {
      return Pos(c, SB, 0, SB.Length);
    }

    /// <summary>
    /// The first occurrence of a character in StringBuilder.
    /// </summary>
    /// <param name="c"></param>
    /// <param name="SB"></param>
    /// <param name="StartIndex"></param>
    /// <returns>0-based position of character in StringBuilder; or -1 if character not in StringBuilder</returns>
    public static int Pos(
      char c,
      StringBuilder SB,
      int StartIndex
    )
    {
      return Pos(c, SB, StartIndex, SB.Length);
    }

    /// <summary>
    /// The scan is clamped to the end of SB, so a Length that runs past the end is harmless. Start
    /// itself is not checked, and -1 means not found.
    /// </summary>
    public static int Pos(
      char c,
      StringBuilder SB,
      int Start,
      int Length
    )
    {
      int iPos = -1;
      int LimitIndex = Math.Min(Start + Length, SB.Length);

      for (int n = Start; n < LimitIndex; n++)
        if (c == SB[n])
        {
          iPos = n;
          break;
        }

      return iPos;
    }

    /// <summary>
    /// The first occurrence of a string in a StringBuilder.
    /// </summary>
    /// <param name="S"></param>
    /// <param name="SB"></param>
    /// <returns>0-based index of start of string in StringBuilder; or -1.</returns>
    public static int Pos(
      string S,
      StringBuilder SB
    )
    {
      return Pos(S, SB, 0, SB.Length);
    }

    /// <summary>
    /// The first occurrence of a string in StringBuilder at or after Start index.
    /// </summary>
    /// <param name="S"></param>
    /// <param name="SB"></param>
    /// <param name="Start"></param>
    /// <returns></returns>
    public static int Pos(
      string S,
      StringBuilder SB,
      int Start
    )
    {
      return Pos(S, SB, Start, SB.Length);
    }

    public static int Pos(
      string S,
      StringBuilder SB,
      int Start,
      int Length
    )
    {
      int ReturnValue = -1;

      if (S.Length > 0)
      {
        // A first-character scan finds the earliest candidate. LimitIndex counts Length from the
        // caller's Start, so a match must lie wholly inside the range.
        int LimitIndex = Math.Min(SB.Length, Start + Length);
        Start = Pos(S[0], SB, Start, Length);
        if (Start >= 0)
        {
          // After the first candidate, every later start position is tried in turn. Example: "cd"
          // in "abcd" finds 'c' at 2, checks that 2 + 2 is no more than 4, compares, and returns
          // 2.
          while (Start + S.Length <= LimitIndex)
          {
            // Better to optimize when comparing two strings. This only compares
            // with the given number of characters in the second string.

            if (Compare(SB, Start, S) == 0)
            {
              ReturnValue = Start;
              break;
            }
            else
              ++Start;
          }
        }
      }

      return ReturnValue;
    }

    /// <summary>
    /// Position of the first occurrence of substring, in StringBuilder, done as if string.
    /// </summary>
    /// <param name="SB1"></param>
    /// <param name="SB2"></param>
    /// <returns>0-based position of the SB1 string in SB2; or -1 if SB1 is not in SB2</returns>
    public static int Pos(
      StringBuilder SB1,
      StringBuilder SB2
    )
    {
      return Pos(SB1, SB2, 0, SB2.Length);
    }

    /// <summary>
    /// Position of the first substring occurrence in String Builder at or after
    /// the Start-th position.
    /// </summary>
    /// <param name="SB1"></param>
    /// <param name="SB2"></param>
    /// <param name="Start"></param>
    /// <returns>0-base position of the SB1 string in SB2; or -1</returns>
    public static int Pos(
      StringBuilder SB1,
      StringBuilder SB2,
      int Start
    )
    {
      return Pos(SB1, SB2, Start, SB2.Length);
    }

    /// <summary>
    /// Same search with a StringBuilder pattern; each try compares exactly SB1.Length characters of
    /// SB2 from Start.
    /// </summary>
    public static int Pos(
      StringBuilder SB1,
      StringBuilder SB2,
      int Start,
      int Length
    )
    {
      int ReturnValue = -1;

      if (SB1.Length > 0)
      {
        int LimitIndex = Math.Min(SB2.Length, Start + Length);
        Start = Pos(SB1[0], SB2, Start, Length);
        if (Start >= 0)
        {
          while (Start + SB1.Length <= LimitIndex)
          {
            // Better to optimize when comparing two strings. This only compares
            // with the given number of characters in the second string.

            if (Compare(SB2, Start, SB1.Length, SB1) == 0)
            {
              ReturnValue = Start;
              break;
            }
            else
              ++Start;
          }
        }
      }

      return ReturnValue;
    }

    /// <summary>
    /// Length is cut back to the end of SB1, then the range is removed and SB2's characters are
    /// inserted one at a time starting at Start.
    /// </summary>
    public static void Replace(
      StringBuilder SB1,
      int Start,
      int Length,
      StringBuilder SB2
    )
    {
      if (Start + Length > SB1.Length)
        Length = SB1.Length - Start;

      SB1.Remove(Start, Length);

      for (int n = 0; n < SB2.Length; n++)
      {
        G._c[0] = SB2[n];
        SB1.Insert(Start++, G._c);
      }
    }

    /// <summary>
    /// Same as the StringBuilder overload, with a string as the replacement text.
    /// </summary>
    public static void Replace(
      StringBuilder SB,
      int Start,
      int Length,
      string S
    )
    {
      if (Start + Length > SB.Length)
        Length = SB.Length - Start;

      SB.Remove(Start, Length);

      for (int n = 0; n < S.Length; n++)
      {
        G._c[0] = S[n];
        SB.Insert(Start++, G._c);
      }
    }

    /// <summary>
    /// Replaces every occurrence and then skips past the inserted text, so a replacement that
    /// contains FromString is not matched again. Example: "ab" becomes "xab" in "abab", giving
    /// "xabxab". An empty FromString leaves SB as it is.
    /// </summary>
    public static void ReplaceString(
      StringBuilder SB,
      string FromString,
      string ToString
    )
    {
      int n = FromString.Length > 0 ? Pos(FromString, SB) : -1;

      if (n >= 0)
      {
        while (n < SB.Length)
          if (SB[n] == FromString[0])
          {
            if (Compare(SB, n, FromString) == 0)
            {
              Common.Replace(SB, n, FromString.Length, ToString);
              n += ToString.Length;
            }
            else
              ++n;
          }
          else
            ++n;
      }
    }

    /// <summary>
    /// Each pass rescans from the start of SB and changes the first FromChar it finds.
    /// </summary>
    public static void ReplaceString(
      StringBuilder SB,
      char FromChar,
      char ToChar
    )
    {
      for (int n = Pos(FromChar, SB); n >= 0; n = Pos(FromChar, SB))
        SB[n] = ToChar;
    }

    /// <summary>
    /// Swaps from both ends toward the middle; each left character comes from Data, which the swaps
    /// do not touch.
    /// </summary>
    public static string ReverseString(
      string Data
    )
    {
      int i = 0;
      int j = Data.Length - 1;
      StringBuilder SB1 = new StringBuilder(Data);

      while (i < j)
      {
        char c = Data[i];
        SB1[i++] = SB1[j];
        SB1[j--] = c;
      }

      return SB1.ToString();
    }

    public static void ReverseString(
      StringBuilder SB
    )
    {
      int i = 0;
      int j = SB.Length - 1;

      while (i < j)
      {
        char c = SB[i];
        SB[i++] = SB[j];
        SB[j--] = c;
      }
    }

    /// <summary>
    /// Returns 1 when the text starts with NoteSkipChar and 0 otherwise, including for empty text.
    /// </summary>
    public static int StartOfNoteText(StringBuilder Text)
    {
      int I = 0;

      // skips over extra EOL marker added by production

      if (Text.Length > 0 && Text[0] == NoteSkipChar)
        I = 1;

      return I;
    }

    /// <summary>
    /// Adds the elements without any overflow check.
    /// </summary>
    public static int SumIntArray(
      int[] Array
    )
    {
      int I = 0;

      for (int n = Array.GetLowerBound(0); n <= Array.GetUpperBound(0); n++)
        I += Array[n];

      return I;
    }

    /// <summary>
    /// float.Parse uses the current culture's number format and throws on text it cannot read.
    /// </summary>
    public static float ToFloat(StringBuilder SB)
    {
      return float.Parse(SB.ToString());
    }

    public static int ToInt(
      string S
    )
    {
      return ToInt(S, 0, S.Length);
    }

    /// <summary>
    /// Digits build the value from left to right. Each non-digit is reported through
    /// Debug.SignalError and adds nothing, and no minus sign is accepted.
    /// </summary>
    public static int ToInt(
      string S,
      int Start,
      int Length
    )
    {
      int I = 0;

      for (int n = Start; n < Start + Length; n++)
        if (char.IsDigit(S[n]))
          I = I * 10 + (S[n] - '0');
        else
          Debug.SignalError("StringBuilderToInt: Invalid Number: " + S.Substring(Start, Length));

      if (Length < 1)
        Debug.SignalError("StringBuilderToInt: Invalid Number, Zero length: " + S.Substring(Start, Length));

      return I;
    }

    public static int ToInt(StringBuilder SB)
    {
      return ToInt(SB, 0, SB.Length);
    }

    /// <summary>
    /// int.MinValue marks a failed parse, which is then reported through Debug.SignalError.
    /// </summary>
    public static int ToInt(
      StringBuilder SB,
      int Start,
      int Length
    )
    {
      int I = ToIntDef(SB, Start, Length, int.MinValue);

      if (I == int.MinValue)
        Debug.SignalError("StringBuilderToInt: Invalid Number: " + SB.ToString(Start, Length));

      return I;
    }

    /// <summary>
    /// A '-' is accepted only at Start and negates the result; any other non-digit returns
    /// Undefined at once. "-42" gives -42, "4-2" gives Undefined, and an empty range gives 0. There
    /// is no overflow check.
    /// </summary>
    public static int ToIntDef(
      StringBuilder SB,
      int Start,
      int Length,
      int Undefined
    )
    {
      int I = 0;
      bool f = true;

      for (int n = Start; n < Start + Length; n++)
        if (char.IsDigit(SB[n]))
          I = I * 10 + (SB[n] - '0');
        else
          if (n != Start || SB[n] != '-')
            return Undefined;
          else
            f = false;

      if (!f)
        I = -I;

      return I;
    }

    /// <summary>
    /// Little-endian: the bytes 0x34, 0x12 give the character 0x1234.
    /// </summary>
    public static unsafe char ToChar(
      byte* p
    )
    {
      return (char)(p[1] * 256 + *p);
    }

    /// <summary>
    /// Reads three bytes, low byte first, so the result is always between 0 and 16777215.
    /// </summary>
    public static unsafe int ToInt24(
      byte* p
    )
    {
      return (p[2] << 16) + (p[1] << 8) + *p;
    }

    /// <summary>
    /// Four bytes, low byte first; a top byte of 0x80 or more gives a negative result.
    /// </summary>
    public static unsafe int ToInt32(
      byte* p
    )
    {
      return (p[3] << 24) + (p[2] << 16) + (p[1] << 8) + *p;
    }

    /// <summary>
    /// Two bytes, low byte first, giving 0 to 65535.
    /// </summary>
    public static unsafe int ToUInt16(
      byte* p
    )
    {
      return (p[1] << 8) + *p;
    }

    /// <summary>
    /// Writes Name followed by p[0] through p[p[0]], each ended by a blank, so p[0] must hold the
    /// number of values that follow it. Example: "W " with {2, 5, 7} gives "W 2 5 7 ". A null array
    /// writes only Name.
    /// </summary>
    public static StringBuilder ToString(
      string Name,
      int[] p
    )
    {
      StringBuilder SB = new StringBuilder((p == null ? 0 : p[0]) * 6 + Name.Length);
      SB.Append(Name);

      if (p != null)
      {
        for (int n = 0; n <= p[0]; n++)
        {
          SB.Append(p[n]);
          SB.Append(Blank);
        }
      }

      return SB;
    }

    #region Token
    /// <summary>
    /// Returns G.EmptyString when TokenSubstring finds no token.
    /// </summary>
    public static string Token(
      string S,
      int TokenId
    )
    {
      int TokenOffset;
      int TokenLength = TokenSubstring(S, TokenId, out TokenOffset);

      if (TokenLength <= 0)
        return G.EmptyString;

      return S.Substring(TokenOffset, TokenLength);
    }

    /// <summary>
    /// SBToken is cleared first, so it stays empty when there is no such token.
    /// </summary>
    public static void Token(
      StringBuilder SB,
      int TokenId,
      StringBuilder SBToken
    )
    {
      int TokenOffset;
      int TokenLength = TokenSubstring(SB, TokenId, out TokenOffset);

      SBToken.Length = 0;

      for (int n = TokenOffset; n < TokenOffset + TokenLength; n++)
        SBToken.Append(SB[n]);
    }

    public static int TokenSubstring(
      string S,
      int TokenId,
      out int TokenStart
    )
    {
      return TokenSubstring(S, 0, TokenId, out TokenStart);
    }

    public static int TokenSubstring(
      string S,
      int Start,
      int TokenId,
      out int TokenStart
    )
    {
      // Splits S into tokens separated by CR, LF, blank, comma or NoteDisplayEOL; a
      // double-quoted run is one token without its quotes. Returns the length of token TokenId
      // (0-based) and sets TokenStart to its offset, or returns 0 with TokenStart -1 when there is
      // no such token.
      TokenStart = -1;

      for (int n = Start; n < S.Length; n++)
        switch (S[n])
        {
          case CR:
          case LF:
          case Blank:
          case Comma:
          case NoteDisplayEOL:
            if (TokenStart >= 0)
            {
              if (--TokenId < 0)
                return n - TokenStart;

              TokenStart = -1;
            }

            // A NoteDisplayEOL ends the search, so tokens are never taken from past the first
            // display line.
            if (S[n] == NoteDisplayEOL)
              return 0;
            break;

          // A quote inside a token does not start a quoted run: the character after the quote is
          // skipped, and the quote itself stays part of the token.
          case DoubleQuote:
            if (TokenStart != -1)
              ++n;
            else
            {
              int SubstringSize = 0;

              for (int j = n + 1; j < S.Length && S[j] != DoubleQuote; j++)
                ++SubstringSize;

              // Example: in ab, two blanks, then "c d",e, token 1 is the quoted run; its length is
              // 3 and TokenStart is 5, just past the opening quote.
              if (--TokenId < 0)
              {
                TokenStart = n + 1;
                return SubstringSize;
              }

              // Moves n to one past the closing quote, and the loop's increment then passes over
              // the character after it.
              n += SubstringSize + 2;
            }
            break;

          default:

            if (TokenStart == -1)
              TokenStart = n;
            break;
        }

      // The scan reached the end inside a token, and TokenId having counted down to zero or below
      // means it is the token wanted, so it runs to the end of S.
      if (TokenStart != -1 && TokenId <= 0)
        return S.Length - TokenStart;

      return 0;
    }

    public static int TokenSubstring(
      StringBuilder SB,
      int TokenId,
      out int TokenStart
    )
    {
      return TokenSubstring(SB, 0, TokenId, out TokenStart);
    }

    /// <summary>
    /// Follows the same rules as the string overload, except that a token running to the end of SB
    /// is returned only when TokenId has counted down to exactly zero.
    /// </summary>
    public static int TokenSubstring(
      StringBuilder SB,
      int Start,
      int TokenId,
      out int TokenStart
    )
    {
      TokenStart = -1;

      for (int n = Start; n < SB.Length; n++)
        switch (SB[n])
        {
          case CR:
          case LF:
          case Blank:
          case Comma:
          case NoteDisplayEOL:
            if (TokenStart >= 0)
            {
              if (--TokenId < 0)
                return n - TokenStart;

              TokenStart = -1;
            }

            if (SB[n] == NoteDisplayEOL)
              return 0;
            break;

          case DoubleQuote:
            if (TokenStart != -1)
              ++n;
            else
            {
              int SubstringSize = 0;

              for (int j = n + 1; j < SB.Length && SB[j] != DoubleQuote; j++)
                ++SubstringSize;

              if (--TokenId < 0)
              {
                TokenStart = n + 1;
                return SubstringSize;
              }

              n += SubstringSize + 2;
            }
            break;

          default:

            if (TokenStart == -1)
              TokenStart = n;
            break;
        }

      if (TokenStart != -1 && TokenId == 0)
        return SB.Length - TokenStart;

      return 0;
    }
    #endregion

    // Replace one-character-target pattern strings with one-charcater string.
    // Call this method only once per string; it does not scan progressively, but treats the find-string as an array of
    // characters to find, and scans the string for each one.

    public static void Translate(
      StringBuilder SB,
      string ToString,
      string FromString
    )
    {
      // The two strings are paired by position: each FromString[n] becomes ToString[n].
      if (ToString.Length != FromString.Length)
        Debug.SignalError("Translate: Unequal replacement strings : <" + ToString + "> <" + FromString);

      // Each pair is applied to the whole buffer in turn, so a later pair can change what an
      // earlier one wrote. With ToString "ba" and FromString "ab", "ab" first becomes "bb" and
      // then "aa".
      for (int n = 0; n < FromString.Length; n++)
        SB.Replace(FromString[n], ToString[n]);
    }
    /// <summary>
    /// Works in place and returns the same buffer; text that is all whitespace becomes empty.
    /// </summary>
    public static StringBuilder Trim(StringBuilder SB)
    {
      TrimEnd(SB);
      TrimStart(SB);

      return SB;
    }

    /// <summary>
    /// k starts at SB.Length, so text that is all whitespace is removed entirely.
    /// </summary>
    public static void TrimStart(StringBuilder SB)
    {
      int k = SB.Length;

      for (int n = 0; n < SB.Length; n++)
      {
        if (!Char.IsWhiteSpace(SB[n]))
        {
          k = n;
          break;
        }
      }

      SB.Remove(0, k);
    }

    /// <summary>
    /// Returns the index of the first non-whitespace character in the range, without changing SB;
    /// the range must lie inside SB.
    /// </summary>
    public static int TrimStartPos(
      StringBuilder SB, 
      int Start,
      int Length
    )
    {
      int n = Start;
      
      // If the whole range is whitespace, Start is returned.
      for (int k = Start; k < Start + Length; k++)
      {
        if (!Char.IsWhiteSpace(SB[k]))
        {
          n = k;
          break;
        }
      }

      return n;
    }

    /// <summary>
    /// k stays 0 when every character is whitespace, which empties the buffer.
    /// </summary>
    public static void TrimEnd(StringBuilder SB)
    {
      int k = 0;

      for (int n = SB.Length - 1; n >= 0; n--)
      {
        if (!Char.IsWhiteSpace(SB[n]))
        {
          k = n + 1;
          break;
        }
      }

      SB.Length = k;
    }

    /// <summary>
    /// Returns the index of the last non-whitespace character in the range, or Start + Length - 1
    /// when the whole range is whitespace.
    /// </summary>
    public static int TrimEndPos(
      StringBuilder SB, 
      int Start,
      int Length
    )
    {
      int n = Start + Length - 1;

      for (int k = n; k >= Start; k--)
      {
        if (!Char.IsWhiteSpace(SB[k]))
        {
          n = k;
          break;
        }
      }

      return n;
    }

    // returns 0-based index

    public static int Verify(StringBuilder SB, string Characters)
    {
      // IndexEnd is inclusive, hence Length - 1; for an empty buffer the loop does not run and -1
      // is returned.
      return Verify(SB, 0, SB.Length - 1, Characters);
    }

    /// <summary>
    /// Returns the first index whose character is not in Characters, or -1 when every character in
    /// the range is in the set.
    /// </summary>
    public static int Verify(
      StringBuilder SB, 
      int IndexStart, 
      int IndexEnd,
      string Characters
    )
    {
      for (int n = IndexStart; n <= IndexEnd; n++)
        if (Characters.IndexOf(SB[n]) == -1)
          return n;

      return -1;
    }
  }
}
