/*
 * Builds small index files by hand and checks that DBIndexRead turns an entry number into a byte
 * offset and a size. IndexFile writes a header block and two 128-byte blocks. Each of those blocks
 * holds a base offset and 32 sizes packed by WriteEntries, and may hold a second such list. The
 * expected offsets are a block's base plus the sizes of the entries before it in that block.
 */
using System;
using System.IO;
using CalmeVel;
using Xunit;

namespace Tests
{
    public class IndexReadTests
    {
        /// <summary>
        /// Every part of the file is this many bytes; the header stores it at byte 5, and block N
        /// starts at N * BlockSize.
        /// </summary>
        const int BlockSize = 128;

        // Packs 32 entries of Bits bits, low bits first; two 12-bit entries share three bytes.
        static void WriteEntries(byte[] Index, int At, int Bits, Func<int, int> Size)
        {
            for (int I = 0; I < 32; I++)
            {
                int Bit = At * 8 + I * Bits;
                for (int B = 0; B < Bits; B++, Bit++)
                    if ((Size(I) >> B & 1) != 0)
                        Index[Bit / 8] |= (byte)(1 << (Bit % 8));
            }
        }

        // A header block, then two blocks of 32 entries: entry I of block N has the size
        // (I + 1) * Unit, and the part's base offset is N * Base.
        static string IndexFile(int PrimaryBits, int SecondaryBits)
        {
            byte[] Index = new byte[3 * BlockSize];
            // Header: byte 0 is 1, bytes 1 and 2 give the two entry widths, bytes 5 to 8 the block
            // size and bytes 9 to 12 the value 64 that IndexSize reports.
            Index[0] = 1;
            Index[1] = (byte)PrimaryBits;
            Index[2] = (byte)SecondaryBits;
            BitConverter.GetBytes(BlockSize).CopyTo(Index, 5);
            BitConverter.GetBytes(64).CopyTo(Index, 9);
            for (int Block = 1; Block <= 2; Block++)
            {
                int Part = Block * BlockSize;
                BitConverter.GetBytes(Block * 1000).CopyTo(Index, Part);
                WriteEntries(Index, Part + 4, PrimaryBits, I => I + 1);
                if (SecondaryBits != 0)
                {
                    // 32 entries of PrimaryBits bits take PrimaryBits * 4 bytes, so the secondary
                    // list starts right after them; with 8 and 12 bits a block uses 4 + 32 + 4 +
                    // 48 = 88 of its 128 bytes.
                    Part = Part + 4 + PrimaryBits * 4;
                    BitConverter.GetBytes(Block * 50000).CopyTo(Index, Part);
                    WriteEntries(Index, Part + 4, SecondaryBits, I => (I + 1) * 100);
                }
            }
            string Path = System.IO.Path.GetTempFileName();
            File.WriteAllBytes(Path, Index);
            return Path;
        }

        [Fact]
        public void EntriesOf8And12BitsGiveTheirOffsetAndSize()
        {
            DBIndexRead Index = new DBIndexRead(IndexFile(8, 12));
            Assert.Equal(DBIndexRead.TIndexTokenType.txLarge, Index.IndexTokenType);
            Assert.Equal(64, Index.IndexSize);
            int Size;
            // Entry numbers start at 1, and entries 1 to 32 are in block 1; entry 3 lies past the
            // sizes 1 and 2 of entries 1 and 2.
            Assert.Equal(1000, Index.IndexOffsetPrimary(1, out Size));
            Assert.Equal(1, Size);
            Assert.Equal(1000 + 1 + 2, Index.IndexOffsetPrimary(3, out Size));
            Assert.Equal(3, Size);
            // Entry 37 is the fifth in block 2, so it starts at that block's base 2000 plus the
            // sizes 1 to 4.
            Assert.Equal(2000 + 1 + 2 + 3 + 4, Index.IndexOffsetPrimary(37, out Size));
            Assert.Equal(50000 + 100 + 200 + 300, Index.IndexOffsetSecondary(4, out Size));
            Assert.Equal(400, Size);
            Assert.Equal(50000 + 100 + 200 + 300 + 400, Index.IndexOffsetSecondary(5, out Size));
            Assert.Equal(500, Size);
            // The last entry of block 2 sits past 100 * (1 + ... + 31) = 49600 bytes, and its own
            // size is 32 * 100 = 3200, which still fits in 12 bits.
            Assert.Equal(100000 + 100 * 496, Index.IndexOffsetSecondary(64, out Size));
            Assert.Equal(3200, Size);
        }

        [Fact]
        public void EntriesOf16BitsGiveTheirOffsetAndSize_AndNoSecondaryIsAnError()
        {
            DBIndexRead Index = new DBIndexRead(IndexFile(16, 0));
            int Size;
            Assert.Equal(1000 + 1 + 2 + 3, Index.IndexOffsetPrimary(4, out Size));
            Assert.Equal(4, Size);
            // With 16-bit entries the same sums hold: entry 64 is at 2000 plus 1 + ... + 31 = 496.
            Assert.Equal(2000 + 496, Index.IndexOffsetPrimary(64, out Size));
            Assert.Equal(32, Size);
            // A header with 0 secondary bits means no secondary list, and asking for one throws
            // exactly Exception.
            Assert.Throws<Exception>(() => Index.IndexOffsetSecondary(1, out Size));
        }
    }
}
