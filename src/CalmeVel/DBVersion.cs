using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CalmeVel {
  /// <summary>
  /// A module's version file, Version.Dat: one item a line, the module code (a TModuleCode name),
  /// the title, then one line a book, its name and the number of verses of each of its chapters.
  /// A module without books, such as a lexicon, has only the first two lines.
  /// </summary>
  public class DBVersion : BaseClass {
    public static readonly string _VersionDatFileName = "Version.Dat";
    private static readonly string RomanDigits = "IVXLCDM";
    private static readonly int [] RomanValues = new int [] { 1, 5, 10, 50, 100, 500, 1000 };

    public bool Loaded = false;
    public TModuleCode ModuleCode;
    public string ModuleTitle;
    public string [] BookNames = new string [0];
    public int [][] VersesInChapters = new int [0][];

    /// <summary>
    /// DBConfiguration hands a text module's path in without its ModuleControlSuffix ("00"), so
    /// when that folder does not exist the file is read from the folder with the suffix. Loaded
    /// stays false when there is no version file.
    /// </summary>
    public DBVersion(string ModulePath) {
      if (!IO.DirectoryExists(ModulePath)) {
        ModulePath = ModulePath + DBConfiguration.ModuleControlSuffix;
      }
      List<StringBuilder> Lines;
      if (!IO.LoadFromFile(out Lines, Path.Combine(ModulePath, _VersionDatFileName))) return;
      ModuleCode = (TModuleCode)Enum.Parse(typeof(TModuleCode), Lines[0].ToString().Trim());
      ModuleTitle = Lines[1].ToString().Trim();
      int Books = Lines.Count - 2;
      while (Books > 0 && Common.Trim(Lines[Books + 1]).Length == 0) Books--;
      BookNames = new string[Books];
      VersesInChapters = new int[Books][];
      for (int I = 0; I < Books; I++) {
        string [] Items = Lines[I + 2].ToString().Split(new char [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        BookNames[I] = Items[0];
        VersesInChapters[I] = new int[Items.Length - 1];
        for (int J = 1; J < Items.Length; J++) {
          VersesInChapters[I][J - 1] = Common.ToInt(Items[J]);
        }
      }
      Loaded = true;
    }

    protected override void Dispose(bool Disposing) {
      if (!Disposed) {
        BookNames = null;
        VersesInChapters = null;
      }
      Disposed = true;
    }

    /// <summary>
    /// A token that is a Roman numeral in capitals is replaced in place by its digits: "XII"
    /// becomes "12" and "IV" becomes "4". A digit worth less than the one after it is subtracted.
    /// Any other token is left as it is.
    /// </summary>
    public static void RomanNumeralsToArabic(StringBuilder Token) {
      if (Token.Length == 0 || Common.Verify(Token, RomanDigits) != -1) return;
      int Number = 0;
      for (int I = 0; I < Token.Length; I++) {
        int Value = RomanValues[RomanDigits.IndexOf(Token[I])];
        if (I + 1 < Token.Length && Value < RomanValues[RomanDigits.IndexOf(Token[I + 1])]) {
          Number = Number - Value;
        } else {
          Number = Number + Value;
        }
      }
      Token.Length = 0;
      Token.Append(Number);
    }
  }
}
