// Stand-in game server: blank PNG images made in memory (placeholders for the images the web side serves).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameServer
{
    internal static class Png
    {
        private static readonly uint[] CrcTable = MakeCrcTable();
        private static readonly Lazy<byte[]> large = new Lazy<byte[]>(() => Blank(1024, 2559, CompressionLevel.NoCompression));

        /// <summary>A white RGBA image stored without compression, so its size is about 10 MB.</summary>
        public static byte[] Large => large.Value;

        public static byte[] Small { get; } = Blank(64, 64, CompressionLevel.Optimal);

        private static byte[] Blank(int width, int height, CompressionLevel level)
        {
            byte[] raw = new byte[height * (1 + width * 4)];
            for (int y = 0; y < height; y++)
            {
                // Each row: filter byte 0, then white opaque pixels.
                Array.Fill(raw, (byte)255, y * (1 + width * 4) + 1, width * 4);
            }
            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, level))
                {
                    z.Write(raw, 0, raw.Length);
                }
                idat = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new byte[13];
                WriteBigEndian(header, 0, (uint)width);
                WriteBigEndian(header, 4, (uint)height);
                header[8] = 8;  // bit depth
                header[9] = 6;  // RGBA
                Chunk(png, "IHDR", header);
                Chunk(png, "IDAT", idat);
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length);
            var tail = new byte[4];
            WriteBigEndian(tail, 0, crc ^ 0xFFFFFFFF);
            s.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc = CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
