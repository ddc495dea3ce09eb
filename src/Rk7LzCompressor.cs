/*
 * Compresses and expands byte blobs with an LZW scheme whose codes grow from 9 to 12 bits, packed
 * least significant bit first, with codes 256, 257 and 258 reserved as end, widen and reset
 * signals. The static helpers wrap input and output in MemoryStreams and run one instance's Pack
 * or UnPack over them. Pack reads bytes through ReadByte, looks strings up with Find_Dict_Match
 * and emits codes via PutStringCode and WriteBits. UnPack reads codes with ReadCode and rebuilds
 * strings with DecodeString. Both directions share Dict, Next_Code, Bit_Size, Cache and Fill, and
 * each resets them on entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace JALREREN.CryptoHelper
{
    public class Rk7LzCompressor
    {
        /// <summary>
        /// In packing a record is a hash slot: Code_value is the code given to the pair
        /// (Prefix_Code, Charact), Unused meaning empty. Unpacking indexes records by code and uses
        /// only Prefix_Code and Charact.
        /// </summary>
        class TDictRec
        {
            public ushort Code_value
            {
                get; set;
            }
            public ushort Prefix_Code
            {
                get; set;
            }
            public byte Charact
            {
                get; set;
            }
        }

        /// <summary>
        /// Null becomes an empty array of bytes, which unpacks to an empty result instead of
        /// throwing.
        /// </summary>
        public static byte[] UnpackBLob(string base64)
        {
            return UnpackBLob(Convert.FromBase64String(base64 ?? string.Empty));
        }

        public static byte[] UnpackBLob(byte[] bytes)
        {
            using (MemoryStream msi = new MemoryStream(bytes))
            using (MemoryStream mso = new MemoryStream())
            {
                var rk7Lz = new Rk7LzCompressor(msi, mso);
                // Any nonzero result, such as input ending before an EndOfStream code, becomes an
                // exception; empty input returns 0 and gives an empty array.
                if (rk7Lz.UnPack() != 0)
                {
                    throw new InvalidDataException("Rk7Lz data is corrupt or truncated.");
                }
                return mso.ToArray();
            }
        }

        public static string PackBLobAsBase64(byte[] bytes)
            => Convert.ToBase64String(PackBLobAsByteArray(bytes));

        public static byte[] PackBLobAsByteArray(byte[] bytes)
        {
            using (MemoryStream msi = new MemoryStream(bytes))
            using (MemoryStream mso = new MemoryStream())
            {
                var rk7Lz = new Rk7LzCompressor(msi, mso);
                rk7Lz.Pack();
                return mso.ToArray();
            }
        }
        const int cErrWrite = 1; // ошибка записи файла
        const int cErrFormat = 2; // ошибка формата
        /// <summary>
        /// Keys 0 to TableSize-1 are all filled by InitCoder or InitDecoder, so lookups by index in
        /// that range never miss.
        /// </summary>
        private Dictionary<int, TDictRec> Dict { get; set; }
        private readonly MemoryStream FSour;
        private readonly MemoryStream FDest;
        /// <summary>
        /// Works as the empty marker because every assigned code is at least FirstCode.
        /// </summary>
        const int Unused = 0; // Default value for Code_value (dict entry never used). 
        /// <summary>
        /// Exceeds the at most 3837 entries a block can add, so the packing hash table keeps free
        /// slots, and is odd so the 2048 probe step can reach every slot.
        /// </summary>
        const int TableSize = 5021; // Size of the dictionary table.
        const byte Bits = 12; // Number of bits used in compression.
        const int MaxCode = (1 << Bits) - 1; // Max code that can be generated.
        const byte FirstBits = 9; // Initial size of the code words.
        const int EndOfStream = 256; // Code used to signal the end of the stream.
        const int IncCodeSize = 257; // Code used to signal the increase of code size.
        const int ClearDict = 258; // Code used to signal the need to re-initialize.
        const int FirstCode = 259; // First code available for data.
        /// <summary>
        /// Packer and unpacker advance this under the same Next_Code &lt;= MaxCode test, keeping
        /// their numbering in step.
        /// </summary>
        private int Next_Code { get; set; } = FirstCode;
        private byte Bit_Size { get; set; } = FirstBits;
        public Rk7LzCompressor(MemoryStream sour, MemoryStream dest)
        {
            FSour = sour ?? throw new ArgumentNullException(nameof(sour), "Source stream is null.");
            FDest = dest ?? throw new ArgumentNullException(nameof(dest), "Destination stream is null.");
        }

        /// <summary>
        /// Holds a decoded string reversed, its last byte at the bottom; DecodeString reports an
        /// error rather than run past TableSize.
        /// </summary>
        byte[] Un_Stack { get; set; } = new byte[TableSize]; // Stack that builds strings.
        byte[] CacheDest { get; set; } = new byte[UInt16.MaxValue]; // Cache for writing to destination stream.
        /// <summary>
        /// ReadByte refills this in chunks of up to 4095 bytes.
        /// </summary>
        byte[] CacheSour { get; set; } = new byte[MaxCode]; // Cache for reading from source stream.
        short Indestc { get; set; } // Bytes in the destination cache.
        short Insourc { get; set; } // Bytes in the source cache.
        short Indxsrc { get; set; } // Reader position in the source cache.
        bool Overflow { get; set; } // True if overflow (code went over 4095)
        ushort CurMaxCode { get; set; } // Current maximum code size in Bits.
        ushort StringCode { get; set; } // String code being built.
        // DECODER PRIVATE STUFF.
        byte Cache { get; set; } // Cache containing bits from source file.
        /// <summary>
        /// Cache and Fill also hold the pending partial byte for WriteBits during Pack; Fill stays
        /// below 8 between calls.
        /// </summary>
        byte Fill { get; set; } // Number of bits in the cache that are valid.
        int Old_Code { get; set; } // Previous code question.
        int New_Code { get; set; } // New code in the question.
        int Character { get; set; } // Last character sent through.
        int Count { get; set; } // Number of item in the stack.
        // Position of the beginning (to check if any bytes have been decoded).
        long StartPos { get; set; }
        /// <summary>
        /// Returns 0, or cErrFormat when the code stream ends early or a prefix chain is invalid;
        /// bytes reach FDest as each string is decoded.
        /// </summary>
        public int UnPack()
        {
            Cache = 0;
            Fill = 0;
            StartPos = FSour.Position;

            var err = InitDecoder();

            while (err == 0)
            {
                New_Code = ReadCode(out err);

                if (err != 0)
                {
                    break;
                }

                // The packer sends IncCodeSize at the old width just before the first code needing
                // the wider one, so widening here keeps both sides aligned.
                if (New_Code == IncCodeSize)
                {
                    Bit_Size++;
                }
                else if (New_Code == ClearDict)
                {
                    // InitDecoder resets width to 9 bits and emits the new block's first literal.
                    err = InitDecoder();
                }
                else
                {
                    if (New_Code == EndOfStream)
                    {
                        break;
                    }

                    // A code not yet defined can only be the one about to be defined: the previous
                    // string plus its own first byte, which Character holds. Example: code 300 is
                    // "ab", next code 301 while Next_Code is 301; slot 0 gets 'a', "ab" is stacked
                    // above it, and "aba" is output.
                    if (New_Code >= Next_Code)
                    {
                        Un_Stack[0] = (byte)(Character & 255);
                        Count = DecodeString(1, (ushort)Old_Code, out err);
                    }
                    else
                    {
                        Count = DecodeString(0, (ushort)New_Code, out err);
                    }

                    if (err != 0)
                    {
                        break;
                    }

                    // The top of the stack is the string's first byte, which ends the new
                    // dictionary entry.
                    Character = Un_Stack[Count - 1];

                    while (Count > 0)
                    {
                        Count--;
                        FDest.WriteByte(Un_Stack[Count]);
                    }

                    // After 4095 the table stays frozen until a ClearDict code.
                    if (Next_Code <= MaxCode)
                    {
                        Dict[Next_Code].Prefix_Code = (ushort)Old_Code;
                        Dict[Next_Code].Charact = (byte)Character;
                        Next_Code++;
                    }

                    Old_Code = New_Code;
                }
            }

            // An empty source fails on the very first read without moving the stream; that case is
            // reported as success with no output, while any other short read stays an error.
            if ((err == cErrFormat) && (FSour.Position == StartPos))
            {
                err = 0;
            }
            // No bytes decoded, just return.

            return err;
        }

        /// <summary>
        /// Rebuilds the table and resets width and Next_Code, then reads the block's first code,
        /// which the packer always sends as a literal, and writes it as one byte.
        /// </summary>
        private int InitDecoder()
        {
            Bit_Size = FirstBits;
            Next_Code = FirstCode;
            Dict = new Dictionary<int, TDictRec>();
            for (int i = 0; i <= TableSize - 1; i++)
            {
                Dict.Add(i, new TDictRec() { Code_value = Unused });
            }
            var err = 0;
            Old_Code = ReadCode(out err);

            if ((err == 0) && (Old_Code != EndOfStream))
            {
                Character = Old_Code;
                FDest.WriteByte((byte)Old_Code);
            }
            return err;
        }


        /// <summary>
        /// Builds a Bit_Size-bit code from the Fill leftover bits in Cache plus just enough new
        /// bytes; a short read sets err to cErrFormat.
        /// </summary>
        private int ReadCode(out int err)
        {
            // Turns the one or two bytes read into an integer; any other length yields 0.
            long Convert(byte[] l, int len)
            {
                if (len == sizeof(ushort))
                {
                    return BitConverter.ToInt32(new[] { l[0], l[1], (byte)0, (byte)0 }, 0);
                }
                if (len == sizeof(byte))
                {
                    return l[0];
                }

                return 0;
            }

            bool success;
            long work;

            if (Bit_Size <= Fill)
            {
                success = true;
                work = Cache;
                Fill -= Bit_Size;
            }
            else

            {
                // Missing bits rounded up to bytes: Bit_Size 9 with Fill 0 needs 2, with Fill 7
                // needs 1.
                var n_byte = (Bit_Size - Fill + (8 - 1)) >> 3;
                var buf = new byte[n_byte];
                success = (FSour.Read(buf, 0, n_byte) == n_byte);
                // New bytes go above the bits already held, so older bits form the low end of the
                // code.
                work = (Convert(buf, n_byte) << Fill) | Cache;
                // Leftover bits: 16 + 0 - 9 leaves 7 in the first example, 8 + 7 - 9 leaves 6 in
                // the second.
                Fill = (byte)((n_byte << 3) + Fill - Bit_Size);
            }

            Cache = (byte)(work >> Bit_Size);
            // Keeps only the low Bit_Size bits, mask 0x1FF at 9 bits.
            work = work & ~(-1 << Bit_Size);
            err = success ? 0 : cErrFormat;
            return (int)work;
        }

        /// <summary>
        /// Follows Prefix_Code links down to a literal byte, pushing each Charact from position
        /// count, and returns the new stack size. A code or depth reaching TableSize counts as
        /// corrupt, which also ends a looping chain.
        /// </summary>
        private int DecodeString(ushort count, ushort code, out int err)
        {
            err = 0;
            while (code > 255)
            {
                if ((count >= TableSize) || (code >= TableSize))
                {
                    err = cErrFormat;
                    return 0;
                }

                Un_Stack[count] = Dict[code].Charact;
                count++;
                code = Dict[code].Prefix_Code;
            }

            if (count >= TableSize)
            {
                err = cErrFormat;
                return 0;
            }

            Un_Stack[count] = (byte)code;
            count++;
            return count;
        }

        /// <summary>
        /// Appends count bits after the pending Fill bits, writes each completed byte and keeps the
        /// rest; always returns 0. Example: Fill 0, writing 257 in 9 bits outputs 0x01 and leaves
        /// one set bit with Fill 1.
        /// </summary>
        private int WriteBits(int count, int data)
        {
            var err = 0;
            data = (data << Fill) | Cache;
            count += Fill;
            Fill = (byte)(count & 7);
            Cache = (byte)(data >> (count - Fill));
            count >>= 3;

            if (count > 0)
            {
                // data spans at most 7 + 12 bits, so no more than two bytes leave per call.
                FDest.Write(BitConverter.GetBytes(data), 0, count);
            }
            return err;
        }

        /// <summary>
        /// Starts a block: every slot empty, 9-bit width, CurMaxCode 511.
        /// </summary>
        private void InitCoder()
        {
            Dict = new Dictionary<int, TDictRec>();
            Bit_Size = FirstBits;
            Next_Code = FirstCode;
            CurMaxCode = (ushort)((1 << Bit_Size) - 1);

            // Empty the dictionary.
            for (int i = 0; i <= TableSize - 1; i++)
            {
                Dict.Add(i, new TDictRec() { Code_value = Unused });
            }
            Overflow = false;
        }

        private int PutStringCode()
        {
            var err = 0;
            // Code 511 at 9 bits is preceded by IncCodeSize and then written in 10 bits; widening
            // stops at 12 bits, where 4095 still fits.
            while ((StringCode >= CurMaxCode) && (Bit_Size < Bits))
            {
                err = WriteBits(Bit_Size, IncCodeSize);

                if (err != 0)
                {
                    break;
                }

                Bit_Size++;
                CurMaxCode = (ushort)((1 << Bit_Size) - 1);
            }

            if (err == 0)
            {
                err = WriteBits(Bit_Size, StringCode);
            }
            return err;
        }

        /// <summary>
        /// False means FSour is exhausted; the cache refills only once fully consumed.
        /// </summary>
        private bool ReadByte(out byte b)
        {
            b = 0;
            var success = false;

            if (Indxsrc == Insourc)
            {
                Insourc = (short)FSour.Read(CacheSour, 0, CacheSour.Length);
                Indxsrc = 0;
            }

            if (Indxsrc < Insourc)
            {
                success = true;
                b = CacheSour[Indxsrc];
                Indxsrc++;
            }
            else
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Returns the slot holding the pair, or the empty slot where it belongs.
        /// </summary>
        private int Find_Dict_Match(int aPrefixCode, byte character)
        {
            try
            {
                // Both parts stay below 4096, so the start index is within TableSize.
                var index = (character << (Bits - 8)) ^ aPrefixCode;
                while (Dict[index].Code_value != Unused)
                {
                    if ((Dict[index].Prefix_Code == aPrefixCode) && (Dict[index].Charact == character))
                    {
                        break;
                    }

                    // index stays below twice TableSize, so one subtraction wraps it; since the
                    // table never fills, an empty slot ends the search.
                    index += 2048; // Secondary hash

                    if (index >= TableSize)
                    {
                        index -= TableSize;
                    }
                }
                return index;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Greedy LZW: StringCode grows while (code, next byte) is known; otherwise the pair is
        /// recorded, StringCode emitted and the byte starts a new string.
        /// </summary>
        public int Pack()
        {
            byte character;
            var err = 0;

            Indestc = 0;
            Insourc = 0;
            Indxsrc = 0;
            Cache = 0;
            Fill = 0;

            InitCoder();


            // Empty input writes nothing, which UnPack reads back as empty.
            var endofstream = !ReadByte(out character);
            StringCode = character;
            while (!endofstream)
            {
                if (!ReadByte(out character))
                {
                    break;
                }

                var index = Find_Dict_Match(StringCode, character);

                if (Dict[index].Code_value != Unused)
                {
                    StringCode = Dict[index].Code_value;
                }

                else
                {
                    // With all 4096 codes used the pair is not recorded and Overflow forces a
                    // ClearDict after this code.
                    if (Next_Code <= MaxCode)
                    {
                        Dict[index].Code_value = (ushort)Next_Code;
                        Dict[index].Prefix_Code = StringCode;
                        Dict[index].Charact = character;
                        Next_Code++;
                    }
                    else
                    {
                        Overflow = true;
                    }

                    err = PutStringCode();

                    if (err != 0)
                    {
                        break;
                    }

                    // After a ClearDict the block therefore opens with a literal, as InitDecoder
                    // expects.
                    StringCode = character;

                    // ClearDict goes out at the current width, the one the unpacker still reads
                    // with before both reset.
                    if (Overflow)
                    {
                        err = WriteBits(Bit_Size, ClearDict);
                        if (err != 0)
                        {
                            break;
                        }
                        InitCoder();
                    }
                }
            }
            // Write the last byte.
            if ((err == 0) && !endofstream)
            {
                // A one-byte input sends just that literal here.
                err = PutStringCode();
            }

            if ((err == 0) && !endofstream)
            {
                // EndOfStream lets UnPack stop before the zero padding of the last byte.
                err = WriteBits(Bit_Size, EndOfStream);
            }

            // Flush the buffers.
            if ((Indestc > 0) && (err == 0))
                FDest.Write(CacheDest, 0, Indestc);

            // Leftover bits go out as one final byte, high bits zero.
            if ((Fill > 0) && (err == 0))
            {
                FDest.WriteByte(Cache);
            }

            return err;
        }
    }
}
