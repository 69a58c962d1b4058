/*
 * Builds test modules on disk. Folder makes a uniquely named temporary folder holding eight module
 * folders, each with a Version.Dat and, when binary, an empty Text.Dat. Registry then starts
 * DBConfiguration on that folder and sets the User defaults that the hyperlink tests depend on.
 */
using System;
using System.IO;
using CalmeVel;

namespace Tests
{
    /// <summary>
    /// Writes module folders, as a user keeps them, under a new temporary folder.
    /// </summary>
    static class Modules
    {
        /// <summary>
        /// Each book line gives the verses of each chapter, so Gen's 31+25+24 = 80 verses put Exod
        /// 1:1 at verse 81, and Exod's 22+25 = 47 put Jude 1 at verse 128.
        /// </summary>
        public const string Bible = "mcBible\nKing James Version\nGen 31 25 24\nExod 22 25\nJude 25\n1John 10 29\n";

        public static string Folder()
        {
            string Dir = Path.Combine(Path.GetTempPath(), "modules-" + Guid.NewGuid().ToString("N"));
            Write(Dir, "KJV", true, Bible);
            // NTS00 is the only folder without Text.Dat, and its name carries the
            // ModuleControlSuffix that DBVersion appends to a path that does not exist.
            Write(Dir, "NTS00", false, "mcNotes\nStudy Notes\n");
            Write(Dir, "GRK", true, "mcGreek\nGreek Lexicon\n");
            Write(Dir, "HEB", true, "mcHebrew\nHebrew Lexicon\n");
            Write(Dir, "TPC", true, "mcTopics\nTopics\n");
            Write(Dir, "DICT", true, "mcDictionary\nDictionary\n");
            Write(Dir, "XREF", true, "mcXrefs\nCross References\n");
            Write(Dir, "MAPS", true, "mcBook\nBible Maps\n");
            return Dir;
        }

        public static void Write(string Dir, string Name, bool Binary, string Version)
        {
            Directory.CreateDirectory(Path.Combine(Dir, Name));
            File.WriteAllText(Path.Combine(Dir, Name, DBVersion._VersionDatFileName), Version);
            if (Binary)
                File.WriteAllText(Path.Combine(Dir, Name, Database._TextFileName), "");
        }

        /// <summary>
        /// Starts the registry on a new folder of modules, as a program does at its start.
        /// </summary>
        public static string Registry()
        {
            string Dir = Folder();
            DBConfiguration.Constructor(new[] { Dir });
            User.DefaultVersion = "KJV";
            User.DefaultGreekLexicon = "GRK";
            User.DefaultHebrewLexicon = "HEB";
            return Dir;
        }
    }
}
