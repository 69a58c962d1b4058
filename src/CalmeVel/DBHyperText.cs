/*
 * Parses the text of a note's hypertext link into a target: a database, a verse or entry number, a
 * media note type and, for verse references, a list of verse numbers. ProcessHyperLink reads the
 * first token as a verb. It then either hands the link to CaseParseHyperLink or parses it directly
 * as a verse list. CaseParseHyperLink splits off a modifier after " @@ ", picks a note type and
 * routes the last token to the numeric or non-numeric handler. VerseList normalizes the reference
 * text, joins numbered book names and runs a table-driven state machine over pairs of adjacent
 * tokens, adding single verses and ranges to Verses. That array keeps its entry count in element 0
 * and may be swapped for a larger one, which is why it passes by ref throughout. The static
 * StringBuilder buffers are shared by every call, so each call overwrites what an earlier one left
 * in them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ionic.Zlib;

namespace CalmeVel
{
    internal static class DBHyperText
    {
        public const int RangeOfVerses = 0;
        /// <summary>
        /// Action codes stored in ActionTable, on which VerseList switches. atColNum, atDshBk and
        /// atDshNum have no case there, so those token pairs do nothing and the number after a
        /// colon or dash is handled on the next step, when it has become the previous token.
        /// </summary>
        private const int atError = 0;  
        private const int atBkNum = 1;  
        private const int atBkDsh = 2;  
        private const int atNumBk = 3;  
        private const int atNumNum = 4;  
        private const int atNumCol = 5;  
        private const int atNumDsh = 6;  
        private const int atColNum = 7;  
        private const int atDshBk = 8;  
        private const int atDshNum = 9;  
        private const int atEnd = 10;  
        private const int atVrsn = 11;  
        /// <summary>
        /// Verse sentinel meaning "through the last verse of the chapter", kept apart from -1,
        /// which marks a chapter or verse not yet set.
        /// </summary>
        private const int LastVerseInChapterValue = -2;  
        /// <summary>
        /// ToNumber turns a '@' token into that sentinel; PrepareHypertextString produces one from
        /// each '$' in the input.
        /// </summary>
        private const char EndOfChapter = '@';  


        #region Data Definition Section
        /// <summary>
        /// Kind of the link's first token as NoteCommand classifies it; ProcessHyperLink follows
        /// only See, CrossReference and Number and returns false for the others.
        /// </summary>
        private enum TCommand
        {
          Undefined,
          See,
          CrossReference,
          Number,
          Comment
        }

        /// <summary>
        /// Holds the second token and then the last token of the link while CaseParseHyperLink
        /// runs; because it is shared, the order of calls there matters.
        /// </summary>
        private static StringBuilder _Item = new StringBuilder(16);
        /// <summary>
        /// Separates the link from a trailing modifier, such as a media file name, in
        /// ExtractHyperLinkModifier.
        /// </summary>
        private static System.String LocateStringDelimiter = " @@ ";
        /// <summary>
        /// Parallel to HyperTextVerbTypes: a verb matched at an index takes the type at the same
        /// index, so both arrays must keep the same length and order.
        /// </summary>
        private readonly static string[] HyperTextVerbs                 = new string[] { "see", "zie", "siehe", "voir", "==>", "exec", "goto", "vide", "#", "*" };
        private readonly static TCommand[] HyperTextVerbTypes           = new TCommand[] { TCommand.See, TCommand.See, TCommand.See, TCommand.See, TCommand.See, TCommand.See, TCommand.See, TCommand.See, TCommand.CrossReference, TCommand.Comment };
        /// <summary>
        /// Parallel to HyperTextVerbModifierTypes in the same way; the second token of a See or
        /// number link is looked up here.
        /// </summary>
        private readonly static string[] HyperTextVerbModifiers         = new string[] { "definition", "definitie", "définition", "d‚finition", "ñòàòüþ", "topic", "onderwerp", "artikel", "thema", "thème", "thŠme", "figure", "figuur", "table", "tabel", "map", "kaart", "picture", "afbeelding", "foto", "carte", "image", "diagram", "êàðòó", "ðèñóíîê", "êàðòó", "note", "notitie", "commentaar", "notiz", "êîììåíòàðèé", "passage", "bibelstelle", "ñòèõ" };
        private readonly static TNoteType[] HyperTextVerbModifierTypes  = new TNoteType[] { TNoteType.Grk, TNoteType.Grk, TNoteType.Grk, TNoteType.Grk, TNoteType.Grk, TNoteType.Tpc, TNoteType.Tpc, TNoteType.Tpc, TNoteType.Tpc, TNoteType.Tpc, TNoteType.Tpc, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Img, TNoteType.Nts, TNoteType.Nts, TNoteType.Nts, TNoteType.Nts, TNoteType.Nts, TNoteType.Vsn, TNoteType.Vsn, TNoteType.Vsn };
        /// <summary>
        /// Indexed by the numeric value of a TMedia result in MultiMediaNoteType, so its order has
        /// to follow that enum's values.
        /// </summary>
        private readonly static TNoteType[] MultiMediaTypes = new TNoteType[] { TNoteType.ntUndefined, TNoteType.Img, TNoteType.SMP, TNoteType.MMP };
        private readonly static System.String AVIVideo = ".avi";
        private readonly static System.String JPeg = ".jpg";
        private readonly static System.String MPeg = ".mpg";
        private readonly static System.String MPeg3 = ".mp3";
        private readonly static System.String WaveFile = ".wav";
        /// <summary>
        /// Extensions matched at the end of a modifier, with MediaTypes giving the media kind at
        /// the same index.
        /// </summary>
        private readonly static System.String[] MediaFileTypes = new System.String[] {AVIVideo, JPeg, MPeg, MPeg3, WaveFile};
        private readonly static TMedia[] MediaTypes = new TMedia[] { TMedia.mtVideo, TMedia.mtImage, TMedia.mtVideo, TMedia.mtSound, TMedia.mtSound };
        /// <summary>
        /// A slash followed by a space; PrepareHypertextString drops the space so the slash and
        /// version name form one token of type 5.
        /// </summary>
        private readonly static System.String VersionMarkers = "/ ";

        /// <summary>
        /// Abbreviations removed from a reference before parsing so they do not become tokens.
        /// </summary>
        private readonly static string[] Comments = new string[] { "cf.", "ff.", "f.", "f;", "f,", "&c" };
        /// <summary>
        /// Appended to the prepared text; its '$' token is type 4, which lets the last real token
        /// be handled and then ends the loop.
        /// </summary>
        private readonly static string EndOfText = " $";
        private static StringBuilder _Command = new StringBuilder();
        /// <summary>
        /// Rows are the previous token's type and columns the current one's, as returned by
        /// VerseListTokenType: 0 book name, 1 number or '@', 2 colon, 3 dash, 4 end, 5 version
        /// marker. For example, a number followed by a colon gives atNumCol, and a pair starting
        /// with the end token gives atEnd unless a version marker follows.
        /// </summary>
        private readonly static int[,] ActionTable = new int[,]
        {
          { atError, atBkNum,  atError,  atBkDsh,  atBkDsh,  atError },
          { atNumBk, atNumNum, atNumCol, atNumDsh, atNumNum, atNumBk },
          { atError, atColNum, atError,  atError,  atError,  atError },
          { atDshBk, atDshNum, atError,  atError,  atError,  atError },
          { atEnd,   atEnd,    atEnd,    atEnd,    atEnd,    atError },
          { atVrsn,  atVrsn,   atError,  atError,  atError,  atError }
        };
        /// <summary>
        /// Previous and next token buffers shared by VerseList and CombineBookNumberWithBookName.
        /// </summary>
        private static StringBuilder _PreviousItem = new StringBuilder();
        private static StringBuilder _NextItem = new StringBuilder();
        #endregion

          #region code
          private static void AddVersesToVerseList(ref int[] Verses, int FromVerse, int ToVerse)
          {
            // Reserves room for the whole range, and at least for FromVerse, before any write,
            // because ExpandVerseListArray may return a new array. A range's start is added with
            // ToVerse 0, which gives no size of its own.
            int I = Math.Max(ToVerse - FromVerse + 1, 1);
            Verses = ExpandVerseListArray(Verses, I);
            // With an empty list Verses[0] is 0 and index 0 is compared, so the start is appended
            // unless FromVerse is 0. Skipping a start equal to the last entry lets a range whose
            // start was already added with ToVerse 0 close without a duplicate: with 16 last, a
            // call for 16 to 18 appends only 17 and 18.
            if (Verses[Verses[0]] != FromVerse)
            {
              Verses[0]++;
              Verses[Verses[0]] = FromVerse;
            }
            // A range whose end lies below its start adds nothing beyond the start.
            I = FromVerse + 1;
            while (I <= ToVerse)
            {
              Verses[0]++;
              Verses[Verses[0]] = I;
              I++;
            }
          }


          /// <summary>
          /// Returns true when the link resolves. HyperLinkDatabase, VerseNumber, MediaType and
          /// Verses then describe the target, and HyperLinkModifier holds any text after the
          /// delimiter that was not used as a media name. Other verbs return false with the outputs
          /// reset.
          /// </summary>
          public static bool ProcessHyperLink(StringBuilder HyperLink, StringBuilder HyperLinkModifier, Database DefaultDatabase,
            out Database HyperLinkDatabase, ref int VerseNumber, out TNoteType MediaType, ref int[] Verses)
          {
            bool Result = false;
            
            Common.Translate(HyperLink, "  ", "{}");
            Common.Trim(HyperLink);
            HyperLinkDatabase = DefaultDatabase;
            // Verses[0] is the entry count, so setting it to 0 empties the list without
            // reallocating.
            Verses[0] = 0;
            HyperLinkModifier.Length = 0;
            // The verb is the first token; NoteCommand lowercases _Command in place.
            Common.Token(HyperLink, 0, _Command);
            MediaType = TNoteType.ntUndefined;
            switch (NoteCommand(_Command, DefaultDatabase))
            {
              case TCommand.See:
                Result = CaseParseHyperLink(HyperLink, HyperLinkModifier, 
                                 ref HyperLinkDatabase, ref VerseNumber, ref MediaType, ref Verses);
                break;
              case TCommand.CrossReference:
                // Cross-references resolve in the user's default version, not in the database the
                // link came from.
                HyperLinkDatabase = DBConfiguration.GetDatabaseForModule(User.DefaultVersion);
                Result = VerseList(HyperLink, ref VerseNumber, ref HyperLinkDatabase, ref Verses);
                break;
              // A link that starts with a number is parsed like See, so its second token is read
              // as the modifier.
              case TCommand.Number:
                Result = CaseParseHyperLink(HyperLink, HyperLinkModifier, 
                                 ref HyperLinkDatabase, ref VerseNumber, ref MediaType, ref Verses);
                break;
            }
            return Result;
          }


          /// <summary>
          /// Chooses the note type from the second token. A known modifier word gives the type
          /// directly. Otherwise a module abbreviation switches to that database and takes its
          /// type, and any other word keeps the current database's type. The last token of the link
          /// then decides between numeric and non-numeric handling.
          /// </summary>
          private static bool CaseParseHyperLink(StringBuilder HyperLink, 
                               StringBuilder HyperLinkModifier, ref Database HyperLinkDatabase, 
                               ref int VerseNumber, ref TNoteType MediaType, ref int[] Verses)
          {
            MediaType = TNoteType.ntUndefined;
            Common.Token(HyperLink, 1, _Item);
            TNoteType NoteType = NoteVerbModifierType(_Item, HyperLinkDatabase);
            if (NoteType == TNoteType.ntUndefined)
            {
              Database DB = ModifierIsDatabase(_Item, ref HyperLinkDatabase);
              if (DB != null)
              {
                HyperLinkDatabase = DB;
                NoteType = HyperLinkDatabase.NoteType;
              }
              else
              {
                NoteType = HyperLinkDatabase.NoteType;
              }
            }
            // The modifier must be split off before the last token is read, so that the last token
            // comes from the link and not from the modifier text.
            ExtractHyperLinkModifier(HyperLink, HyperLinkModifier);
            FindLastTokenInHyperLink(HyperLink, _Item);
            // For WE and Doc notes the last token is the target name, copied into the modifier for
            // the caller.
            if (NoteType == TNoteType.WE || NoteType == TNoteType.Doc)
            {
              Common.Assign(HyperLinkModifier, _Item);
            }
            if (!Common.IsNumber(_Item))
            {
              return ProcessNonNumericCommand(_Item, NoteType, HyperLinkModifier, ref MediaType, 
                               ref HyperLinkDatabase, ref VerseNumber, ref Verses);
            }
            // The numeric handler may refine this type, for example from Grk to Heb, or to a media
            // type.
            MediaType = NoteType;
            return ProcessNumericCommand(_Item, HyperLinkModifier, ref HyperLinkDatabase, 
                             ref MediaType, ref VerseNumber, ref Verses);
          }


          /// <summary>
          /// For note and passage links the last token is a verse reference; the first verse found
          /// becomes VerseNumber and the list is emptied, so a single verse is returned. The
          /// reference is resolved in a local database, so HyperLinkDatabase stays unchanged. WE
          /// and Doc need no number; other types fail.
          /// </summary>
          private static bool ProcessNonNumericCommand(StringBuilder Command, TNoteType NoteType, 
                               StringBuilder HyperLinkModifier, ref TNoteType MediaType, 
                               ref Database HyperLinkDatabase, ref int VerseNumber, ref int[] Verses)
          {
            switch (NoteType)
            {
              case TNoteType.Nts:
              case TNoteType.Vsn:
                Database NewDB = DBConfiguration.GetDatabaseForModule(User.DefaultVersion);
                if (VerseList(Command, ref VerseNumber, ref NewDB, ref Verses))
                {
                  VerseNumber = Verses[1];
                  Verses[0] = 0;
                  // MultiMediaType lowercases the modifier in place while testing it.
                  if (MultiMediaType(HyperLinkModifier) != TMedia.mtUndefined)
                  {
                    MediaType = MultiMediaNoteType(HyperLinkModifier);
                    HyperLinkModifier.Length = 0;
                  }
                  return true;
                }
                else
                {
                  return false;
                }
              case TNoteType.WE:
              case TNoteType.Doc:
                return true;
              default:
                return false;
              case TNoteType.Grk:
                return false;
            }
          }

          /// <summary>
          /// Checks the number against the note type, switching between Greek and Hebrew Strong's
          /// numbers when it fits only the other set. Rpt and Tbl accept any number, and Tpc
          /// matches only when the database itself holds topics. Types not listed fail.
          /// </summary>
          private static bool ProcessNumericCommand(StringBuilder HyperLink,
                                StringBuilder HyperLinkModifier,
                                ref Database HyperLinkDatabase,
                                ref TNoteType NoteType,
                                ref int VerseNumber, ref int[] Verses)
          {
            bool Result = false;
            switch (NoteType)
            {
              case TNoteType.Grk:
                if (Database.IsValidStrongsGreekNumber(HyperLink))
                {
                  NoteType = TNoteType.Grk;
                  Result = true;
                }
                else if(Database.IsValidStrongsHebrewNumber(HyperLink))
                {
                  NoteType = TNoteType.Heb;
                  Result = true;
                }
                break;
              case TNoteType.Heb:
                if (Database.IsValidStrongsHebrewNumber(HyperLink))
                {
                  NoteType = TNoteType.Heb;
                  Result = true;
                }
                else if(Database.IsValidStrongsGreekNumber(HyperLink))
                {
                  NoteType = TNoteType.Grk;
                  Result = true;
                }
                break;
              case TNoteType.Rpt:
                Result = true;
                break;
              case TNoteType.Tbl:
                Result = true;
                break;
              case TNoteType.Tpc:
                if (MultiMediaType(HyperLinkModifier) == TMedia.mtUndefined)
                {
                    NoteType = TNoteType.Tpc;
                }
                Result = (NoteType == HyperLinkDatabase.NoteType);
                break;
            }
            if (Result)
            {
              // Common.ToInt takes the whole token, which the caller already checked with
              // IsNumber.
              VerseNumber = Common.ToInt(HyperLink);
              switch (NoteType)
              {
                case TNoteType.Grk:
                  // A Strong's number needs a lexicon: the current database if it has this type,
                  // otherwise the user's default lexicon; a missing one fails the link.
                  HyperLinkDatabase = GetDatabaseForNoteType(HyperLinkDatabase, NoteType);
                  Result = (HyperLinkDatabase != null);
                  break;
                case TNoteType.Heb:
                  HyperLinkDatabase = GetDatabaseForNoteType(HyperLinkDatabase, NoteType);
                  Result = (HyperLinkDatabase != null);
                  // Hebrew entries are numbered 10000 above their Strong's number, so Hebrew 430
                  // becomes 10430.
                  VerseNumber = VerseNumber + 10000;
                  break;
              }
              // Numbers above 1000000 select an image: 1000025 becomes image 25.
              if (VerseNumber > 1000000)
              {
                VerseNumber = VerseNumber % 1000000;
                NoteType = TNoteType.Img;
              }
              Verses[0] = 0;
              // A media file in the modifier overrides the type chosen above and is consumed.
              if (MultiMediaType(HyperLinkModifier) != TMedia.mtUndefined)
              {
                NoteType = MultiMediaNoteType(HyperLinkModifier);
                HyperLinkModifier.Length = 0;
              }
            }
            return Result;
          }

          /// <summary>
          /// Returns DB when it already has the wanted type; otherwise returns the user's default
          /// Greek or Hebrew lexicon when that module exists, or null.
          /// </summary>
          private static Database GetDatabaseForNoteType(Database DB, TNoteType NoteType)
          {
            Database Result = null;
            if (DB.NoteType != NoteType)
            {
              string LexiconAbr = G.EmptyString;
              switch (NoteType)
              {
                case TNoteType.Grk:
                  LexiconAbr = User.DefaultGreekLexicon;
                  break;
                case TNoteType.Heb:
                  LexiconAbr = User.DefaultHebrewLexicon;
                  break;
              }
              if (DBConfiguration.FindModuleAbr(LexiconAbr))
              {
                Result = DBConfiguration.GetDatabaseForModule(LexiconAbr);
              }
            }
            else
            { 
              Result = DB;
            }
            return Result;
          }

          /// <summary>
          /// Joins a leading book number to the book name, so "1 John" becomes "1John" when the
          /// joined form is a known book. The number stays separate when the name alone is a book
          /// or the joined form is not one.
          /// </summary>
          private static void CombineBookNumberWithBookName(StringBuilder SB, Database DefaultDatabase)
          {
            Common.Trim(SB);
            int Loc;
            // Scanning from the end removes one space from each adjacent pair, so every run of
            // spaces collapses to one before token positions are used.
            for (int I = (SB.Length - 2); I >= 0; I--)
            {
              if (SB[I] == SB[I + 1] && SB[I] == ' ')
              {
                SB.Remove(I, 1);
              }
            }
            Common.Token(SB, 0, _PreviousItem);

            int TokenNum = 1;
            while (true)
            {
              Common.Token(SB, TokenNum, _NextItem);
              if (_NextItem.Length == 0)
              {
                break;
              }
              // Only a number followed by an alphabetic word that is not a book by itself is a
              // candidate for joining.
              if (Common.IsNumber(_PreviousItem) && DefaultDatabase.ClassDBFontsMap.IsAlpha(_NextItem) && DefaultDatabase.GetBookId(_NextItem) == -1)
              {
                _PreviousItem.Append(_NextItem);
                if (DefaultDatabase.GetBookId(_PreviousItem) != -1)
                {
                  // Removing the space before the token merges it with the number. The token count
                  // drops by one, so TokenNum steps back and, after the increment below, points at
                  // the next unread token.
                  Common.TokenSubstring(SB, TokenNum, out Loc);
                  SB.Remove(Loc - 1, 1);
                  TokenNum--;
                }
              }
              // Previous becomes the word just read, not the joined text, so a joined name is not
              // joined again.
              Common.Assign(_PreviousItem, _NextItem);
              TokenNum++;
            }
          }

          /// <summary>
          /// Returns Array itself when index Array[0] + SizeToBeAdded still fits. Otherwise it
          /// returns a copy in a larger power-of-two array of at least 128 elements, sized for the
          /// count plus the request or plus 32, whichever is more. For example, count 120 and
          /// request 10 in a 128 array need 152, giving a 256 array.
          /// </summary>
          private static int[] ExpandVerseListArray(int[] Array, int SizeToBeAdded)
          {
              int[] Result = Array;
              if ((SizeToBeAdded + Array[0]) >= Array.Length)
              {
                  int NewSize = Array[0] + System.Math.Max(SizeToBeAdded, 32);
                  int Size = 128;
                  while (Size < NewSize)
                  {
                      Size = Size * 2;
                  }
                  Result = new int[Size];
                  // Only the count and the live entries are copied.
                  for (int I = 0; I <= Array[0]; I++)
                  {
                      Result[I] = Array[I];
                  }
              }
              return Result;
          }

          /// <summary>
          /// Moves everything after " @@ " into HyperLinkModifier, appending to what it holds, and
          /// cuts the link at the delimiter; only a position above 0 counts as found.
          /// </summary>
          private static void ExtractHyperLinkModifier(StringBuilder HyperLink, StringBuilder HyperLinkModifier)
          {
              int Len = Common.Pos(LocateStringDelimiter, HyperLink);
              if (Len > 0)
              {
                  for (int I = Len + LocateStringDelimiter.Length; I < HyperLink.Length; I++)
                  {
                      HyperLinkModifier.Append(HyperLink[I]);
                  }
                  HyperLink.Length = Len;
                  Common.Trim(HyperLink);
                  Common.Trim(HyperLinkModifier);
              }
          }

          /// <summary>
          /// Returns the database for a module abbreviation that DBConfiguration knows, or null.
          /// </summary>
          private static Database ModifierIsDatabase(StringBuilder Module, ref Database HyperLinkDatabase)
          {
              Database tempDatabase = null;
              if (DBConfiguration.FindModuleAbrExt(Module))
              {
                  tempDatabase = DBConfiguration.GetDatabaseForModule(Module);
              }
              return tempDatabase;
          }

          /// <summary>
          /// Leaves the last token in Item by reading tokens from index 1 until one is empty and
          /// rereading the one before; a link with a single token yields token 0, the verb itself.
          /// </summary>
          private static void FindLastTokenInHyperLink(StringBuilder HyperLink, StringBuilder Item)
          {
              int TokenNumber = 1;
              while (true)
              {
                  Common.Token(HyperLink, TokenNumber, Item);
                  if (Item.Length == 0)
                  {
                      break;
                  }
                  TokenNumber++;
              }
              Common.Token(HyperLink, TokenNumber - 1, Item);
          }

          /// <summary>
          /// Maps the modifier's media kind through MultiMediaTypes; a sound file ending in ".wav"
          /// becomes MMP instead of SMP.
          /// </summary>
          private static TNoteType MultiMediaNoteType(StringBuilder MediaType)
          {
              TNoteType Result = MultiMediaTypes[(int)MultiMediaType(MediaType)];
              if (Result == TNoteType.SMP && (Common.Compare(MediaType, MediaType.Length - WaveFile.Length, WaveFile) == 0))
              {
                  Result = TNoteType.MMP;
              }
              return Result;
          }

          /// <summary>
          /// The number before a dash is a verse; with no chapter yet, chapter 1 is assumed.
          /// </summary>
          private static void CaseNumberFollowedByDash(ref int Chapter, ref int Verse, StringBuilder Item)
          {
              if (Chapter == -1)
              {
                  Chapter = 1;
              }
              Verse = ToNumber(Item);
          }

          /// <summary>
          /// The number before a colon is a chapter, and the verse stays unset until the next
          /// number.
          /// </summary>
          private static void CaseNumberFollowedByColon(ref int Chapter, ref int Verse, StringBuilder Item)
          {
              Chapter = ToNumber(Item);
              Verse = -1;
          }

          /// <summary>
          /// A number right before another book name ends the current reference. It is a verse when
          /// the chapter is known, a verse of chapter 1 in a single-chapter book, and otherwise a
          /// whole chapter.
          /// </summary>
          private static void CaseNumberFollowedByBook(int Book, ref int Chapter, 
                               ref int Verse, StringBuilder Item, Database DefaultDatabase)
          {
            int Number = ToNumber(Item);
            if (Chapter != -1)
            {
              Verse = Number;
            }
            else
            {
              if (DefaultDatabase.IsSingleChapterBook(Book))
              {
                Chapter = 1;
                Verse = Number;
              }
              else
              {
                Chapter = Number;
                Verse = LastVerseInChapterValue;
              }
            }
          }

          /// <summary>
          /// Handles a number followed by another number or the end marker. In a single-chapter
          /// book any number other than 1 or the sentinel is a verse, so "Jude 5" is chapter 1
          /// verse 5. Otherwise a first number is a whole chapter and a later one a verse, so "John
          /// 3" gives all of chapter 3.
          /// </summary>
          private static void CaseNumberFollowedByNumber(int Book, ref int Chapter, 
                               ref int Verse, StringBuilder Item, Database DefaultDatabase)
          {
            int Number = ToNumber(Item);

            if (DefaultDatabase.IsSingleChapterBook(Book) && Number != 1 && Number != LastVerseInChapterValue)
            {
              if (Chapter == -1)
              {
                Chapter = 1;
              }
              Verse = Number;
            }
            else
            {
              if (Chapter == -1)
              {
                Chapter = Number;
                Verse = LastVerseInChapterValue;
              }
              else
              {
                Verse = Number;
              }
            }
          }

          /// <summary>
          /// Sets Book from the token and clears chapter and verse; an unknown book name returns
          /// false, which ends VerseList.
          /// </summary>
          private static bool CaseBookFollowedByNumberOrDash(ref int Book, 
                               ref int Chapter, ref int Verse, StringBuilder Item, 
                               Database DefaultDatabase)
          {
            bool Result = true;
            Book = DefaultDatabase.GetBookId(Item);
            if (Book == -1)
            {
              Result = false;
            }
            else
            {
              Chapter = -1;
              Verse = -1;
            }
            return Result;
          }
  
          /// <summary>
          /// Numbers convert as they are, '@' gives LastVerseInChapterValue and anything else gives
          /// -1.
          /// </summary>
          private static int ToNumber(StringBuilder Number)
          {
            if (Common.IsNumber(Number))
            {
              return Common.ToInt(Number);
            }
            else
            {
              if (Common.CompareEquals(Number, EndOfChapter))
              {
                return LastVerseInChapterValue;
              }
              else
              {
                return -1;
              }
            }
          }
         
          /// <summary>
          /// Lowercases the text in place, then returns the media kind of the first extension that
          /// ends it, requiring at least one character before the extension.
          /// </summary>
          private static TMedia MultiMediaType(StringBuilder MediaType)
          {
            DBFontsMap.ToLocalLower(MediaType);
            for (int Type = MediaFileTypes.GetLowerBound(0); Type <= MediaFileTypes.GetUpperBound(0); Type++)
            {
              if (MediaType.Length > MediaFileTypes[Type].Length && Common.Compare(MediaType, MediaType.Length - MediaFileTypes[Type].Length, MediaFileTypes[Type]) == 0)
              {
                return MediaTypes[Type];
              }
            }
            return TMedia.mtUndefined;
          }

          /// <summary>
          /// Turns a parsed book, chapter and verse into a verse number and adds it to the list. A
          /// whole-chapter verse adds verse 1 through the chapter's last verse. When the current
          /// token is a dash (the caller passes Cmd == 3), the verse opens a range and only it is
          /// added; the next verse closes the range with everything between. Otherwise it is a
          /// single verse. A reference with no verse number returns false, which ends parsing.
          /// </summary>
          private static bool CaseProcessParsedItem(int Book, int Chapter, int Verse, ref int[] Verses, 
                               Database DefaultDatabase, ref bool VerseRangeFlg, 
                               bool NextTypeIsBookPrecededByNumber, ref int FromVerse, 
                               ref int ToVerse)
          {
            bool Result = false;
            bool AddVersesRangeExtendedToEndOfChapter = false;
            // The sentinel is replaced by verse 1 so the chapter's start can be converted.
            if (Verse == LastVerseInChapterValue)
            {
              AddVersesRangeExtendedToEndOfChapter = true;
              Verse = 1;
            }
            int NewFromVerse;
            if ((NewFromVerse = DefaultDatabase.BookChapterVerseToVerseNumber(Book, Chapter, Verse, true)) != -1)
            {
              if (AddVersesRangeExtendedToEndOfChapter)
              {
                FromVerse = NewFromVerse;
                Verse = DefaultDatabase.LastVerseInChapter(Book, Chapter);
                ToVerse = DefaultDatabase.BookChapterVerseToVerseNumber(Book, Chapter, Verse, true);
                VerseRangeFlg = false;
              }
              else if (NextTypeIsBookPrecededByNumber)
              {
                FromVerse = NewFromVerse;
                // ToVerse 0 adds only the start; FromVerse and the flag carry over to the call
                // that closes the range.
                ToVerse = 0;
                VerseRangeFlg = true;
              }
              else if (!VerseRangeFlg)
              {
                FromVerse = NewFromVerse;
                ToVerse = NewFromVerse;
              }
              else
              {
                // Closing a range: with 16 stored as FromVerse, an end of 18 appends 17 and 18,
                // since 16 is already the last entry.
                VerseRangeFlg = false;
                ToVerse = NewFromVerse;
              }
              AddVersesToVerseList(ref Verses, FromVerse, ToVerse);
              Result = true;
            }
            return Result;
          }

		     /// <summary>
		     /// A version marker "/name" switches the database for the references that follow. The
		     /// '/' is dropped and the rest looked up as a module, and the switch is recorded in
		     /// the list as the negated DBConfiguration.DatabaseHandle. An unknown module fails and
		     /// ends VerseList.
		     /// </summary>
		     private static bool CaseChangeDatabases(StringBuilder Item, ref Database DefaultDatabase, 
                                ref int[] Verses)
		     {
           Item.Remove(0, 1);
					 if (DBConfiguration.FindModuleAbr(Item))
					 {
             DefaultDatabase = DBConfiguration.GetDatabaseForModule(Item);
           }
           else
					 {
							 DefaultDatabase = null;
					 }
           if (DefaultDatabase == null)
           {
             return false;
           }
           AddVersesToVerseList(ref Verses, -DBConfiguration.DatabaseHandle, -DBConfiguration.DatabaseHandle);
           return true;
	       }

          /// <summary>
          /// Parses SB as a list of verse references into Verses and sets DefaultVerseNumber to the
          /// last entry added. It returns true only when parsing reaches the end marker and at
          /// least one entry was added. A reference that starts with a number is read relative to
          /// the book and chapter of DefaultVerseNumber. SB, and DefaultDatabase on a version
          /// marker, are changed in place.
          /// </summary>
          public static bool VerseList(StringBuilder SB, ref int DefaultVerseNumber,
            ref Database DefaultDatabase, ref int[] Verses)
          {
            int Cmd, Pos, Chapter, Book;
            int FromVerse = 0;
            int ToVerse = 0;
            bool Result = false;
            bool VerseRangesExtendedToEndOfChapter = false;
            bool ExitCalled = false;
            bool EndReached = false;
            bool VerseRangeFlg = false;
            int VersePart = 0;
            
            Verses[0] = 0;
            PrepareHypertextString(SB);
            CombineBookNumberWithBookName(SB, DefaultDatabase);
            if (SB.Length == 0)
            {
                return false;
            }
            Common.Token(SB, 0, _NextItem);
            // Book and chapter start from the current verse, so "16" alone resolves in the current
            // chapter.
            DefaultDatabase.VerseNumberToBookChapterVerse(DefaultVerseNumber, out Book, out Chapter, out VersePart);
            Cmd = VerseListTokenType(_NextItem);

            Pos = 1;
            // For "John 3:16-18", prepared as "John 3 : 16 - 18 $": John then 3 sets the book, 3
            // then the colon sets chapter 3, 16 then the dash opens a range, 18 then the end
            // marker closes it with 17 and 18, and the end marker then the empty token stops the
            // loop.
            while (!EndReached)
            {
              // Each step looks at the previous and current tokens and acts on the previous one,
              // so the last real token is handled when paired with the end marker, and the loop
              // stops one step later.
              Common.Assign(_PreviousItem, _NextItem);
              Common.Token(SB, Pos, _NextItem);
              // Roman numerals are turned into Arabic ones before typing; the first token is typed
              // without this conversion.
              DBVersion.RomanNumeralsToArabic(_NextItem);
              int PreviousCmd = Cmd;
              Cmd = VerseListTokenType(_NextItem);
              switch (ActionTable[PreviousCmd, Cmd])
              {
                case atEnd:
                  EndReached = true;
                  break;
                case atError:
                  ExitCalled = true;
                  break;
                case atBkNum:
                  if (!CaseBookFollowedByNumberOrDash(ref Book, ref Chapter, ref VersePart, _PreviousItem, DefaultDatabase))
                  {
                    ExitCalled = true;
                  }
                  break;
                case atBkDsh:
                  if (!CaseBookFollowedByNumberOrDash(ref Book, ref Chapter, ref VersePart, _PreviousItem, DefaultDatabase))
                  {
                    ExitCalled = true;
                  }
                  else
                  {
                    VerseRangesExtendedToEndOfChapter = true;
                  }
                  break;
                case atNumBk:
                  CaseNumberFollowedByBook(Book, ref Chapter, ref VersePart, _PreviousItem, DefaultDatabase);
                  VerseRangesExtendedToEndOfChapter = true;
                  break;
                case atNumNum:
                  CaseNumberFollowedByNumber(Book, ref Chapter, ref VersePart, _PreviousItem, DefaultDatabase);
                  VerseRangesExtendedToEndOfChapter = true;
                  break;
                case atNumCol:
                  CaseNumberFollowedByColon(ref Chapter, ref VersePart, _PreviousItem);
                  break;
                case atNumDsh:
                  CaseNumberFollowedByDash(ref Chapter, ref VersePart, _PreviousItem);
                  VerseRangesExtendedToEndOfChapter = true;
                  break;
                case atVrsn:
                  if (!CaseChangeDatabases(_PreviousItem, ref DefaultDatabase, ref Verses))
                  {
                    ExitCalled = true;
                  }
                  break;
              }
              // Set by actions that complete a verse, which is added at once.
              if (VerseRangesExtendedToEndOfChapter)
              {
                VerseRangesExtendedToEndOfChapter = false;
                if (!CaseProcessParsedItem(Book, Chapter, VersePart, ref Verses, DefaultDatabase, ref VerseRangeFlg, Cmd == 3, ref FromVerse, ref ToVerse))
                {
                  ExitCalled = true;
                }
              }
              if (ExitCalled)
              {
                return Result;
              }
              Pos++;
            }
            // The last entry becomes the new current verse.
            if (Verses[0] > 0)
            {
              DefaultVerseNumber = Verses[Verses[0]];
              Result = true;
            }
            return Result;
          }

          /// <summary>
          /// Types a token for ActionTable: empty or '$' is 4, '@' or a number is 1, '-' is 3, ':'
          /// is 2, a token starting with '/' is 5, and anything else, such as a book name, is 0.
          /// </summary>
          private static int VerseListTokenType(StringBuilder Item)
          {
              if (Item.Length <= 1)
              {
                  if (Item.Length == 0)
                  {
                      return 4;
                  }
                  switch (Item[0])
                  {
                      case '@':
                          return 1;
                      case '-':
                          return 3;
                      case ':':
                          return 2;
                      case '$':
                          return 4;
                  }
              }
              if (Common.IsNumber(Item))
              {
                  return 1;
              }
              if (Item[0] == '/')
              {
                  return 5;
              }
              return 0;
          }

          /// <summary>
          /// Rewrites a reference so that colons and dashes stand as their own tokens and the text
          /// ends in " $".
          /// </summary>
          private static void PrepareHypertextString(StringBuilder SB)
          {
            // En dashes count as range dashes.
            for (int I = SB.Length - 1; I >= 0; I--)
            {
              if (SB[I] == '–')
              {
                SB[I] = '-';
              }
            }
            //Buffer sb initially contains a verse list (used
            //to locate the verses) be sure to process it first
            int Pos = Common.Pos('*', SB);
            if (Pos > 0)
            {
              SB.Length = Pos;
            }
            // Text before a '#' is dropped, keeping the '#'.
            Pos = Common.Pos('#', SB);
            if (Pos > 0)
            {
              SB.Remove(0, Pos);
            }
            // "/ name" becomes "/name", a single version-marker token.
            while ((Pos = Common.Pos(VersionMarkers, SB)) >= 0)
            {
              SB.Remove(Pos + 1, 1);
            }
            // Trailing 'f' letters, as in "16f", are removed.
            while (SB.Length > 0 && SB[SB.Length - 1] == 'f')
            {
              SB.Length = SB.Length - 1;
            }
            foreach (string Comment in Comments)
            {
              Common.ReplaceString(SB, Comment, String.Empty);
            }
            Common.Translate(SB, ":|         ", ".\",'#\\(){};");
            // A '$' in the input means verse 1 to the end of the chapter, so "3$" becomes "3 : 1 -
            // @".
            Common.ReplaceString(SB, "$", ":1-@");
            // Spacing colons and dashes makes each one a separate token for VerseListTokenType.
            Common.ReplaceString(SB, ":", " : ");
            Common.ReplaceString(SB, "-", " - ");

            Pos = Common.Pos('*', SB);
            if (Pos > 0)
            {
                SB.Length = Pos - 1;
            }
            if (SB.Length > 0)
            {
                SB.Append(EndOfText);
            }
          }

          /// <summary>
          /// Lowercases Item in place, then looks it up in the verb table. Failing that, a leading
          /// '#' makes a cross-reference and a number makes a Number command.
          /// </summary>
          private static DBHyperText.TCommand NoteCommand(StringBuilder Item, Database DefaultDatabase)
          {
            DefaultDatabase.ClassDBFontsMap.ToLower(Item);
            for (int Cmd = HyperTextVerbs.GetLowerBound(0); Cmd <= HyperTextVerbs.GetUpperBound(0); Cmd++)
            {
              if (Common.Compare(Item, HyperTextVerbs[Cmd]) == 0)
              {
                return HyperTextVerbTypes[Cmd];
              }
            }
            if (Item.Length > 0 && Item[0] == '#')
            {
              return DBHyperText.TCommand.CrossReference;
            }
            else if (Common.IsNumber(Item))
            {
              return DBHyperText.TCommand.Number;
            }
            else
            {
              return DBHyperText.TCommand.Undefined;
            }
          }

          /// <summary>
          /// Lowercases the modifier in place and returns its note type, or ntUndefined when the
          /// word is not in the table.
          /// </summary>
          private static TNoteType NoteVerbModifierType(StringBuilder VerbModifier, Database DefaultDatabase)
          {
            DefaultDatabase.ClassDBFontsMap.ToLower(VerbModifier);
            for (int Modifier = HyperTextVerbModifiers.GetLowerBound(0); Modifier <= HyperTextVerbModifiers.GetUpperBound(0); Modifier++)
            {
              if (Common.Compare(VerbModifier, HyperTextVerbModifiers[Modifier]) == 0)
              {
                return HyperTextVerbModifierTypes[Modifier];
              }
            }
            return TNoteType.ntUndefined;
          }
          #endregion
      }
}
