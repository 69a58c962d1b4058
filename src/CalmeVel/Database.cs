using System;
using System.IO;
using System.Text;

namespace CalmeVel {
  /// <summary>
  /// An open module: its abbreviation, note type and book table. Books are 0-based; chapters and
  /// verses 1-based. Verse numbers are absolute: 1 is the first verse of the first book, and the
  /// count goes on through every chapter of every book in order.
  /// </summary>
  public class Database : BaseClass {
    public delegate string DelegateLookup(int Index);

    public static readonly string _TextFileName = "Text.Dat";
    const int StrongsGreekLast = 5624;
    const int StrongsHebrewLast = 8674;

    public int UserCount;
    public int Handle;
    public string ModuleAbr;
    public TNoteType NoteType;
    public DBFontsMap ClassDBFontsMap;
    string ModulePath;
    string [] BookNames;
    int [][] VersesInChapters;
    int [] FirstVerseOfBook;

    public Database(string ModulePath) {
      this.ModulePath = ModulePath;
    }

    /// <summary>
    /// Reads the module's version file. Returns false when there is none.
    /// </summary>
    public bool Open() {
      using (DBVersion DBVer = new DBVersion(ModulePath)) {
        if (!DBVer.Loaded) return false;
        ModuleAbr = Path.GetFileName(ModulePath);
        NoteType = ModuleCodeToNoteType(DBVer.ModuleCode);
        BookNames = DBVer.BookNames;
        VersesInChapters = DBVer.VersesInChapters;
      }
      // FirstVerseOfBook[Book] is the absolute number of the book's first verse.
      FirstVerseOfBook = new int[BookNames.Length];
      int Verse = 1;
      for (int Book = 0; Book < BookNames.Length; Book++) {
        FirstVerseOfBook[Book] = Verse;
        Verse = Verse + Common.SumIntArray(VersesInChapters[Book]);
      }
      ClassDBFontsMap = new DBFontsMap();
      return true;
    }

    public static void Close(ref Database DB) {
      if (DB != null) {
        DB.Dispose();
      }
      DB = null;
    }

    protected override void Dispose(bool Disposing) {
      if (!Disposed) {
        BookNames = null;
        VersesInChapters = null;
        FirstVerseOfBook = null;
      }
      Disposed = true;
    }

    public static string ModuleCodeToString(TModuleCode ModuleCode) {
      return ModuleCode.ToString();
    }

    public static TNoteType ModuleCodeToNoteType(TModuleCode ModuleCode) {
      switch (ModuleCode) {
        case TModuleCode.mcBible      : return TNoteType.Vsn;
        case TModuleCode.mcGreek      : return TNoteType.Grk;
        case TModuleCode.mcHebrew     : return TNoteType.Heb;
        case TModuleCode.mcNotes      :
        case TModuleCode.mcXrefs      : return TNoteType.Nts;
        case TModuleCode.mcTopics     : return TNoteType.Tpc;
        case TModuleCode.mcBook       : return TNoteType.Doc;
        case TModuleCode.mcDictionary : return TNoteType.WE;
      }
      return TNoteType.ntUndefined;
    }

    public static bool IsValidStrongsGreekNumber(StringBuilder Number) {
      return IsNumberInRange(Number, StrongsGreekLast);
    }

    public static bool IsValidStrongsHebrewNumber(StringBuilder Number) {
      return IsNumberInRange(Number, StrongsHebrewLast);
    }

    private static bool IsNumberInRange(StringBuilder Number, int Last) {
      // Nine digits at most, so the number cannot overflow.
      if (!Common.IsNumber(Number) || Number.Length > 9) return false;
      int N = Common.ToInt(Number);
      return 1 <= N && N <= Last;
    }

    /// <summary>
    /// The book whose name equals Name, ignoring case, or -1.
    /// </summary>
    public int GetBookId(StringBuilder Name) {
      return Array.FindIndex(BookNames, BookName => Common.CompareText(BookName, Name.ToString()));
    }

    private bool IsBook(int Book) {
      return 0 <= Book && Book < BookNames.Length;
    }

    public bool IsSingleChapterBook(int Book) {
      return IsBook(Book) && VersesInChapters[Book].Length == 1;
    }

    /// <summary>
    /// The number of verses in the chapter, which is also its last verse; -1 outside the table.
    /// </summary>
    public int LastVerseInChapter(int Book, int Chapter) {
      if (!IsBook(Book) || Chapter < 1 || Chapter > VersesInChapters[Book].Length) return -1;
      return VersesInChapters[Book][Chapter - 1];
    }

    /// <summary>
    /// With CheckRange, a chapter or verse outside the book gives -1. A book outside the table
    /// always does.
    /// </summary>
    public int BookChapterVerseToVerseNumber(int Book, int Chapter, int Verse, bool CheckRange) {
      if (!IsBook(Book)) return -1;
      if (CheckRange && (Verse < 1 || Verse > LastVerseInChapter(Book, Chapter))) return -1;
      int VerseNumber = FirstVerseOfBook[Book];
      for (int C = 1; C < Chapter && C <= VersesInChapters[Book].Length; C++) {
        VerseNumber = VerseNumber + VersesInChapters[Book][C - 1];
      }
      return VerseNumber + Verse - 1;
    }

    /// <summary>
    /// The inverse of BookChapterVerseToVerseNumber; -1 for all three when the number is outside
    /// the module.
    /// </summary>
    public void VerseNumberToBookChapterVerse(int VerseNumber, out int Book, out int Chapter, out int Verse) {
      Verse = VerseNumber;
      if (VerseNumber >= 1) {
        for (Book = 0; Book < BookNames.Length; Book++) {
          for (Chapter = 1; Chapter <= VersesInChapters[Book].Length; Chapter++) {
            if (Verse <= VersesInChapters[Book][Chapter - 1]) return;
            Verse = Verse - VersesInChapters[Book][Chapter - 1];
          }
        }
      }
      Book = -1;
      Chapter = -1;
      Verse = -1;
    }
  }
}
