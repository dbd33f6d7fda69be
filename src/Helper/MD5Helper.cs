/*
 * Computes MD5 digests in managed code, either in one call through the static ComputeHash
 * overloads or bit by bit on an instance. An instance keeps three things: a running four-word
 * state, a 64-bit bit count and a 64-byte buffer of input not yet processed. Update feeds whole
 * 64-byte blocks to Transform and keeps any tail in the buffer. Finalize pads the data, appends
 * the length, writes the digest and resets the instance. Results come back as 16 raw bytes or as
 * 32 lowercase hex characters, and the disk-check methods hash a disk's identifying fields the
 * same way.
 */
using System;
using System.IO;
using System.Text;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public class MD5Helper
    {
        /// <summary>
        /// Working chaining values A to D; Transform adds each block's result into them, and Reset
        /// restores the starting constants.
        /// </summary>
        private uint[] _state = new uint[4];
        /// <summary>
        /// Total input length in bits as one 64-bit number, split into a low word [0] and a high
        /// word [1]; bits 3 to 8 of the low word also give how many bytes _buffer currently holds.
        /// </summary>
        private uint[] _count = new uint[2];
        /// <summary>
        /// Holds the partial block between Update calls; only positions below the current fill are
        /// meaningful.
        /// </summary>
        private byte[] _buffer = new byte[64];

        public MD5Helper()
        {
            // Without this the state would start at zero instead of the MD5 starting constants,
            // and every digest would differ.
            Reset();
        }

        public static string ComputeHash(string input)
        {
            // Null and empty input both return an empty string rather than the digest of zero
            // bytes.
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            return ComputeHash(Encoding.UTF8.GetBytes(input));
        }

        public static string ComputeHash(byte[] input)
        {
            if (input == null || input.Length == 0)
            {
                return string.Empty;
            }

            // A fresh instance for each call, so the static overloads share no state between
            // callers.
            MD5Helper md5 = new MD5Helper();
            md5.Update(input, 0, input.Length);
            byte[] hash = new byte[16];
            md5.Finalize(hash);
            return BytesToHexString(hash);
        }

        private static string BytesToHexString(byte[] bytes)
        {
            // Each byte becomes two lowercase hex digits, high nibble first; e.g. 0x3A gives b >>
            // 4 = 3 and b & 0x0F = 10, so "3a", and a 16-byte digest gives 32 characters.
            char[] hexChars = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i] & 0xFF;
                hexChars[i * 2] = "0123456789abcdef"[b >> 4];
                hexChars[i * 2 + 1] = "0123456789abcdef"[b & 0x0F];
            }

            return new string(hexChars);
        }

        /// <summary>
        /// Appends length bytes starting at offset; data split over several calls gives the same
        /// digest as one call with all of it joined. Null input or a length of zero or less is
        /// ignored.
        /// </summary>
        public void Update(byte[] input, int offset, int length)
        {
            if (input == null || length <= 0)
            {
                return;
            }

            // 计算已经存储的字节数
            int index = (int)(_count[0] >> 3) & 0x3F;

            // 更新比特数
            _count[0] += (uint)(length << 3);
            // If the low word wrapped around, the sum came out smaller than what was added, so one
            // is carried into the high word; the next line adds the bits that never fit in the low
            // word (length >> 29 equals length * 8 >> 32).
            if (_count[0] < (uint)(length << 3))
            {
                _count[1]++;
            }
            _count[1] += (uint)(length >> 29);

            // 计算剩余可以存储的空间
            int remaining = 64 - index;
            // index is the buffer fill before this call and remaining is the room left in the
            // current block; e.g. with fill 50 and length 100, 14 bytes complete the buffer, one
            // 64-byte block goes straight from input, and the last 22 bytes are buffered at index
            // 0.
            int i = 0;

            // 处理足够长的数据，可以直接处理完整的块
            if (length >= remaining)
            {
                // 复制数据到缓冲区
                Buffer.BlockCopy(input, offset, _buffer, index, remaining);
                // 处理缓冲区中的数据
                Transform(_buffer);
                i = remaining;

                // 处理超过 64 字节的数据
                for (; i + 63 < length; i += 64)
                {
                    // Full blocks are copied out because Transform decodes from position 0 of
                    // whatever array it receives.
                    byte[] tempBlock = new byte[64];
                    Buffer.BlockCopy(input, offset + i, tempBlock, 0, 64);
                    Transform(tempBlock);
                }

                // The buffer has just been consumed, so the tail is copied to its start.
                index = 0;
            }
            else
            {
                // Input too short to complete a block is only appended after the bytes already
                // buffered, with no transform.
                i = 0;
            }

            // 将剩余数据复制到缓冲区
            Buffer.BlockCopy(input, offset + i, _buffer, index, length - i);
        }

        /// <summary>
        /// Writes the digest into the first 16 bytes of digest, which must hold at least 16. It
        /// then resets the instance so it can hash new data.
        /// </summary>
        public void Finalize(byte[] digest)
        {
            // 编码字节数
            byte[] bits = new byte[8];
            // The length is encoded before padding because the padding Updates below also increase
            // _count.
            Encode(bits, _count, 8);

            // 填充至最后的长度
            int index = (int)(_count[0] >> 3) & 0x3f;
            // Pads until 56 bytes of a block are filled, leaving room for the 8-byte length; e.g.
            // fill 10 pads 46 bytes for one final block, while fill 60 pads 60 bytes, which ends
            // one block and fills 56 of the next.
            int padLen = (index < 56) ? (56 - index) : (120 - index);
            byte[] padding = new byte[64];
            // Padding is a single 0x80 byte followed by zeros.
            padding[0] = 0x80;
            Update(padding, 0, padLen);

            // 添加字节数
            Update(bits, 0, 8);

            // 输出最终摘要
            Encode(digest, _state, 16);

            // 重置状态
            Reset();
        }

        /// <summary>
        /// Returns the instance to its starting state; called by the constructor and at the end of
        /// Finalize.
        /// </summary>
        private void Reset()
        {
            // MD5 的初始常量
            _state[0] = 0x67452301;
            _state[1] = 0xefcdab89;
            _state[2] = 0x98badcfe;
            _state[3] = 0x10325476;

            _count[0] = 0;
            _count[1] = 0;

            Array.Clear(_buffer, 0, _buffer.Length);
        }

        #region MD5算法
        /// <summary>
        /// 核心计算函数
        /// </summary>
        /// <param name="block"></param>
        private void Transform(byte[] block)
        {
            // Works on copies of the state so the block's result can be added back at the end.
            uint a = _state[0];
            uint b = _state[1];
            uint c = _state[2];
            uint d = _state[3];

            uint[] x = new uint[16];
            // Splits the 64-byte block into sixteen little-endian 32-bit words; block must have at
            // least 64 bytes.
            Decode(x, block, 64);

            // Round 1
            a = FF(a, b, c, d, x[0], 7, 0xd76aa478);
            // Each step updates one of the four words from the other three, one message word, a
            // shift and a constant, and the a, d, c, b order repeats every four steps.
            d = FF(d, a, b, c, x[1], 12, 0xe8c7b756);
            c = FF(c, d, a, b, x[2], 17, 0x242070db);
            b = FF(b, c, d, a, x[3], 22, 0xc1bdceee);
            a = FF(a, b, c, d, x[4], 7, 0xf57c0faf);
            d = FF(d, a, b, c, x[5], 12, 0x4787c62a);
            c = FF(c, d, a, b, x[6], 17, 0xa8304613);
            b = FF(b, c, d, a, x[7], 22, 0xfd469501);
            a = FF(a, b, c, d, x[8], 7, 0x698098d8);
            d = FF(d, a, b, c, x[9], 12, 0x8b44f7af);
            c = FF(c, d, a, b, x[10], 17, 0xffff5bb1);
            b = FF(b, c, d, a, x[11], 22, 0x895cd7be);
            a = FF(a, b, c, d, x[12], 7, 0x6b901122);
            d = FF(d, a, b, c, x[13], 12, 0xfd987193);
            c = FF(c, d, a, b, x[14], 17, 0xa679438e);
            b = FF(b, c, d, a, x[15], 22, 0x49b40821);

            // Round 2
            a = GG(a, b, c, d, x[1], 5, 0xf61e2562);
            d = GG(d, a, b, c, x[6], 9, 0xc040b340);
            c = GG(c, d, a, b, x[11], 14, 0x265e5a51);
            b = GG(b, c, d, a, x[0], 20, 0xe9b6c7aa);
            a = GG(a, b, c, d, x[5], 5, 0xd62f105d);
            d = GG(d, a, b, c, x[10], 9, 0x02441453);
            c = GG(c, d, a, b, x[15], 14, 0xd8a1e681);
            b = GG(b, c, d, a, x[4], 20, 0xe7d3fbc8);
            a = GG(a, b, c, d, x[9], 5, 0x21e1cde6);
            d = GG(d, a, b, c, x[14], 9, 0xc33707d6);
            c = GG(c, d, a, b, x[3], 14, 0xf4d50d87);
            b = GG(b, c, d, a, x[8], 20, 0x455a14ed);
            a = GG(a, b, c, d, x[13], 5, 0xa9e3e905);
            d = GG(d, a, b, c, x[2], 9, 0xfcefa3f8);
            c = GG(c, d, a, b, x[7], 14, 0x676f02d9);
            b = GG(b, c, d, a, x[12], 20, 0x8d2a4c8a);

            // Round 3
            a = HH(a, b, c, d, x[5], 4, 0xfffa3942);
            d = HH(d, a, b, c, x[8], 11, 0x8771f681);
            c = HH(c, d, a, b, x[11], 16, 0x6d9d6122);
            b = HH(b, c, d, a, x[14], 23, 0xfde5380c);
            a = HH(a, b, c, d, x[1], 4, 0xa4beea44);
            d = HH(d, a, b, c, x[4], 11, 0x4bdecfa9);
            c = HH(c, d, a, b, x[7], 16, 0xf6bb4b60);
            b = HH(b, c, d, a, x[10], 23, 0xbebfbc70);
            a = HH(a, b, c, d, x[13], 4, 0x289b7ec6);
            d = HH(d, a, b, c, x[0], 11, 0xeaa127fa);
            c = HH(c, d, a, b, x[3], 16, 0xd4ef3085);
            b = HH(b, c, d, a, x[6], 23, 0x04881d05);
            a = HH(a, b, c, d, x[9], 4, 0xd9d4d039);
            d = HH(d, a, b, c, x[12], 11, 0xe6db99e5);
            c = HH(c, d, a, b, x[15], 16, 0x1fa27cf8);
            b = HH(b, c, d, a, x[2], 23, 0xc4ac5665);

            // Round 4
            a = II(a, b, c, d, x[0], 6, 0xf4292244);
            d = II(d, a, b, c, x[7], 10, 0x432aff97);
            c = II(c, d, a, b, x[14], 15, 0xab9423a7);
            b = II(b, c, d, a, x[5], 21, 0xfc93a039);
            a = II(a, b, c, d, x[12], 6, 0x655b59c3);
            d = II(d, a, b, c, x[3], 10, 0x8f0ccc92);
            c = II(c, d, a, b, x[10], 15, 0xffeff47d);
            b = II(b, c, d, a, x[1], 21, 0x85845dd1);
            a = II(a, b, c, d, x[8], 6, 0x6fa87e4f);
            d = II(d, a, b, c, x[15], 10, 0xfe2ce6e0);
            c = II(c, d, a, b, x[6], 15, 0xa3014314);
            b = II(b, c, d, a, x[13], 21, 0x4e0811a1);
            a = II(a, b, c, d, x[4], 6, 0xf7537e82);
            d = II(d, a, b, c, x[11], 10, 0xbd3af235);
            c = II(c, d, a, b, x[2], 15, 0x2ad7d2bb);
            b = II(b, c, d, a, x[9], 21, 0xeb86d391);

            // 更新缓冲区
            _state[0] += a;
            // These additions, like the sums inside the step functions, rely on uint arithmetic
            // wrapping modulo 2^32.
            _state[1] += b;
            _state[2] += c;
            _state[3] += d;
        }

        /// <summary>
        /// Writes words as little-endian bytes, lowest byte first; length counts output bytes and
        /// should be a multiple of 4, with input holding length / 4 words.
        /// </summary>
        private void Encode(byte[] output, uint[] input, int length)
        {
            int j = 0;
            for (int i = 0; i < length; i += 4)
            {
                output[i] = (byte)(input[j] & 0xFF);
                output[i + 1] = (byte)((input[j] >> 8) & 0xFF);
                output[i + 2] = (byte)((input[j] >> 16) & 0xFF);
                output[i + 3] = (byte)((input[j] >> 24) & 0xFF);
                j++;
            }
        }

        /// <summary>
        /// Inverse of Encode: packs each group of four bytes into one word, lowest byte first; e.g.
        /// bytes 01 02 03 04 give 0x04030201.
        /// </summary>
        private void Decode(uint[] output, byte[] input, int length)
        {
            int j = 0;
            for (int i = 0; i < length; i += 4)
            {
                output[j] = ((uint)input[i] | ((uint)input[i + 1] << 8) | ((uint)input[i + 2] << 16) | ((uint)input[i + 3] << 24));
                j++;
            }
        }

        #region 非线性函数FF、GG、HH、II

        /// <summary>
        /// Round 1 step: takes each bit from c where b is 1 and from d where b is 0, adds that, x
        /// and t to a, rotates by s and adds b.
        /// </summary>
        private static uint FF(uint a, uint b, uint c, uint d, uint x, int s, uint t)
        {
            return RotateLeft(a + ((b & c) | (~b & d)) + x + t, s) + b;
        }

        /// <summary>
        /// Round 2 step selects bits from b where d is 1 and from c where d is 0.
        /// </summary>
        private static uint GG(uint a, uint b, uint c, uint d, uint x, int s, uint t)
        {
            return RotateLeft(a + ((b & d) | (c & ~d)) + x + t, s) + b;
        }

        /// <summary>
        /// Round 3 step uses the XOR of b, c and d.
        /// </summary>
        private static uint HH(uint a, uint b, uint c, uint d, uint x, int s, uint t)
        {
            return RotateLeft(a + (b ^ c ^ d) + x + t, s) + b;
        }

        /// <summary>
        /// Round 4 step combines c with b OR the complement of d.
        /// </summary>
        private static uint II(uint a, uint b, uint c, uint d, uint x, int s, uint t)
        {
            return RotateLeft(a + (c ^ (b | ~d)) + x + t, s) + b;
        }

        private static uint RotateLeft(uint x, int n)
        {
            // Rotation rather than shift, so bits leaving the top come back in at the bottom; the
            // callers here pass shifts between 4 and 23.
            return (x << n) | (x >> (32 - n));
        }

        #endregion

        #endregion

        #region 硬盘监控单盘

        /// <summary>  
        /// 计算硬盘信息的MD5值。 
        /// </summary>  
        /// <returns>MD5值</returns>  
        public static byte[] CountDiskChkMD5(ulong sectorSize, ulong diskSize, PartitionTableType dptType, string diskName, string vendor, string serialNumber, string model, string uuid)
        {
            // Builds one byte sequence from the disk's fields in a fixed order, so equal values
            // always give the same 16 raw digest bytes; changing the order, a field's width or its
            // encoding changes every resulting hash.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (BinaryWriter binWriter = new BinaryWriter(memoryStream))
                {
                    // BinaryWriter writes the two ulongs as 8 bytes each and the enum cast to int
                    // as 4 bytes, little-endian, so the data is at least 20 bytes and never empty.
                    binWriter.Write(sectorSize);
                    binWriter.Write(diskSize);
                    binWriter.Write((int)dptType);
                    if (!string.IsNullOrEmpty(diskName))
                    {
                        // Strings are written as raw UTF-8 bytes with no length prefix, and null
                        // or empty ones add nothing, so only the joined text of the present
                        // strings reaches the hash.
                        binWriter.Write(Encoding.UTF8.GetBytes(diskName));
                    }

                    if (!string.IsNullOrEmpty(vendor))
                    {
                        binWriter.Write(Encoding.UTF8.GetBytes(vendor));
                    }

                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        binWriter.Write(Encoding.UTF8.GetBytes(serialNumber));
                    }

                    if (!string.IsNullOrEmpty(model))
                    {
                        binWriter.Write(Encoding.UTF8.GetBytes(model));
                    }

                    if (!string.IsNullOrEmpty(uuid))
                    {
                        binWriter.Write(Encoding.UTF8.GetBytes(uuid));
                    }

                    byte[] data = memoryStream.ToArray();

                    byte[] hashByte = new byte[16];
                    // Hashed through an instance rather than ComputeHash, so the caller gets 16
                    // raw bytes instead of hex.
                    MD5Helper md5 = new MD5Helper();
                    md5.Update(data, 0, data.Length);
                    md5.Finalize(hashByte);
                    return hashByte;
                }
            }
        }

        /// <summary>  
        /// 计算硬盘信息的MD5值，以十六进制字符串返回。 
        /// </summary>  
        /// <returns>MD5值</returns>  
        public static string CountDiskChkMD5String(ulong sectorSize, ulong diskSize, PartitionTableType dptType, string diskName, string vendor, string serialNumber, string model, string uuid)
        {
            // Same digest as CountDiskChkMD5, rendered as 32 lowercase hex characters.
            return BytesToHexString(CountDiskChkMD5(sectorSize, diskSize, dptType, diskName, vendor, serialNumber, model, uuid));
        }
        #endregion
    }
}
