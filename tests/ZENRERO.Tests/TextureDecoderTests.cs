using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace ZENRERO.Tests
{
    public class TextureDecoderTests
    {
        private static readonly Color Red = Color.FromArgb(248, 0, 0), Green = Color.FromArgb(0, 252, 0),
            Blue = Color.FromArgb(0, 0, 248), White = Color.FromArgb(248, 252, 248), Black = Color.FromArgb(0, 0, 0);

        // Writes a texture (size exponents at 0x0A, 8-byte blocks from 0x20: two colours and the index word,
        // big-endian), runs the decoder on it as `TextureDecoder <file>` and reads back <file>.png.
        private static Bitmap Decode(byte widthExponent, byte heightExponent, params (ushort color1, ushort color2, uint index)[] blocks)
        {
            byte[] file = new byte[0x20 + 8 * blocks.Length];
            file[0x0A] = widthExponent;
            file[0x0B] = heightExponent;
            for (int i = 0; i < blocks.Length; i++)
            {
                ulong block = (ulong)blocks[i].color1 << 48 | (ulong)blocks[i].color2 << 32 | blocks[i].index;
                for (int b = 0; b < 8; b++)
                {
                    file[0x20 + 8 * i + b] = (byte)(block >> (56 - 8 * b));
                }
            }
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tex");
            File.WriteAllBytes(path, file);
            Program.Main(new[] { path });
            Bitmap png;
            using (Bitmap written = new Bitmap(path + ".png"))
            {
                png = new Bitmap(written);
            }
            File.Delete(path);
            File.Delete(path + ".png");
            return png;
        }

        // Texture pixel (x, y) is PNG pixel (x, height-1-y): the PNG is flipped vertically.
        private static void AssertPixel(Color expected, Bitmap png, int x, int y)
        {
            Assert.Equal(expected.ToArgb(), png.GetPixel(x, png.Height - 1 - y).ToArgb());
        }

        [Fact]
        public void Texture8x8DecodesItsFourBlocksFlippedVertically()
        {
            // Blocks top-left, top-right, bottom-left, bottom-right; the last one has its top row at index 1 (color2).
            Bitmap png = Decode(3, 3, (0xF800, 0, 0), (0x07E0, 0, 0), (0x001F, 0, 0), (0xFFFF, 0, 0x55000000));
            Assert.Equal(new Size(8, 8), png.Size);
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    Color expected = y < 4 ? (x < 4 ? Red : Green) : x < 4 ? Blue : y == 4 ? Black : White;
                    AssertPixel(expected, png, x, y);
                }
            }
        }

        [Fact]
        public void BothColourModes()
        {
            // Each row of a block takes the indices 0, 1, 2, 3 from left to right.
            Bitmap png = Decode(3, 3, (0xF800, 0x001F, 0x1B1B1B1B), (0x001F, 0xF800, 0x1B1B1B1B), (0, 0, 0), (0, 0, 0));
            Color[] expected =
            {
                // color1 > color2: the two colours, then two thirds and one third of the way.
                Red, Blue, Color.FromArgb(165, 0, 82), Color.FromArgb(82, 0, 165),
                // Otherwise: the two colours, the midpoint, then transparent.
                Blue, Red, Color.FromArgb(124, 0, 124), Color.FromArgb(0, 0, 0, 0),
            };
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    AssertPixel(expected[x], png, x, y);
                }
            }
        }

        [Fact]
        public void Texture2x2TakesEachPixelsOwnIndexBits()
        {
            // Pixel (x, y) of a block takes bits 30-2*(4y+x) and up: here (0,0)=0, (1,0)=1, (0,1)=2, (1,1)=3.
            Bitmap png = Decode(1, 1, (0xF800, 0x001F, 0x10B00000), (0, 0, 0), (0, 0, 0), (0, 0, 0));
            Assert.Equal(new Size(2, 2), png.Size);
            AssertPixel(Red, png, 0, 0);
            AssertPixel(Blue, png, 1, 0);
            AssertPixel(Color.FromArgb(165, 0, 82), png, 0, 1);
            AssertPixel(Color.FromArgb(82, 0, 165), png, 1, 1);
        }
    }
}
