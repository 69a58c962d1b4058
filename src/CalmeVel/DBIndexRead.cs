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
          DBIndex = IO.ReadFileIntoMemory(FilePath, 0);
          ProcessIndexHeader(DBIndex);
        }

        protected override void Dispose(bool Displosing)
        {
            if (!Disposed)
            {
                DBIndex = null;
                DatabasePath = null;
            }
            Disposed = true;
        }

        public static void FreeAndNull(ref DBIndexRead Object)
        {
            if (Object != null)
            {
                Object.Dispose();
            }
            Object = null;
        }

        /// <summary>
        /// The index is 1-based. Block 0 is skipped, since it holds the header, and each block has
        /// 32 entries. Example: index 33 falls in block 2 at offset 0.
        /// </summary>
        public int IndexOffset(int Index, out int IndexOffsetValue)
        {
            Index--;
            int LocalIndexBlockNumber = Index / IndexEntriesPerBlock + 1;
            IndexOffsetValue = Index % IndexEntriesPerBlock;
            return (LocalIndexBlockNumber * IndexBlockSize);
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
        /// Adds up the byte sizes of the first n entries to get the offset of entry n, and returns
        /// entry n's own size in Size.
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
        /// Entries are 12 bits, so two entries share three bytes. The second entry takes the high
        /// nibble of the middle byte as its low four bits.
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
        /// Entries are 16-bit little-endian values.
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
