/*
 * Checks DBConfiguration as a static module registry. The tests cover how Constructor gathers
 * modules from search folders and Bible.Ini, and how lookups by name, kind and handle find them.
 * They also check that Destructor writes Bible.Ini back, and that GetDatabaseForModule shares,
 * drops and reopens Database objects. Module folders come from the Modules helpers, and each test
 * starts by calling Constructor or Modules.Registry(). The Destructor test runs in a separate
 * application domain.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using CalmeVel;
using Xunit;

namespace Tests
{
    public class RegistryTests
    {
        [Fact]
        public void Constructor_ListsEveryModuleSortedOnceKeepsItsIniEntryAndDropsAGoneOne()
        {
            string Dir = Modules.Folder();
            // Bible.Ini lines hold a number, the abbreviation, a code, a quoted title, the path
            // and a flag. KJV's title here differs from the "King James Version" that Destructor
            // writes for a fresh folder, so it shows the entry was kept. OLD has no folder.
            File.WriteAllText(Path.Combine(Dir, "Bible.Ini"), "1 KJV 10 \"Authorized Version\" " + Path.Combine(Dir, "KJV") + " True\n"
                + "1 OLD 10 \"Old Version\" " + Path.Combine(Dir, "OLD") + " True\n");
            // A second search path: its "kjv" is listed already, "KJVA" only starts like it.
            string Dir2 = Dir + "-2";
            Modules.Write(Dir2, "kjv", true, Modules.Bible);
            Modules.Write(Dir2, "KJVA", true, Modules.Bible);
            // A name found in both folders, in any case, is listed only once.
            DBConfiguration.Constructor(new[] { Dir, Dir2 });

            // The list is sorted by name. The eight names other than KJVA come from Dir, and OLD
            // is dropped since its folder is missing.
            Assert.Equal(new[] { "DICT", "GRK", "HEB", "KJV", "KJVA", "MAPS", "NTS", "TPC", "XREF" }, DBConfiguration.ModulesExternal);
            Assert.Equal(9, DBConfiguration.ModuleCount);
            Assert.False(DBConfiguration.FindModuleAbr("OLD"));
            Assert.True(DBConfiguration.FindModuleAbr("kjv"));
            // A successful FindModuleAbr leaves the found module's fields in ModuleAbr,
            // ModuleTitle and the rest, with the abbreviation in its stored case.
            Assert.Equal(new object[] { "KJV", "Authorized Version", TModuleCode.mcBible, TNoteType.Vsn, true, Path.Combine(Dir, "KJV") },
                new object[] { DBConfiguration.ModuleAbr, DBConfiguration.ModuleTitle, DBConfiguration.ModuleCode, DBConfiguration.ModuleNoteType, DBConfiguration.ModuleBinary, DBConfiguration.ModulePath });
            // A text module is listed without the "00" of its folder.
            Assert.True(DBConfiguration.FindModuleAbr("Nts"));
            Assert.Equal(new object[] { "Study Notes", TModuleCode.mcNotes, true, Path.Combine(Dir, "NTS") },
                new object[] { DBConfiguration.ModuleTitle, DBConfiguration.ModuleCode, DBConfiguration.ModuleText, DBConfiguration.ModulePath });
        }

        [Fact]
        public void Lookups_IgnoreCaseAndFindModulesByKind()
        {
            Modules.Registry();
            StringBuilder Abr = new StringBuilder("Heb");
            // The StringBuilder overload leaves the caller's text as it was typed.
            Assert.True(DBConfiguration.FindModuleAbr(Abr));
            Assert.Equal("Heb", Abr.ToString());
            // Indexes follow the sorted list (DICT 0, GRK 1, HEB 2), and an unknown name gives -1.
            Assert.Equal(2, DBConfiguration.GetModuleIndex("hEB"));
            Assert.Equal(-1, DBConfiguration.GetModuleIndex("none"));
            // A user's text module name, with its "_", finds the module and is given back as it was.
            StringBuilder UserAbr = new StringBuilder("_kjv");
            Assert.True(DBConfiguration.FindModuleAbrExt(UserAbr));
            Assert.Equal("_kjv", UserAbr.ToString());
            Assert.Equal("GRK", DBConfiguration.FindFirstModule(TModuleCode.mcGreek));
            Assert.True(DBConfiguration.IsDictionary("dict"));
            Assert.False(DBConfiguration.IsDictionary("KJV"));
            // MAPS is the registry's map module, and the system-map check ignores case too.
            Assert.Equal("MAPS", DBConfiguration.MapModuleAbr);
            Assert.True(DBConfiguration.IsSystemMapModule("maps"));
        }

        static void StartAndEnd()
        {
            // This runs in the separate domain, so the folder arrives as domain data set before
            // the call.
            DBConfiguration.Constructor(new[] { (string)AppDomain.CurrentDomain.GetData("Dir") });
            DBConfiguration.Destructor();
        }

        [Fact]
        public void Destructor_WritesBibleIni()
        {
            string Dir = Modules.Folder();
            // A domain of its own, since the registry cannot start again after its Destructor.
            AppDomain Domain = AppDomain.CreateDomain("Registry", null, AppDomain.CurrentDomain.SetupInformation);
            Domain.SetData("Dir", Dir);
            Domain.DoCallBack(StartAndEnd);
            AppDomain.Unload(Domain);

            // The file is read after Unload, once Destructor in the other domain has written it.
            string[] Lines = File.ReadAllLines(Path.Combine(Dir, "Bible.Ini"));
            // There is one line per module of Dir, in sorted order, so KJV is fourth and NTS
            // sixth. The last field is True for the binary KJV and False for the text module NTS.
            Assert.Equal(8, Lines.Length);
            Assert.Equal("1 KJV 10 \"King James Version\" " + Path.Combine(Dir, "KJV") + " True", Lines[3]);
            Assert.Equal("1 NTS 13 \"Study Notes\" " + Path.Combine(Dir, "NTS") + " False", Lines[5]);
        }

        [Fact]
        public void GetDatabaseForModule_OpensAModuleOnceAndSharesIt()
        {
            Modules.Registry();
            Database DB = DBConfiguration.GetDatabaseForModule(new StringBuilder("kjv"));
            // Names match in any case and give back the same object; each request counts as a
            // user, hence 2.
            Assert.Same(DB, DBConfiguration.GetDatabaseForModule(new StringBuilder("KJV")));
            Assert.Equal(2, DB.UserCount);
            Assert.Equal("KJV", DB.ModuleAbr);
            Assert.Equal(TNoteType.Vsn, DB.NoteType);
            // A database's handle leads back both to its module's index and to the same object.
            Assert.Equal(DBConfiguration.GetModuleIndex("KJV"), DBConfiguration.HandleToIndex(DB.Handle));
            Assert.Same(DB, DBConfiguration.DatabaseForHandle(DB.Handle));
            Assert.True(DBConfiguration.IsValidDatabaseClass(ref DB));
            // A text module opens from its "00" folder.
            Assert.Equal(TNoteType.Nts, DBConfiguration.GetDatabaseForModule(new StringBuilder("NTS")).NoteType);
            Assert.Equal("XREF", DBConfiguration.GetDatabaseForSystemXrefs().ModuleAbr);
            Assert.Null(DBConfiguration.GetDatabaseForModule(new StringBuilder("NONE")));
            // HEB is never opened in this test, so the handle lookup with false gives null;
            // HandleToIndex throws for 9000.
            Assert.Null(DBConfiguration.DatabaseForHandle(DBConfiguration.GetModuleIndex("HEB") + 8000, false));
            Assert.Throws<Exception>(() => DBConfiguration.HandleToIndex(9000));

            // Asked again after its database is dropped, or after all are closed, a module opens anew.
            Assert.Same(DB, DBConfiguration.GetDatabaseForModule("KJV"));
            // Once the database is dropped, the next request opens a new object whose count starts
            // again at 1.
            DBConfiguration.FreeAndNullDatabase("KJV");
            Database Reopened = DBConfiguration.GetDatabaseForModule("KJV");
            Assert.NotSame(DB, Reopened);
            Assert.True(DBConfiguration.IsValidDatabaseClass(ref Reopened));
            Assert.Equal(1, Reopened.UserCount);
            // After all databases are closed the held reference is no longer valid, and
            // IsValidDatabaseClass sets it to null through ref.
            DBConfiguration.CloseAllOpenDatabases();
            Assert.False(DBConfiguration.IsValidDatabaseClass(ref Reopened));
            Assert.Null(Reopened);
            // A fresh open after closing everything still reads the module's verse data.
            Assert.Equal(25, DBConfiguration.GetDatabaseForModule("KJV").LastVerseInChapter(1, 2));

            // With databases open, an open that keeps failing ends in an error instead of retrying.
            DBConfiguration.GetDatabaseForModule("NTS");
            // Task.Run with Wait(10000) turns a hang into a false result instead of a stuck test;
            // both calls must throw exactly Exception.
            Assert.True(Task.Run(() =>
            {
                Assert.Throws<Exception>(() => DBConfiguration.GetDatabaseForModule("NONE"));
                Assert.Throws<Exception>(() => DBConfiguration.GetDatabaseForModule("NONE"));
            }).Wait(10000));
        }
    }
}
