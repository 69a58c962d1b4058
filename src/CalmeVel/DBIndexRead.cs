/*
 * Loads an index file fully into memory and locates entries in it by number. The constructor reads
 * the header at the start of the buffer, which gives the entry sizes and the block size used by
 * the lookups. Entries are grouped 32 to a block, and each block stores a base offset and packed
 * entry sizes. A lookup finds the block, adds the sizes of the entries before the wanted one to
 * the base, and returns that sum as the offset together with the entry's own size.
 */
using System;
using System.Windows.Forms;

namespace CalmeVel
{
    internal partial class DBIndexRead : BaseClass
    {
        private const int BitsPerByte   = 8;
        private const int IndexEntriesPerBlock = 32;
        private const int IndexBit32Size = 4;

        #region Index Support Routines
        /// <summary>
        /// Field order and widths follow the bytes at the start of the index; every field is a byte
        /// or a byte buffer, so the struct has no padding and spans 13 bytes.
        /// </summary>
        private unsafe struct TIndexHeaderRecord
        {
            public byte IndexTokenType;
            public byte IndexEntrySizePrimary;
            public byte IndexEntrySizeSecondary;
            public fixed byte IndexSizeVersion7[2];
            public fixed byte IndexBlockSize[4];
            public fixed byte IndexSize[4];
        };
        public int IndexSize;
        private int IndexEntrySizePrimary;
        private int IndexEntrySizeSecondary;
        private int IndexBlockSize;
        private int IndexTokenBlockSize;
        public enum TIndexTokenType : byte { txNormal, txLarge, txHuge };
        private TIndexTokenType FIndexTokenType;
        public TIndexTokenType IndexTokenType 
        { 
            get 
            { 
                return FIndexTokenType; 
            } 
        }
        private string DatabasePath;
        public byte[] DBIndex;
        #region code
        public DBIndexRead(string FilePath)
        {
          DatabasePath = FilePath;
          // The whole file is kept in DBIndex, which the lookups read through pointers.
          DBIndex = IO.ReadFileIntoMemory(FilePath, 0);
          ProcessIndexHeader(DBIndex);
        }

        protected override void Dispose(bool Disposing)
        {
            if (!Disposed)
            {
                DBIndex = null;
                DatabasePath = null;
            }
            Disposed = true;
        }

        /// <summary>
        /// Reads the header record at the start of the index. Entry sizes are in bits (8, 12 or
        /// 16); a secondary size of 0 means the index has no secondary part.
        /// </summary>
        private unsafe void ProcessIndexHeader(byte[] Index)
        {
            // The buffer has to be at least as long as the header record.
            fixed (byte* p = Index)
            {
                TIndexHeaderRecord* Header = (TIndexHeaderRecord*)p;
                FIndexTokenType = (TIndexTokenType)Header->IndexTokenType;
                IndexEntrySizePrimary = Header->IndexEntrySizePrimary;
                IndexEntrySizeSecondary = Header->IndexEntrySizeSecondary;
                IndexBlockSize = Common.ToInt32(Header->IndexBlockSize);
                IndexSize = Common.ToInt32(Header->IndexSize);
            }
        }

        /// <summary>
        /// Disposes the object if there is one and clears the caller's reference in either case.
        /// </summary>
        public static void FreeAndNull(ref DBIndexRead Object)
        {
            if (Object != null)
            {
                Object.Dispose();
            }
            Object = null;
        }

        /// <summary>
        /// Index is 1-based. The method returns the byte offset of the entry's block and gives its
        /// slot within the block. Block numbers start at 1, so the first IndexBlockSize bytes are
        /// never used as a block. For example, Index 33 gives block 2, slot 0, at 2 *
        /// IndexBlockSize.
        /// </summary>
        public int IndexOffset(int Index, out int IndexOffsetValue)
        {
            Index--;
            int LocalIndexBlockNumber = Index / IndexEntriesPerBlock + 1;
            IndexOffsetValue = Index % IndexEntriesPerBlock;
            return (LocalIndexBlockNumber * IndexBlockSize);
        }

        /// <summary>
        /// Each block holds a primary part, an Int32 base offset and then 32 entries of
        /// IndexEntrySizePrimary bits, followed by the secondary part laid out the same way.
        /// EntryOffset is the entry size of the part before (0 for the primary). The result is the
        /// part's base plus the sizes of the entries before the slot; Size is the entry's own.
        /// </summary>
        private unsafe int IndexOffset(int Index, int EntrySize, int EntryOffset, out int Size)
        {
            int Slot;
            int Part = IndexOffset(Index, out Slot);
            if (EntryOffset != 0)
            {
                // The secondary part starts after the primary's 4-byte base and its 32 entries;
                // 12-bit primary entries take 48 bytes, so the secondary base sits 52 bytes into
                // the block.
                Part = Part + IndexBit32Size + EntryOffset * IndexEntriesPerBlock / BitsPerByte;
            }
            fixed (byte* p = DBIndex)
            {
                byte* Entries = p + Part + IndexBit32Size;
                int Offset;
                switch (EntrySize)
                {
                    case 8:
                        Offset = SumIndex08(Slot, Entries, out Size);
                        break;
                    case 12:
                        Offset = SumIndex12(Slot, Entries, out Size);
                        break;
                    // Any size other than 8 or 12 is read as 16 bits.
                    default:
                        Offset = SumIndex16(Slot, Entries, out Size);
                        break;
                }
                // The base is a 4-byte value at the start of the part.
                return Common.ToInt32(p + Part) + Offset;
            }
        }

        public int IndexOffsetPrimary(int Index, out int Size)
        {
          return this.IndexOffset(Index, IndexEntrySizePrimary, 0, out Size);
        }

        public int IndexOffsetSecondary(int Index, out int Size)
        {
          if (IndexEntrySizeSecondary == 0)
          {
            Debug.SignalError("DBIndexRead: No Secondary Index:", DatabasePath);
          }
          return this.IndexOffset(Index, IndexEntrySizeSecondary, 
                                         IndexEntrySizePrimary, out Size);
        }

        /// <summary>
        /// Adds up entries 0 to n-1 and returns entry n in Size; each pass adds the value read on
        /// the pass before. With bytes 5, 7, 9 and n of 2, it returns 12 with Size 9.
        /// </summary>
        private unsafe int SumIndex08(int n, byte* p, out int Size)
        {
            int Result = 0;
            int I = 0;
            while (n-- >= 0)
            {
                Result += I;
                I = *p;
                p++;
            }
            Size = I;
            return Result;
        }

        /// <summary>
        /// Two 12-bit entries share three bytes. The first is the first byte plus the low four bits
        /// of the second byte shifted up by 8. The second is the high four bits of the second byte
        /// plus the third byte shifted up by 4. n counts down once per entry, and the break stops
        /// after the first entry of a pair when that entry is the one asked for.
        /// </summary>
        private unsafe int SumIndex12(int n, byte* p, out int Size)
        {
            int Result = 0;
            int I = 0;

            while (n-- >= 0)
            {
                Result += I;
                I = *p;
                p++;
                I = I + ((*p & 15) * 256);
                if (n-- < 0)
                {
                  break;
                }
                Result  = Result + I;
                I = *p >> 4;
                p++;
                I = I + (*p * 16);
                p++;
            }
            Size = I;
            return Result;
        }

        /// <summary>
        /// Entries are two bytes each, low byte first.
        /// </summary>
        private unsafe int SumIndex16(int n, byte* p, out int Size)
        {
            int Result = 0;
            int I = 0;

            while (n-- >= 0)
            {
                Result += I;
                I = *p;
                p++;
                I = I + (*p * 256);
                p++;
            }
            Size = I;
            return Result;
        }
        #endregion
        #endregion
    }
}
