/// <summary>
/// Converts a file of block-compressed image data into a PNG saved beside it. Main reads two size
/// exponents from the header, moves the stream to the pixel data and passes it to DecodeImage.
/// DecodeImage reads blocks one after another from the stream's current position, so that position
/// is the state the two methods share. Main then flips the decoded rows vertically and saves the
/// result. DecodeImage walks 8×8 tiles, each made of four 4×4 blocks that hold two RGB565 colours
/// and 32 bits of two-bit indices.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The first argument is the input path, and the output goes to that same path with ".png"
        // appended.
        string path = args[0];
        byte[] bytes = new byte[2];
        System.IO.Stream stream = new System.IO.FileStream(path, System.IO.FileMode.Open);
        stream.Position = 0x0A;
        stream.Read(bytes, 0, 2);
        // The header bytes at offset 0x0A are base-2 exponents, so a byte of 8 gives 256 pixels
        // and both sides are always powers of two.
        uint width = (uint)System.Math.Pow(2, bytes[0]);
        uint height = (uint)System.Math.Pow(2, bytes[1]);
        // DecodeImage starts reading at the current position, so the stream must sit at 0x20,
        // where block data begins, before the call.
        stream.Position = 0x20;
        System.Drawing.Bitmap image = Program.DecodeImage(stream, width, height);
        stream.Close();
        System.Drawing.Bitmap final = new System.Drawing.Bitmap(image.Width, image.Height);
        for (int i = 0; i < image.Width; i++)
        {
            for (int j = 0; j < image.Height; j++)
            {
                // Rows are mirrored, so output row 0 takes the last decoded row. For a height of
                // 256, output row 0 comes from row 255.
                final.SetPixel(i, j, image.GetPixel(i, image.Height - j - 1));
            }
        }

        final.Save(path + ".png");
    }

    public static System.Drawing.Bitmap DecodeImage(System.IO.Stream stream, uint width, uint height)
    {
        System.Drawing.Bitmap final = new System.Drawing.Bitmap((int)width, (int)height);

        byte[] data = new byte[8];
        // Tiles are read in row order, 8×8 at a time, and a tile that overhangs the image edge
        // still consumes all four of its blocks.
        for (int Y = 0; Y < height; Y += 8)
        {
            for (int X = 0; X < width; X += 8)
            {
                // Within a tile, the four 4×4 blocks come top-left, top-right, bottom-left, then
                // bottom-right, at 8 bytes each.
                for (int dY = 0; dY < 8; dY += 4)
                {
                    for (int dX = 0; dX < 8; dX += 4)
                    {
                        stream.Read(data, 0, 8);

                        // Both colours and the index word are read big-endian.
                        ushort color1 = (ushort)((data[0] << 8) | data[1]);
                        ushort color2 = (ushort)((data[2] << 8) | data[3]);
                        uint index = (uint)((data[4] << 24) | (data[5] << 16) | (data[6] << 8) | data[7]);

                        // Fields expand from 5 or 6 bits by a plain shift, so 31 becomes 248 and
                        // 63 becomes 252. Red is in the top 5 bits and blue in the low 5, e.g.
                        // 0xF800 gives pure red.
                        byte b0 = (byte)((color1 & 0x1f) << 3);
                        byte g0 = (byte)(((color1 >> 5) & 0x3f) << 2);
                        byte r0 = (byte)(((color1 >> 11) & 0x1f) << 3);
                        byte b1 = (byte)((color2 & 0x1f) << 3);
                        byte g1 = (byte)(((color2 >> 5) & 0x3f) << 2);
                        byte r1 = (byte)(((color2 >> 11) & 0x1f) << 3);

                        // Pixels are visited backwards from the bottom-right while the index word
                        // is consumed from its low bits. So the top two bits of data[4] belong to
                        // the top-left pixel, and the low two bits of data[7] belong to the
                        // bottom-right one.
                        for (int y = 3; y >= 0; y--)
                        {
                            for (int x = 3; x >= 0; x--)
                            {
                                int finalX = X + dX + x;
                                int finalY = Y + dY + y;

                                // A clipped pixel still shifts out its two index bits before it is
                                // skipped, so the remaining pixels of the block read their own bits.
                                uint colorIndex = 0x3 & index;
                                index >>= 2;
                                if (finalX >= width || finalY >= height)
                                {
                                    continue;
                                }
                                System.Drawing.Color pixelColor;

                                switch (colorIndex)
                                {
                                    case 0:
                                        pixelColor = System.Drawing.Color.FromArgb(0xFF, r0, g0, b0);
                                        break;
                                    case 1:
                                        pixelColor = System.Drawing.Color.FromArgb(0xFF, r1, g1, b1);
                                        break;
                                    case 2:
                                        // Comparing the raw 16-bit colours picks the mode. When
                                        // color1 > color2, indices 2 and 3 are thirds between the
                                        // two colours; otherwise index 2 is their midpoint. With
                                        // r0 of 248 and r1 of 0, index 2 gives 165 in four-colour
                                        // mode and 124 in three-colour mode.
                                        if (color1 > color2)
                                        {
                                            pixelColor = System.Drawing.Color.FromArgb(0xFF, (byte)((r0 * 2 + r1) / 3), (byte)((g0 * 2 + g1) / 3), (byte)((b0 * 2 + b1) / 3));
                                        }
                                        else
                                        {
                                            pixelColor = System.Drawing.Color.FromArgb(0xFF, (byte)((r0 + r1) / 2), (byte)((g0 + g1) / 2), (byte)((b0 + b1) / 2));
                                        }
                                        break;
                                    case 3:
                                        if (color1 > color2)
                                        {
                                            // Integer division truncates, so r0 of 248 and r1 of 0
                                            // give 82 here.
                                            pixelColor = System.Drawing.Color.FromArgb(0xFF, (byte)((r0 + 2 * r1) / 3), (byte)((g0 + 2 * g1) / 3), (byte)((b0 + 2 * b1) / 3));
                                        }
                                        else
                                        {
                                            // In three-colour mode index 3 is transparent.
                                            pixelColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
                                        }
                                        break;
                                    default:
                                        continue;
                                }

                                final.SetPixel(finalX, finalY, pixelColor);
                            }
                        }
                    }
                }
            }
        }
        return final;
    }
}
