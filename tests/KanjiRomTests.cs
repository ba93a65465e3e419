/*
 * Runs the KanjiRom converter's Main as a user would and checks the bitmap it writes. Each test
 * works in its own temporary folder, writes a 131072-byte ROM with a few bits set, and looks for
 * those bits as white pixels.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Xunit;

public class KanjiRomTests : IDisposable
{
    readonly string cwd = Directory.GetCurrentDirectory();
    readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public KanjiRomTests()
    {
        Directory.CreateDirectory(dir);
        // With this folder current, Run can pass the bare file name and find the output beside it.
        Directory.SetCurrentDirectory(dir);
    }

    public void Dispose()
    {
        // The old directory is restored first, so the folder is no longer current when it is
        // deleted.
        Directory.SetCurrentDirectory(cwd);
        Directory.Delete(dir, true);
    }

    // As a user runs it: in the ROM's folder, with the file's name alone as the argument.
    static void Run(string name, byte[] rom)
    {
        File.WriteAllBytes(name, rom);
        Assembly.Load("KanjiRom").GetType("fontbmp.Program")
            .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { new[] { name } });
    }

    static bool White(Bitmap bmp, int x, int y)
    {
        // ARGB values are compared because Color equality also compares names, and Color.White is
        // named while GetPixel's result is not.
        return bmp.GetPixel(x, y).ToArgb() == Color.White.ToArgb();
    }

    [Fact]
    public void Kanji1HasHalfWidthRowsThenFullWidthFromY144()
    {
        var rom = new byte[131072];
        // 0x80 is the leftmost bit, so it lights x 0 while x 1 stays black.
        rom[0] = 0x80;
        // 0x01 here lights x 7 and 0x80 in the next byte lights x 8, so a full-width row spans two
        // bytes.
        rom[0x2400] = 0x01;
        rom[0x2401] = 0x80;
        Run("KANJI1.ROM", rom);
        using (var bmp = new Bitmap("kanji1.bmp"))
        {
            // One bit per pixel gives 131072 × 8 = 1024 × 1024 pixels; this sheet has 80 more
            // rows.
            Assert.Equal(new Size(1024, 1104), bmp.Size);
            Assert.True(White(bmp, 0, 0));
            Assert.True(White(bmp, 7, 144));
            Assert.True(White(bmp, 8, 144));
            Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(1, 0).ToArgb());
        }
    }

    [Fact]
    public void Kanji2IsFullWidthFromOffset0AndPrintsByteCount()
    {
        var rom = new byte[131072];
        // Byte 0x20 begins the second 32-byte glyph, which is drawn 16 px right of the first.
        rom[0x20] = 0x80;
        var output = new StringWriter();
        Console.SetOut(output);
        Run("Kanji2.rom", rom);
        using (var bmp = new Bitmap("kanji2.bmp"))
        {
            Assert.Equal(new Size(1024, 1024), bmp.Size);
            Assert.True(White(bmp, 16, 0));
            Assert.False(White(bmp, 0, 0));
        }
        Assert.Equal("131072", output.ToString().Trim());
    }

    [Fact]
    public void RomOfAnotherSizeWritesNothing()
    {
        Run("KANJI1.ROM", new byte[131071]);
        Assert.False(File.Exists("kanji1.bmp"));
    }
}
