/*
 * Keeps a catalogue of installed modules as lines of tokens loaded from Bible.Ini, reconciles it
 * with the module directories found on disk, and opens and tracks one Database per module.
 * Constructor must run first: it loads the file, marks every line unchecked, checks off or adds a
 * line for each valid directory, drops the lines left unchecked, then copies each field into
 * parallel arrays indexed like BibleIni. Nearly every accessor reads the entry at the shared
 * cursor BibleIniIndex, so a find or SetBibleIniIndex call must come before it. Databases are
 * opened on demand and counted by UserCount, and Destructor closes them and writes the list back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace CalmeVel {
  public static class DBConfiguration {
    /// <summary>
    /// Token positions within one BibleIni line; GetBibleIniItem and SetBibleIniItem pass these
    /// numbers as the token index.
    /// </summary>
    private enum TBibleIni {
                            ModuleControlStatus = 0,
                            ModuleAbr = 1,
                            ModuleCode = 2,
                            ModuleTitle = 3,
                            ModulePath = 4,
                            ModuleBinary = 5,
                           }
    /// <summary>
    /// Starting capacity for the scratch builders and for each new BibleIni line; builders still
    /// grow past it.
    /// </summary>
    private const int ItemSize = 128;
    private const char StatusUnchecked = '0';
    private const char StatusChecked = '1';
    /// <summary>
    /// Added to the module code byte before it is written to the line, and subtracted again on
    /// reading.
    /// </summary>
    const Int32 ModuleCodeBias = 10;

    public static string HDPath = IO.ApplicationDirectory();
    public static string UDPath = Path.GetDirectoryName(Application.ExecutablePath);

    public static string [] Paths = new string [] { Path.GetDirectoryName(Application.ExecutablePath) + @"\UDPath.Dat" };

    public static string BookmarkPath;
    public static readonly string BookmarkDirectory = "Bookmarks";
    
    /// <summary>
    /// One StringBuilder per module line; kept sorted by abbreviation after each add so that
    /// _FindModuleAbr can search it.
    /// </summary>
    static List<StringBuilder> BibleIni = null;
    static string [] ModulesInternal;
    public static string [] ModulesExternal;
    static Database [] Databases;
    static TModuleCode [] ModuleCodes;
    static TNoteType [] ModuleNoteTypes;
    static string [] ModulePaths;
    static string [] ModuleTitles;
    static bool [] ModuleBinaries;
    static string BibleIniPath = null;
    static readonly string BibleIniFilename = "Bible.Ini";
    /// <summary>
    /// Appended to a line when the token a setter needs does not exist yet, so that the line grows
    /// one placeholder token at a time.
    /// </summary>
    static readonly string DummyEntry = " *";
    /// <summary>
    /// Cursor shared by every accessor below; -1 means no entry is selected, and any find leaves it
    /// on the match or at -1.
    /// </summary>
    static Int32 BibleIniIndex = -1;
    static StringBuilder _BibleItem = new StringBuilder(ItemSize);

    public static Int32 DatabaseHandle {
      // Handles are offset by 1000 times the module count; with five modules, entry 2 gets handle
      // 5002, and HandleToIndex reverses this.
      get { return BibleIniIndex + (_DatabaseMultiplier * Databases.Length); }
    }

    public static readonly string ModuleControlSuffix = "00";
    static char ModuleControlStatus {
      get { return BibleIni[BibleIniIndex][0]; }
      // The status is the first character of the line, so a new empty line gets the character
      // appended instead of overwritten.
      set {
        if (BibleIni[BibleIniIndex].Length > 0) {
          BibleIni[BibleIniIndex][0] = value;
        } else {
          BibleIni[BibleIniIndex].Append(value);
        }
      }
    }

    static Int32 _DatabaseMultiplier = 1000;
    public static Boolean InProcess = true;
    static Boolean Disposed = false;
    static StringBuilder _ModuleAbr = new StringBuilder(ItemSize);
    static Database _DB = null;
    /// <summary>
    /// These read the parallel arrays filled by SaveBibleIniInStringFormat at the current cursor,
    /// so they are valid only after Constructor and a successful find.
    /// </summary>
    public static String MapModuleAbr    { get { return _MapModuleAbr; } }
    public static string ModuleAbr       { get { return ModulesExternal[BibleIniIndex]; } }
    public static Boolean ModuleBinary   { get { return ModuleBinaries[BibleIniIndex]; } }
    public static Boolean ModuleText     { get { return !ModuleBinaries[BibleIniIndex]; } }
    public static TModuleCode ModuleCode { get { return ModuleCodes[BibleIniIndex]; } }
    public static Int32 ModuleCount      { get { return ModulesExternal.Length; } }
    static readonly string PocketPCLockedName = "PocketPC";
    static StringBuilder _ModuleBinary = new StringBuilder(8);
    static StringBuilder _ModuleCode_  = new StringBuilder(4);
    static string Quote = "\"";
    static readonly string MapPrefix = "Map";
    static string _MapModuleAbr;
    static StringBuilder _ModuleAbr1  = new StringBuilder(ItemSize);
    static StringBuilder _ModuleAbr2 = new StringBuilder(ItemSize);
    static StringBuilder _ModuleAbrLower = new StringBuilder(ItemSize);

    public static TModuleCode _ModuleCode {
      get {
        GetBibleIniItem(TBibleIni.ModuleCode, _ModuleCode_);
        // The stored token holds the code plus the bias; a stored "13" gives code byte 3, which is
        // cast to TModuleCode.
        return (TModuleCode)((byte)(Common.ToInt(_ModuleCode_) - ModuleCodeBias));
      }
      set {
        _ModuleCode_.Length = 0;
        // Appending the sum writes its decimal digits, so code 3 is stored as "13".
        _ModuleCode_.Append((byte)value + ModuleCodeBias);
        SetBibleIniItem(TBibleIni.ModuleCode, _ModuleCode_);
      }
    }

    public static Database ModuleDatabase {
      get { return Databases[BibleIniIndex]; }
      set { Databases[BibleIniIndex] = value; }
    }

    public static TNoteType ModuleNoteType   { get { return ModuleNoteTypes[BibleIniIndex]; } }
    public static string ModulePath          { get { return  ModulePaths[BibleIniIndex]; } }
    public static String ModuleTitle         { get { return  ModuleTitles[BibleIniIndex]; } }

    private static void AddDirectoryToBibleIni(string DirectoryName, string DirectoryFullName) {
      // A directory counts as text when it lacks the file IsModuleBinary looks for; text directory
      // names must end in the control suffix.
      bool ModuleIsText = IsModuleText(DirectoryFullName);
      if (ModuleIsText) {
        if (ModuleControlSuffix != DirectoryName.Substring(DirectoryName.Length - 2, 2)) {
          Debug.SignalError("DBConfigure:AddDirectoryToBibleIni Invalid Text Module:", DirectoryFullName);
        }
        // For a text module the "00" suffix is dropped from both the name and the path, so "ABC00"
        // is catalogued as "ABC" with its path shortened the same way.
        DirectoryName = DirectoryName.Remove(DirectoryName.Length - 2, 2);  // Remove the tail string
        DirectoryFullName = DirectoryFullName.Remove(DirectoryFullName.Length - 2, 2);
      }
      Common.Assign(_BibleItem, DirectoryName);
      // Found entries only get rechecked, keeping their stored title, code and path; new ones read
      // these from the version file.
      if (!_FindModuleAbr(_BibleItem)) {
        using (DBVersion DBVer = new DBVersion(DirectoryFullName)) {
          BibleIni.Add(new StringBuilder(ItemSize));
          BibleIniIndex = BibleIni.Count - 1;
          ModuleControlStatus = StatusChecked;
          ModuleAbrSet(_BibleItem);
          _ModuleCode = DBVer.ModuleCode;
          ModuleBinarySet(!ModuleIsText);
          ModuleTitleSet(Common.Assign(_BibleItem, DBVer.ModuleTitle));
          ModulePathSet(Common.Assign(_BibleItem, DirectoryFullName));
          // Sorting after every add keeps the order _FindModuleAbr needs for the next directory.
          SortBibleIni();
        }
      } else {
        ModuleControlStatus = StatusChecked;
      }
    }
    public static void CloseAllOpenDatabases() {
      if (Databases != null) {
        for (int I = Databases.GetLowerBound(0); I <= Databases.GetUpperBound(0); I++) {
          Database.Close(ref Databases[I]);
        }
      }
      _DB = null;
    }

    public static void FreeAndNullDatabase(string ModuleAbr) {
      if (FindModuleAbr(ModuleAbr)) {
        // Clears this module's slot and the single cached reference, so the next
        // GetDatabaseForModule call builds a new Database for it.
        ModuleDatabase = null;
        _DB = null;
      } else {
        Debug.SignalError("DBConfiguration.FreeAndNullDatabase module not found: ", ModuleAbr);
      }
    }

    public static Database DatabaseForHandle(int Handle) {
      return DatabaseForHandle(Handle, true);
    }
    public static Database DatabaseForHandle(int Handle, bool OpenDatabase) {
      // The index is still used after an out-of-range error is signalled by HandleToIndex.
      Handle = HandleToIndex(Handle);
      if (OpenDatabase && (Databases[Handle] == null)) {
        // Loading sets UserCount to 1; the slot stays null if the open fails or OpenDatabase is
        // false, and null is returned.
        GetDatabaseForModule(ModulesExternal[Handle]);  // Get the database into memory
      }
      SetBibleIniIndex(Handle);
      return Databases[Handle];
    }

    public static int HandleToIndex(int Handle) {
      // Subtracts the same offset DatabaseHandle added, which depends on the module count at the
      // time of the call.
      Handle = Handle - (_DatabaseMultiplier * Databases.Length);
      if (Databases.GetLowerBound(0) > Handle || Handle > Databases.GetUpperBound(0)) {
        Debug.SignalError("DatabaseForHandle: Invalid Handle :" + Handle.ToString());
      }
      return Handle;
    }

    public static void CheckForDataPath() {
    }
    public static void Constructor(string [] Paths) {
      // Status marks are reset first so that only lines matched by a directory in
      // ProcessDirectories survive the deletion step.
      BibleIni = LoadBibleIniFile(Paths);
      for (int I = 0; I < BibleIni.Count; I++) {
        BibleIniIndex = I;
        ModuleControlStatus = StatusUnchecked;
      }
      ProcessDirectories(Paths);
      DeleteUncheckedBibleIniEntries();
      // Must follow the deletion, because the parallel arrays are sized from and indexed like the
      // final BibleIni.
      SaveBibleIniInStringFormat();
      SetMapModuleAbr();
      InProcess = false;
    }

    public static void Destructor() {
      // Repeated calls do nothing after the first, because Disposed stays set.
      if (!Disposed) {
        CloseAllOpenDatabases();
        // Writes to BibleIniPath, the path from LoadBibleIniFile: the one that loaded, or the last
        // one tried when none did.
        SaveBibleIniFile();
        BibleIni = null;
        Databases = null;
        ModuleBinaries = null;
        ModuleCodes = null;
        ModulesExternal = null;
        ModulesInternal = null;
        ModuleNoteTypes = null;
        ModulePaths = null;
        ModuleTitles = null;
        _DB = null;
        _ModuleAbr = null;
        _ModuleAbr1 = null;
        _ModuleAbr2 = null;
      };
      Disposed = true;
    }

    private static void DeleteUncheckedBibleIniEntries() {
      // Runs backwards so that RemoveAt only shifts entries already visited.
      for (int I = BibleIni.Count - 1; I >= 0; I--) {
        BibleIniIndex = I;
        if (ModuleControlStatus != StatusChecked) {
          BibleIni.RemoveAt(I);
        }
      }
    }
    public static string FindFirstModule(TModuleCode ModuleCode) {
      // Scans in abbreviation order, so the alphabetically first module with the code wins.
      for (int I = 0; I < BibleIni.Count; I++) {
        BibleIniIndex = I;
        if (DBConfiguration.ModuleCode == ModuleCode) { return ModuleAbr; }
      }
      // When no module has the code, Greek, Hebrew and Notes return G.EmptyString quietly, while
      // Topics and Book also signal a continuing error.
      switch (ModuleCode) {
        case TModuleCode.mcGreek      : { break; }
        case TModuleCode.mcHebrew     : { break; }
        case TModuleCode.mcNotes      : { break; }
        case TModuleCode.mcTopics     :
        case TModuleCode.mcBook       : { Debug.SignalErrorContinue("Unable to find Module Code " + Database.ModuleCodeToString(ModuleCode)); break; }
      }
      return G.EmptyString;
    }

    public static Boolean FindModuleAbr(string ModuleAbr) {
      Common.Assign(_ModuleAbr, ModuleAbr);
      return FindModuleAbr(_ModuleAbr);
    }
    public static Boolean FindModuleAbrExt(StringBuilder ModuleAbr) {
      // On a miss the name is converted between its user text and compiled forms and tried once
      // more, and then converted back, so the builder ends as it started.
      bool Found = FindModuleAbr(ModuleAbr);
      if (!Found) {
        if (Common.IsUserTextModuleName(ModuleAbr)) {
          Common.MakeCompiledModuleNameFromUserTextModuleName(ModuleAbr);

          Found = FindModuleAbr(ModuleAbr);

          //  We restore the user module abrevitation back to the regular module abrevitation
          Common.MakeUserTextModuleNameFromCompiledModuleName(ModuleAbr);
        } else {

          //  We need to assgin the regular module abrevitation to ModuleAbr, but we call the 
          //  function with an user module abrevitation
          Common.MakeUserTextModuleNameFromCompiledModuleName(ModuleAbr);

          Found = FindModuleAbr(ModuleAbr);

          //  We need to assgin the user module abrevitation to ModuleAbr so we can call the
          //  calling statement again with an user module abrevitation.
          Common.MakeCompiledModuleNameFromUserTextModuleName(ModuleAbr);
        }
      }
      return Found;
    }
    public static Boolean FindModuleAbr(StringBuilder ModuleAbr) {
      // ModulesInternal holds the abbreviations in local lower case, so a lower-cased copy is looked
      // up, and the caller's builder is left as it is.
      Common.Assign(_ModuleAbrLower, ModuleAbr);
      DBFontsMap.ToLocalLower(_ModuleAbrLower);
      // Uses the arrays built by SaveBibleIniInStringFormat; an out-of-range result sets the
      // cursor to -1 and returns false.
      return SetBibleIniIndex(Common.LookupWord(_ModuleAbrLower, ModulesInternal));
    }

    /// <summary>
    /// This is a binary search over BibleIni, so the list must be sorted by abbreviation. Each
    /// entry's whole abbreviation is compared without case, in the order SortBibleIni sorts by.
    /// </summary>
    private static bool _FindModuleAbr(StringBuilder ModuleAbr) {
      int L = 0;
      int U = BibleIni.Count - 1;
      int I = -1;
      if (U >= 0) {
        // The loop stops once L and U are equal or adjacent, and then both are compared; with one
        // entry, L and U are both 0 and the loop is skipped.
        while ((U - L) > 1) {
          I = (U + L) / 2;
          SetBibleIniIndex(I); ModuleAbrGet(_ModuleAbr1);
          if (Common.CompareText(_ModuleAbr1, ModuleAbr) > 0) {
            U = I; //search lower half
          }
          else {
            L = I; //search upper half
          }
        }
        SetBibleIniIndex(L); ModuleAbrGet(_ModuleAbr1);
        if (Common.CompareText(_ModuleAbr1, ModuleAbr) == 0) {
          I = L;
        }
        else {
          SetBibleIniIndex(U); ModuleAbrGet(_ModuleAbr1);
          if (Common.CompareText(_ModuleAbr1, ModuleAbr) == 0) {
            I = U;
          }
          else {
            I = -1;
          }
        }
      }
      SetBibleIniIndex(I);
      return (I != -1);
    }

    static int FindLeastUsedDatabaseIndex() {
      int Index = -1;
      int LeastUserCount = Int32.MaxValue;
      for (int I = Databases.GetLowerBound(0); I <= Databases.GetUpperBound(0); I++) {
        if (Databases[I] != null) {
          // The >= comparison makes ties go to the later index; -1 comes back only when no
          // database is open.
          if (LeastUserCount >= Databases[I].UserCount) {
            LeastUserCount = Databases[I].UserCount;
            Index = I;
          }
        }
      }
      return Index;
    }
    static void GetBibleIniItem(TBibleIni Item, StringBuilder SB) {
      Common.Token(BibleIni[BibleIniIndex], (Int32)Item, SB);
    }
    public static Int32 GetModuleIndex(string ModuleAbr) {
      // A miss leaves the cursor at -1, which is what is returned.
      FindModuleAbr(ModuleAbr);
      return BibleIniIndex;
    }

    public static Database GetDatabaseForModule(string ModuleAbr) {
      if (ModuleAbr == G.EmptyString) { return null; }
      // _DB caches the database last returned; asking for the same abbreviation again only adds
      // one to its UserCount.
      if (_DB != null) {
        if (_DB.ModuleAbr == ModuleAbr) {
          _DB.UserCount = _DB.UserCount + 1;
          return _DB;
        } else {
          _DB = null;
        }
      }
      Boolean ACloseDatabaseAttempt = false;
      // This loop retries the open. When a database is open and the open fails, the least used
      // database is closed once, memory is collected, and the loop tries again; when it fails
      // again, the error below is signalled.
      while (_DB == null) {
        Common.Assign(_ModuleAbr, ModuleAbr);
        _DB = GetDatabaseForModule(_ModuleAbr);
        if (_DB == null) {
          switch (OpenDatabaseCount()) {
            // This code executes only if open failed
            case 1: { goto default; }  // The one open database is closed to make room, as with more
            case 0: { Debug.SignalError("Critical Error: Out of memory. Program shutting down"); break; }  // In this condition, _DB will never be non-null and loop execution will be unconditionally infinite
            default: {
                        if (!ACloseDatabaseAttempt) {
                          // Reached only when at least one database is open, so the index found is
                          // valid.
                          int Index = FindLeastUsedDatabaseIndex();
                          Database.Close(ref Databases[Index]);
                        } else {
                          goto case 0;
                        }
                        Common.GarbageCollect();
                        ACloseDatabaseAttempt = true; // on second attempt, give up, so we can signal an error above
                        break;
                      }
          } // case
        } // if
      } // while
      return _DB;
    }

    public static Database GetDatabaseForModule(StringBuilder ModuleAbr) {
      // On success the cursor stays on the found entry, so ModuleDatabase, ModulePath and
      // DatabaseHandle below all refer to that module.
      if (FindModuleAbrExt(ModuleAbr)) {
        if (ModuleDatabase == null) {
          Common.GarbageCollect();
          Database DB = new Database(ModulePath);  // This is a large memory allocation
          // A failed open returns null; the string overload uses this null to close another
          // database and retry.
          if (!(DB.Open())) {
            Database.Close(ref DB);
            Common.GarbageCollect();
            return null;
          }
          Common.GarbageCollect();
          DB.UserCount = 1;
          ModuleDatabase = DB;
          DB.Handle = DatabaseHandle;
          DB = null;  // Database['s are tracked in DBConfiguration:Databases
        } else {
          ModuleDatabase.UserCount = ModuleDatabase.UserCount + 1;
        }
        return ModuleDatabase;
      } else {
        Debug.SignalErrorContinue("GetDatabaseForModule: not found", ModuleAbr.ToString());
        return null;
      }
    }
    public static Database GetDatabaseForSystemXrefs() {
      for (int I = 0; I < BibleIni.Count; I++) {
        BibleIniIndex = I;
        // Returns the first module in abbreviation order whose code is mcXrefs, or null when none
        // has it.
        if (TModuleCode.mcXrefs == ModuleCode) { return GetDatabaseForModule(ModuleAbr); }
      }
      return null;
    }
    private static bool IsModuleBinary(string FullDirectoryName) {
      // Binary when the directory holds the file named by Database._TextFileName.
      return IO.FileExists(Path.Combine(FullDirectoryName, Database._TextFileName));
    }
    private static bool IsModuleText(string FullDirectoryName) {
      return !IsModuleBinary(FullDirectoryName);
    }
    public static Boolean IsDictionary(string ModuleAbr) {
      bool Dict = false;
      if (FindModuleAbr(ModuleAbr)) {
        Dict = (ModuleCode == TModuleCode.mcDictionary);
      }
      return Dict;
    }
    public static Boolean IsPocketPCLocked() {
        return false;
    }
    public static Boolean IsSystemMapModule(string ModuleAbr) { return Common.CompareModuleAbr(_MapModuleAbr, ModuleAbr); }
    public static Boolean IsValidDatabaseClass(ref Database X) {
      if (Databases != null) {
        for (int I = Databases.GetLowerBound(0); I <= Databases.GetUpperBound(0); I++) {
          // Compares references, not contents; an untracked database reference is set to null by
          // the line after the loop.
          if (Object.ReferenceEquals(Databases[I], X)) return true;
        }
      }
      X = null; return false;
    }
    private static Boolean IsValidDirectory(string FullDirectoryName) {
      // A subdirectory is a module candidate only if it holds the version file.
      return IO.FileExists(Path.Combine(FullDirectoryName, DBVersion._VersionDatFileName));
    }

    // Note: does a case-insesitive string comparison... UCSR.dat IS a valid file name (ucsr is valid Bible module)
    private static Boolean IsValidModule(string ModuleAbr, bool PocketPCLocked, string[] BaseModules) {
      bool Result = true;
      // IsPocketPCLocked returns false, so as called from ProcessDirectories every candidate
      // passes; when locked, the name must match one of BaseModules.
      if (PocketPCLocked) {
        Result = false;
        for (int I = BaseModules.GetLowerBound(0); I <= BaseModules.GetUpperBound(0); I++) {
          if (Common.CompareModuleAbr(ModuleAbr, BaseModules[I])) {
            Result = true;
            break;
          }
        }
      }
      return Result;
    }
    private static List<StringBuilder> LoadBibleIniFile(string [] Paths) {
      List<StringBuilder> Result = null;  // Seek for bibles in sequence of containing directories
      for (int I = Paths.GetLowerBound(0); I <= Paths.GetUpperBound(0); I++) {
        BibleIniPath = Path.Combine(Paths[I], BibleIniFilename);
        // Stops at the first path whose file loads, so earlier paths take precedence; when none
        // loads an empty list is used.
        if (IO.LoadFromFile(out Result, BibleIniPath)) break;
      }
      if (Result == null) {
        Result = new List<StringBuilder>();
      }
      return Result;
    }
    private static void ModuleAbrGet(StringBuilder ModuleAbr) {
      GetBibleIniItem(TBibleIni.ModuleAbr, ModuleAbr);
    }
    private static void ModuleAbrSet(StringBuilder ModuleAbr) {
      SetBibleIniItem(TBibleIni.ModuleAbr, ModuleAbr);
    }
    public static void ModuleBinaryGet(StringBuilder ModuleBinary) {
      GetBibleIniItem(TBibleIni.ModuleBinary, ModuleBinary);
    }
    private static void ModuleBinarySet(Boolean Binary) {
      _ModuleBinary.Length = 0;
      // Appending a Boolean writes "True" or "False", which SaveBibleIniInStringFormat compares
      // with Boolean.TrueString.
      _ModuleBinary.Append(Binary);
      SetBibleIniItem(TBibleIni.ModuleBinary, _ModuleBinary);
    }
    public static void ModulePathGet(StringBuilder ModulePath) {
      GetBibleIniItem(TBibleIni.ModulePath, ModulePath);
    }
    private static void ModulePathSet(StringBuilder ModulePath) {
      SetBibleIniItem(TBibleIni.ModulePath, ModulePath);
    }
    public static void ModuleTitleGet(StringBuilder ModuleTitle) {
      GetBibleIniItem(TBibleIni.ModuleTitle, ModuleTitle);
    }
    private static void ModuleTitleSet(StringBuilder ModuleTitle) {
      SetBibleIniItem(TBibleIni.ModuleTitle, ModuleTitle);
    }
    private static int OpenDatabaseCount() {
      Int32 Total = 0;
      for (int I = Databases.GetLowerBound(0); I <= Databases.GetUpperBound(0); I++) { if (Databases[I] != null) Total = Total + 1; }
      return Total;
    }
    private static void ProcessDirectories(string [] Paths) {
      var PocketPCLocked = IsPocketPCLocked();
      var BaseModules = new string[0];
      for (int X = 0; X < Paths.Length; X++) {
        string BasePath = Paths[X];
        if (IO.DirectoryExists(BasePath)) {
          // Directories from every path are merged; a name found under two paths is added once,
          // from the first, and only rechecked after that.
          foreach (string Subdirectory in IO.DirectoryNames(BasePath)) {
            if (IsValidDirectory(Path.Combine(BasePath, Subdirectory))) {
              if (IsValidModule(Subdirectory, PocketPCLocked, BaseModules)) {
                AddDirectoryToBibleIni(Subdirectory, Path.Combine(BasePath, Subdirectory));
              }
            }
          }
        }
      }
    }

    private static bool SaveBibleIniFile() {
      return IO.SaveToFile(BibleIni, BibleIniPath);
    }

    private static void SaveBibleIniInStringFormat() {
      // Save in string format for fast indexing
      Databases = new Database[BibleIni.Count];
      ModulesInternal = new string [BibleIni.Count];
      ModulesExternal = new string[BibleIni.Count];
      ModuleBinaries = new Boolean[BibleIni.Count];
      ModuleTitles = new string[BibleIni.Count];
      ModulePaths = new string[BibleIni.Count];
      ModuleCodes = new TModuleCode[BibleIni.Count];
      ModuleNoteTypes = new TNoteType[BibleIni.Count];
      // All fields are read through one shared builder, so each is copied to a string before the
      // next read overwrites it.
      for (int I = ModulesInternal.GetLowerBound(0); I <= ModulesInternal.GetUpperBound(0); I++) {
        SetBibleIniIndex(I);
        ModuleAbrGet(_BibleItem); ModulesExternal[I] = _BibleItem.ToString();
        // The external name is captured before lower-casing; the lower-cased copy is what
        // FindModuleAbr searches.
        DBFontsMap.ToLocalLower(_BibleItem); ModulesInternal[I] = _BibleItem.ToString();
        ModuleBinaryGet(_BibleItem); ModuleBinaries[I] = (_BibleItem.ToString() == Boolean.TrueString);
        ModulePathGet(_BibleItem); ModulePaths[I] = _BibleItem.ToString();
        ModuleTitleGet(_BibleItem); ModuleTitles[I] = _BibleItem.ToString();
        ModuleCodes[I] = _ModuleCode;
        ModuleNoteTypes[I] = Database.ModuleCodeToNoteType(_ModuleCode);
      }
    }

    public static Boolean SetBibleIniIndex(int X) {
      if ((0 <= X) && (X < BibleIni.Count)) {
        BibleIniIndex = X;
        return true;
      } else {
        BibleIniIndex = -1;
        return false;
      }
    }

    static void SetBibleIniItem(TBibleIni Item, StringBuilder SB) {
      Int32 Start, Length;
      do {
        // Missing tokens are added as placeholders until the requested position exists, so setting
        // the title on a line with two tokens appends two placeholders.
        Length = Common.TokenSubstring(BibleIni[BibleIniIndex], (Int32)Item, out Start);
        if (Length == 0) { BibleIni[BibleIniIndex].Append(DummyEntry); }
      } while (Length == 0);
      // A value containing a space is wrapped in quotes; the caller's builder itself is changed by
      // this.
      if (Common.Pos(' ', SB) >= 0) {
        SB.Insert(0, Quote);
        SB.Append(Quote);
      }
      Common.Replace(BibleIni[BibleIniIndex], Start, Length, SB);
    }
    private static void SetMapModuleAbr() {
      _MapModuleAbr = G.EmptyString;
      for (int I = 0; I < BibleIni.Count; I++) {
        BibleIniIndex = I;
        // The abbreviation must be longer than the prefix and start with it, so "Map" alone is
        // skipped while "MapX" is taken; the first match in sort order wins.
        if ((ModuleAbr.Length > MapPrefix.Length) && Common.CompareModuleAbr(ModuleAbr.Substring(0, MapPrefix.Length), MapPrefix)) {
          _MapModuleAbr = ModuleAbr;
          break;
        }
      }
    }

    private static void SortBibleIni() {
      int I, J, M, Span;
      // calculate initial span
      M = BibleIni.Count;

      // pass through the array until trivially sorted
      // perform shell insertion on alternate elements

      for (Span = M / 2; Span > 0; Span = Span / 2) {
        // Gap insertion sort: the span halves each pass, so with five entries the spans are 2 and
        // then 1, and the last pass is a plain insertion sort.
        for (I = Span; I < M; I++) {
          //
          // Shell sort compares elements on either side
          // of the span, interchanging when necessary and
          // reducing the span until everything is sorted
          //
          for (J = I - Span; J >= 0; J = J - Span) {
            SetBibleIniIndex(J);
            ModuleAbrGet(_ModuleAbr1); DBFontsMap.ToLocalLower(_ModuleAbr1);
            SetBibleIniIndex(J + Span);
            ModuleAbrGet(_ModuleAbr2); DBFontsMap.ToLocalLower(_ModuleAbr2);
            // Both sides are lower-cased first, so the order does not depend on case; swapping the
            // line references moves whole entries.
            if (Common.Compare(_ModuleAbr1, _ModuleAbr2) <= 0) break;
            StringBuilder X = BibleIni[J];
            BibleIni[J] = BibleIni[J + Span];
            BibleIni[J + Span] = X;
          }
        }
      }
      // Sorting moves lines, so the cursor no longer names a known entry and is cleared.
      BibleIniIndex = -1;
    }
  }
}
