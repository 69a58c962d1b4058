/*
 * Exits with 1 unless given exactly one folder. Otherwise it starts DBConfiguration on the
 * arguments, prints one tab-separated row for each registered module, opens the first Bible module
 * to show its abbreviation and note type, and calls Destructor before returning 0.
 */
using System;

namespace CalmeVel.Example {
  /// <summary>
  /// Lists the modules in a folder, opens its first Bible module and writes Bible.Ini into the
  /// folder. Usage: CalmeVel.Example.exe FOLDER
  /// </summary>
  static class Program {
    static int Main(string [] args) {
      if (args.Length != 1) {
        Console.Error.WriteLine("Usage: CalmeVel.Example.exe FOLDER (a folder of module folders)");
        return 1;
      }
      DBConfiguration.Constructor(args);
      Console.WriteLine("{0} module(s) in {1}", DBConfiguration.ModuleCount, args[0]);
      for (int I = 0; I < DBConfiguration.ModuleCount; I++) {
        // Each row is read after SetBibleIniIndex selects entry I, since the Module properties
        // below take no index of their own.
        DBConfiguration.SetBibleIniIndex(I);
        Console.WriteLine("{0}\t{1}\t{2}\t{3}", DBConfiguration.ModuleAbr, DBConfiguration.ModuleTitle,
          Database.ModuleCodeToString(DBConfiguration.ModuleCode), DBConfiguration.ModuleBinary ? "binary" : "text");
      }
      string Bible = DBConfiguration.FindFirstModule(TModuleCode.mcBible);
      if (Bible != G.EmptyString) {
        Database DB = DBConfiguration.GetDatabaseForModule(Bible);
        Console.WriteLine("First Bible module: {0}, note type {1}", DB.ModuleAbr, DB.NoteType);
      }
      DBConfiguration.Destructor();
      return 0;
    }
  }
}
