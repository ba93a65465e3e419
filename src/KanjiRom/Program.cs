/*
 * Renders the 16-row dot patterns stored in a 131072-byte ROM image as white pixels on a bitmap
 * and saves it under a fixed name in the working directory. Main picks one of two decoders from
 * the command-line file name. kanji1 reads a block of 8-pixel-wide patterns followed by
 * 16-pixel-wide ones, and kanji2 reads 16-pixel-wide patterns only. Each set bit becomes one white
 * pixel, and bit 0x80 of each byte is the leftmost pixel.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace fontbmp
{
    class Program
    {
        /// <summary>
        /// The whole first argument is compared after ToUpperInvariant, so the match ignores case
        /// but fails for any path with a directory part. With no arguments, or with a name that
        /// matches neither ROM, the program exits without output.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            if (args[0].ToUpperInvariant() == "KANJI1.ROM")
            {
                kanji1(args[0]);
            }

            // The two names differ, so at most one of these checks succeeds for a given argument.
            if (args[0].ToUpperInvariant() == "KANJI2.ROM")
            {
                kanji2(args[0]);
            }
        }

        /// <summary>
        /// Draws the file as a 1024x1104 image. The top 144 rows hold 8x16 patterns from bytes
        /// 0x0000-0x23FF, and the rows below hold 16x16 patterns from offset 0x2400 on. Returns
        /// silently if the file is missing or not 131072 bytes long.
        /// </summary>
        public static void kanji1(string rom)
        {
            if (!File.Exists(rom))
            {
                return;
            }

            FileInfo fi = new FileInfo(rom);
            // 131072 is 0x20000, the same limit the second loop checks, so the index math below
            // can rely on the array length.
            if (fi.Length != 131072)
            {
                return;
            }

            byte[] cg = File.ReadAllBytes(rom);

            // Width is 64 cells of 16 pixels. Height is 9 rows of 16 for the narrow block plus 60
            // rows of 16 for the wide block: 144 + 960 = 1104.
            Bitmap bmp = new Bitmap(1024, 1104, PixelFormat.Format32bppRgb);
            // i counts the bytes consumed so far, in the same order the loops read them. After the
            // first block it equals 0x2400, which is also where the second block starts.
            int i = 0;
            // Each 8x16 pattern is 16 consecutive bytes, one per pixel row, and 64 patterns make a
            // 0x400-byte band. For example, j=1, k=2, m=3 reads byte 0x423 into pixels x 16..23 at
            // y 19. These cells span only x 0..511, so the right half of the top 144 rows is never
            // drawn.
            for (int j = 0; j < 9; j++)
            {
                for (int k = 0; k < 64; k++)
                {
                    for (int m = 0; m < 16; m++)
                    {
                        // Bits are tested from 0x80 down to 0x1 so that the byte's high bit lands
                        // at the cell's left edge. Clear bits leave the pixel as the bitmap was
                        // created.
                        if ((cg[j * 0x400 + k * 16 + m] & 0x80) != 0)
                        {
                            bmp.SetPixel(k * 8, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x400 + k * 16 + m] & 0x40) != 0)
                        {
                            bmp.SetPixel(k * 8 + 1, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x400 + k * 16 + m] & 0x20) != 0)
                        {
                            bmp.SetPixel(k * 8 + 2, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x400 + k * 16 + m] & 0x10) != 0)
                        {
                            bmp.SetPixel(k * 8 + 3, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x400 + k * 16 + m] & 0x8) != 0)
                        {
                            bmp.SetPixel(k * 8 + 4, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x400 + k * 16 + m] & 0x4) != 0)
                        {
                            bmp.SetPixel(k * 8 + 5, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x400 + k * 16 + m] & 0x2) != 0)
                        {
                            bmp.SetPixel(k * 8 + 6, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x400 + k * 16 + m] & 0x1) != 0)
                        {
                            bmp.SetPixel(k * 8 + 7, j * 16 + m, Color.White);
                        }
                        i++;
                    }
                }
            }

            // Each 16x16 pattern is 32 bytes, two per pixel row, and 64 patterns make a 0x800-byte
            // band. Sixty bands would need 0x2400 + 60 * 0x800 = 0x20400 bytes, which is more than
            // the file holds.
            for (int j = 0; j < 60; j++)
            {
                for(int k = 0; k < 64; k++)
                {
                    for(int m = 0; m< 16; m++)
                    {
                        // i matches the offset of the byte pair about to be read, so this stops
                        // before reading past the array end. The break leaves only the m loop, so
                        // every later pattern also breaks at once. The limit is reached at j=59,
                        // k=32, so the last band shows 32 patterns and the rest stays blank.
                        if (i >= 0x20000)
                        {
                            break;
                        }
                        // Left byte of the pair. For example, j=0, k=1, m=2 reads 0x2424 into x
                        // 16..23 at y 146.
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2] & 0x80) != 0)
                        {
                            bmp.SetPixel(k * 16, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2] & 0x40) != 0)
                        {
                            bmp.SetPixel(k * 16 + 1, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2] & 0x20) != 0)
                        {
                            bmp.SetPixel(k * 16 + 2, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2] & 0x10) != 0)
                        {
                            bmp.SetPixel(k * 16 + 3, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2] & 0x8) != 0)
                        {
                            bmp.SetPixel(k * 16 + 4, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2] & 0x4) != 0)
                        {
                            bmp.SetPixel(k * 16 + 5, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2] & 0x2) != 0)
                        {
                            bmp.SetPixel(k * 16 + 6, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2] & 0x1) != 0)
                        {
                            bmp.SetPixel(k * 16 + 7, 144 + j * 16 + m, Color.White);
                        }

                        // Right byte of the pair (0x2425 in the same example), drawn into the
                        // cell's right half at x +8..+15.
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2 + 1] & 0x80) != 0)
                        {
                            bmp.SetPixel(k * 16 + 8, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2 + 1] & 0x40) != 0)
                        {
                            bmp.SetPixel(k * 16 + 9, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2 + 1] & 0x20) != 0)
                        {
                            bmp.SetPixel(k * 16 + 10, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2 + 1] & 0x10) != 0)
                        {
                            bmp.SetPixel(k * 16 + 11, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2 + 1] & 0x8) != 0)
                        {
                            bmp.SetPixel(k * 16 + 12, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2 + 1] & 0x4) != 0)
                        {
                            bmp.SetPixel(k * 16 + 13, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2 + 1] & 0x2) != 0)
                        {
                            bmp.SetPixel(k * 16 + 14, 144 + j * 16 + m, Color.White);
                        }
                        if ((cg[0x2400 + j * 0x800 + k * 0x20 + m * 2 + 1] & 0x1) != 0)
                        {
                            bmp.SetPixel(k * 16 + 15, 144 + j * 16 + m, Color.White);
                        }
                        // Advances by the two bytes just drawn, keeping i equal to the next pair's
                        // offset for the limit check above.
                        i += 2;
                    }
                }
            }
            // Written to the current working directory, replacing any existing file with this
            // name.
            bmp.Save("kanji1.bmp");
        }

        /// <summary>
        /// Treats the whole file as 16x16 patterns and draws them on a 1024x1024 image. It applies
        /// the same existence and 131072-byte checks as kanji1 and returns silently if either
        /// fails.
        /// </summary>
        public static void kanji2(string rom)
        {
            if (!File.Exists(rom))
            {
                return;
            }
            
            FileInfo fi = new FileInfo(rom);
            if (fi.Length != 131072)
            {
                return;
            }

            byte[] cg = File.ReadAllBytes(rom);

            Bitmap bmp = new Bitmap(1024, 1024, PixelFormat.Format32bppRgb);
            int i = 0;
            // 64 bands * 64 patterns * 32 bytes = 0x20000, exactly the checked file size, so no
            // bounds check is needed here. For example, j=2, k=3, m=5 reads bytes 0x106A and
            // 0x106B into x 48..63 at y 37.
            for (int j = 0; j < 64; j++)
            {
                for (int k = 0; k < 64; k++)
                {
                    for (int m = 0; m < 16; m++)
                    {
                        if ((cg[j * 0x800 + k * 0x20 + m*2] & 0x80) != 0)
                        {
                            bmp.SetPixel(k * 16, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2] & 0x40) != 0)
                        {
                            bmp.SetPixel(k * 16 + 1, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2] & 0x20) != 0)
                        {
                            bmp.SetPixel(k * 16 + 2, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2] & 0x10) != 0)
                        {
                            bmp.SetPixel(k * 16 + 3, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2] & 0x8) != 0)
                        {
                            bmp.SetPixel(k * 16 + 4, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2] & 0x4) != 0)
                        {
                            bmp.SetPixel(k * 16 + 5, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2] & 0x2) != 0)
                        {
                            bmp.SetPixel(k * 16 + 6, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2] & 0x1) != 0)
                        {
                            bmp.SetPixel(k * 16 + 7, j * 16 + m, Color.White);
                        }

                        // The second byte of each row pair supplies pixels 8..15 of the cell,
                        // again high bit first.
                        if ((cg[j * 0x800 + k * 0x20 + m*2+1] & 0x80) != 0)
                        {
                            bmp.SetPixel(k * 16 + 8, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2+1] & 0x40) != 0)
                        {
                            bmp.SetPixel(k * 16 + 9, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2+1] & 0x20) != 0)
                        {
                            bmp.SetPixel(k * 16 + 10, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2+1] & 0x10) != 0)
                        {
                            bmp.SetPixel(k * 16 + 11, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2+1] & 0x8) != 0)
                        {
                            bmp.SetPixel(k * 16 + 12, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2+1] & 0x4) != 0)
                        {
                            bmp.SetPixel(k * 16 + 13, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2+1] & 0x2) != 0)
                        {
                            bmp.SetPixel(k * 16 + 14, j * 16 + m, Color.White);
                        }
                        if ((cg[j * 0x800 + k * 0x20 + m*2+1] & 0x1) != 0)
                        {
                            bmp.SetPixel(k * 16 + 15, j * 16 + m, Color.White);
                        }
                        i+=2;
                    }
                }
            }

            // Prints the byte count consumed. With the fixed loop bounds this is always 131072.
            Console.WriteLine(i);
            bmp.Save("kanji2.bmp");
        }

    }
}
