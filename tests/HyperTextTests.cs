using System.Linq;
using System.Text;
using CalmeVel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Verse numbers are absolute in the test Bible: Gen has chapters of 31, 25 and 24 verses, so
    /// Exod 1:1 is verse 81, Exod 2:1 verse 103, Jude 1 verse 128 and 1John 1:1 verse 153.
    /// </summary>
    public class HyperTextTests
    {
        static Database Bible()
        {
            Modules.Registry();
            return DBConfiguration.GetDatabaseForModule(new StringBuilder("KJV"));
        }

        static int[] VerseList(string Text, Database DB, int DefaultVerse = 0, int Size = 128)
        {
            int[] Verses = new int[Size];
            if (!DBHyperText.VerseList(new StringBuilder(Text), ref DefaultVerse, ref DB, ref Verses))
                return null;
            return Verses.Skip(1).Take(Verses[0]).ToArray();
        }

        [Fact]
        public void VerseList_GivesAbsoluteVerseNumbers()
        {
            Database DB = Bible();
            Assert.Equal(new[] { 3, 4, 5 }, VerseList("Gen 1:3-5", DB));
            // A list that is full grows for a range's start too.
            Assert.Equal(new[] { 3, 4, 5 }, VerseList("Gen 1:3-5", DB, 0, 1));
            Assert.Equal(new[] { 103 }, VerseList("Exod 2.1", DB));
            // A lone number is a whole chapter, but a verse in a book of one chapter.
            Assert.Equal(Enumerable.Range(32, 25), VerseList("Gen 2", DB));
            Assert.Equal(new[] { 130 }, VerseList("Jude 3", DB));
            Assert.Equal(new[] { 163 }, VerseList("1 John 2:1", DB));
            Assert.Equal(new[] { 106 }, VerseList("Exod II:IV", DB));
            // A verse alone is read in the chapter of the default verse.
            Assert.Equal(new[] { 107 }, VerseList("5", DB, 104));
            // A version switch is listed as the negated handle of the module switched to.
            Assert.Equal(new[] { -DB.Handle, 2 }, VerseList("/KJV Gen 1:2", DB));
        }

        [Fact]
        public void VerseList_FailsOnABadReference()
        {
            Database DB = Bible();
            Assert.Null(VerseList("Xyz 1:1", DB));
            Assert.Null(VerseList("Gen 4:1", DB));
            Assert.Null(VerseList("Gen 1:32", DB));
            Assert.Null(VerseList("", DB));
            Assert.Null(VerseList("Gen : :", DB));
        }

        class Link
        {
            public bool Result;
            public Database Database;
            public int VerseNumber;
            public TNoteType MediaType;
            public int[] Verses = new int[128];
            public StringBuilder Modifier = new StringBuilder();
        }

        static Link Follow(string HyperLink, Database DB, int VerseNumber = 0)
        {
            Link L = new Link { VerseNumber = VerseNumber };
            L.Result = DBHyperText.ProcessHyperLink(new StringBuilder(HyperLink), L.Modifier, DB, out L.Database,
                ref L.VerseNumber, out L.MediaType, ref L.Verses);
            return L;
        }

        [Fact]
        public void ProcessHyperLink_FollowsCrossReferencesAndSeeLinks()
        {
            Database DB = Bible();
            Link CrossReference = Follow("{#Exod 2:1-2}", DB);
            Assert.True(CrossReference.Result);
            Assert.Equal(new[] { 2, 103, 104 }, CrossReference.Verses.Take(3));
            Assert.Equal("KJV", CrossReference.Database.ModuleAbr);

            // A "see" link's last token is one verse, read in the book of the current verse.
            Link See = Follow("see passage 2:1", DB, 81);
            Assert.True(See.Result);
            Assert.Equal(103, See.VerseNumber);
            Assert.Equal(0, See.Verses[0]);

            Link Picture = Follow("see 2:1 @@ photo.JPG", DB, 81);
            Assert.Equal(new object[] { true, 103, TNoteType.Img }, new object[] { Picture.Result, Picture.VerseNumber, Picture.MediaType });

            Link Word = Follow("zie DICT grace", DB);
            Assert.Equal(new object[] { true, "DICT", "grace" }, new object[] { Word.Result, Word.Database.ModuleAbr, Word.Modifier.ToString() });

            Assert.False(Follow("hello 1", DB).Result);
            Assert.False(Follow("see Gen 9:9", DB).Result);
        }

        [Fact]
        public void ProcessHyperLink_FindsStrongsNumbersTopicsAndMedia()
        {
            Database DB = Bible();
            Link Greek = Follow("see definition 430", DB);
            Assert.Equal(new object[] { true, 430, TNoteType.Grk, "GRK" }, new object[] { Greek.Result, Greek.VerseNumber, Greek.MediaType, Greek.Database.ModuleAbr });
            // A number past the Greek range is a Hebrew one, counted from 10000.
            Link Hebrew = Follow("see definition 8000", DB);
            Assert.Equal(new object[] { true, 18000, TNoteType.Heb, "HEB" }, new object[] { Hebrew.Result, Hebrew.VerseNumber, Hebrew.MediaType, Hebrew.Database.ModuleAbr });
            Assert.False(Follow("see definition 9000", DB).Result);
            Link Module = Follow("see HEB 430", DB);
            Assert.Equal(new object[] { true, 10430, "HEB" }, new object[] { Module.Result, Module.VerseNumber, Module.Database.ModuleAbr });

            Database Topics = DBConfiguration.GetDatabaseForModule(new StringBuilder("TPC"));
            Link Topic = Follow("see topic 12", Topics);
            Assert.Equal(new object[] { true, 12, TNoteType.Tpc }, new object[] { Topic.Result, Topic.VerseNumber, Topic.MediaType });
            Assert.False(Follow("see topic 12", DB).Result);
            Link Sound = Follow("see topic 12 @@ song.mp3", Topics);
            Assert.Equal(new object[] { true, TNoteType.SMP, "" }, new object[] { Sound.Result, Sound.MediaType, Sound.Modifier.ToString() });
            Assert.Equal(TNoteType.MMP, Follow("see topic 12 @@ song.wav", Topics).MediaType);
            Assert.Equal(TNoteType.MMP, Follow("see topic 12 @@ film.avi", Topics).MediaType);
            // Numbers past one million are pictures.
            Link Picture = Follow("see topic 1000025", Topics);
            Assert.Equal(new object[] { 25, TNoteType.Img }, new object[] { Picture.VerseNumber, Picture.MediaType });
        }
    }
}
