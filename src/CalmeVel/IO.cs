using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CalmeVel {
  /// <summary>
  /// File and folder helpers for the module files and Bible.Ini.
  /// </summary>
  public static class IO {
    public static string ApplicationDirectory() {
      return AppDomain.CurrentDomain.BaseDirectory;
    }

    public static bool DirectoryExists(string Path) {
      return Directory.Exists(Path);
    }

    /// <summary>
    /// The names, not the full paths, of the folders in Path.
    /// </summary>
    public static string [] DirectoryNames(string Path) {
      string [] Names = Directory.GetDirectories(Path);
      for (int I = 0; I < Names.Length; I++) {
        Names[I] = System.IO.Path.GetFileName(Names[I]);
      }
      return Names;
    }

    public static bool FileExists(string FilePath) {
      return File.Exists(FilePath);
    }

    public static long FileLength(string FilePath) {
      return new FileInfo(FilePath).Length;
    }

    /// <summary>
    /// One builder a line. Returns false, with Lines null, when there is no such file.
    /// </summary>
    public static bool LoadFromFile(out List<StringBuilder> Lines, string FilePath) {
      Lines = null;
      if (!FileExists(FilePath)) return false;
      Lines = new List<StringBuilder>();
      foreach (string Line in File.ReadAllLines(FilePath)) {
        Lines.Add(new StringBuilder(Line));
      }
      return true;
    }

    /// <summary>
    /// The file's bytes in an array ExtraBytes longer than the file, the extra bytes zero.
    /// </summary>
    public static byte [] ReadFileIntoMemory(string FilePath, int ExtraBytes) {
      byte [] Bytes = File.ReadAllBytes(FilePath);
      Array.Resize(ref Bytes, Bytes.Length + ExtraBytes);
      return Bytes;
    }

    /// <summary>
    /// One line a builder. Returns false when the file cannot be written, as in a missing folder.
    /// </summary>
    public static bool SaveToFile(List<StringBuilder> Lines, string FilePath) {
      try {
        using (StreamWriter Writer = new StreamWriter(FilePath)) {
          foreach (StringBuilder Line in Lines) {
            Writer.WriteLine(Line);
          }
        }
      } catch (IOException) {
        return false;
      }
      return true;
    }
  }
}
