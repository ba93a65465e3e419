/*
 * Drives the font-sheet window through its controls as a user would. Set fills in the text, font,
 * size, margin, outline, fill style, cell size and colour; Preview clicks the button and finds the
 * preview window; Sheet copies its picture for pixel checks. All tests share one MainForm and its
 * preview window, so a setting that a test changes stays for the next test unless it is set back.
 * Fill-style indices 0, 1 and 2 select solid, gradient and image fill.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FontBMP;
using Xunit;

// Glyph tests use DejaVu Sans at 15 pt (20 px), from the README's install line.
public class MainFormTests
{
    // One window for all tests, as the program has: the preview window it owns is shared too.
    static readonly MainForm Form = Start();
    const string Block = "\u2588";
    static readonly Color Red = Color.FromArgb(255, 0, 0), Green = Color.FromArgb(0, 255, 0), Blue = Color.FromArgb(0, 0, 255);

    static MainForm Start()
    {
        var form = new MainForm();
        form.Show();
        return form;
    }

    static T Get<T>(string name) where T : Control
    {
        // Find searches child controls at any depth, and Single fails the test if the name is
        // missing or repeated.
        return (T)Form.Controls.Find(name, true).Single();
    }

    // The settings a user makes before a preview; the colour dialog's choice lands in the swatch.
    static void Set(string text, int fill, int width, int height, Color colour)
    {
        Get<TextBox>("txtLetters").Text = text;
        Get<ComboBox>("cmbFont").SelectedItem = "DejaVu Sans";
        Get<NumericUpDown>("numFontSize").Value = 15;
        Get<NumericUpDown>("numMargin").Value = 0;
        Get<NumericUpDown>("numOutline").Value = 0;
        Get<ComboBox>("cmbColor").SelectedIndex = fill;
        Get<NumericUpDown>("numWidth").Value = width;
        Get<NumericUpDown>("numHeight").Value = height;
        Get<PictureBox>("picColor").BackColor = colour;
    }

    static PrevWin Preview()
    {
        Get<Button>("btnPreview").PerformClick();
        // Single also checks that repeated previews reuse one window instead of opening another.
        return Application.OpenForms.OfType<PrevWin>().Single();
    }

    static Bitmap Sheet()
    {
        // The bitmap is a copy, so a test can dispose it without touching the image the preview
        // window still shows.
        return new Bitmap(Preview().picPreview.Image);
    }

    static void AssertColour(Color expected, Color actual)
    {
        // The expected colour is forced opaque so that it matches a fully inked pixel.
        Assert.Equal(Color.FromArgb(255, expected).ToArgb(), actual.ToArgb());
    }

    [Fact]
    public void StartListsRegularFontsAndChoosesSolidColour()
    {
        var fonts = Get<ComboBox>("cmbFont").Items;
        Assert.Contains("DejaVu Sans", fonts.Cast<string>());
        // Only families with a Regular style are listed, so the item count must match that filter
        // exactly.
        Assert.Equal(FontFamily.Families.Count(f => f.IsStyleAvailable(FontStyle.Regular)), fonts.Count);
        Assert.Equal("単色", Get<ComboBox>("cmbColor").Text);
    }

    [Fact]
    public void TemplateFillsPrintableAsciiInRowsOf16()
    {
        Get<Button>("btnTemp").PerformClick();
        // The 95 printable characters from space to '~' fill five rows of 16 and a sixth row of
        // 15.
        string[] rows = Get<TextBox>("txtLetters").Text.Split(new[] { "\r\n" }, System.StringSplitOptions.None);
        Assert.Equal(6, rows.Length);
        Assert.Equal(" !\"#$%&'()*+,-./", rows[0]);
        Assert.Equal("pqrstuvwxyz{|}~", rows[5]);
    }

    [Fact]
    public void FillStyleComboShowsOnlyItsPanel()
    {
        var combo = Get<ComboBox>("cmbColor");
        var panels = new[] { "pnlColor", "pnlGrad", "pnlImage" };
        for (int i = 0; i < panels.Length; i++)
        {
            combo.SelectedIndex = i;
            // For each index, exactly the matching panel is visible.
            Assert.Equal(panels.Select((p, j) => j == i), panels.Select(p => Get<Panel>(p).Visible));
        }
        // Set back to solid so later tests on the shared form start from it.
        combo.SelectedIndex = 0;
    }

    [Fact]
    public void SizeCalculationAddsTwiceTheMarginAndClampsTo128()
    {
        // A and B advance 14 px; the line height is ascent 19 + descent 5.
        Set("AB", 0, 16, 16, Red);
        Get<NumericUpDown>("numMargin").Value = 4;
        Get<Button>("btnCalc").PerformClick();
        // Width is the wider advance plus twice the margin, 14 + 8 = 22, not the sum of both
        // letters; height is 24 + 8 = 32.
        Assert.Equal(new[] { 22m, 32m }, new[] { Get<NumericUpDown>("numWidth").Value, Get<NumericUpDown>("numHeight").Value });

        Get<TextBox>("txtLetters").Text = "W";
        Get<NumericUpDown>("numFontSize").Value = 100;
        Get<Button>("btnCalc").PerformClick();
        // A 100-point W would exceed both limits, so each value stops at 128.
        Assert.Equal(new[] { 128m, 128m }, new[] { Get<NumericUpDown>("numWidth").Value, Get<NumericUpDown>("numHeight").Value });
    }

    [Fact]
    public void PreviewDrawsOneRowALineInTheChosenColourAndShowsAgainAfterClosing()
    {
        // Enter under Mono gives "\n"; the empty line is dropped and "c" padded with a space.
        Color colour = Color.FromArgb(10, 200, 30);
        Set("AB\n\nc", 0, 24, 32, colour);
        PrevWin window = Preview();
        using (var sheet = Sheet())
        {
            // Two rows of two 24 × 32 cells give 48 × 64.
            Assert.Equal(new Size(48, 64), sheet.Size);
            var cells = new[] { new Point(0, 0), new Point(1, 0), new Point(0, 1), new Point(1, 1) };
            // For each cell, only fully opaque pixels are collected, scanned row by row from the
            // cell's top-left corner.
            var ink = cells.Select(c => Enumerable.Range(0, 24 * 32).Select(i => sheet.GetPixel(c.X * 24 + i % 24, c.Y * 32 + i / 24))
                .Where(p => p.A == 255).ToList()).ToList();
            Assert.All(ink.Take(3), pixels => Assert.NotEmpty(pixels));
            // The fourth cell holds the padding space and gets no ink.
            Assert.Empty(ink[3]);
            // Every opaque pixel in A's cell has exactly the chosen colour.
            Assert.All(ink[0], p => AssertColour(colour, p));
        }
        // Closing only hides the window, and the next preview shows it again.
        window.Close();
        Assert.False(window.Visible);
        Assert.True(Preview().Visible);
    }

    [Fact]
    public void SaveWritesTheSheetAsPng()
    {
        Set("AB\ncd", 0, 24, 32, Red);
        string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
        // CreateFontGraphics is private and takes the text and an output path; the PNG it writes
        // must match the preview pixel for pixel.
        typeof(MainForm).GetMethod("CreateFontGraphics", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Form, new object[] { Get<TextBox>("txtLetters").Text, file });
        using (var sheet = Sheet())
        using (var saved = new Bitmap(file))
        {
            Assert.Equal(ImageFormat.Png, saved.RawFormat);
            Assert.Equal(sheet.Size, saved.Size);
            for (int y = 0; y < sheet.Height; y++)
                for (int x = 0; x < sheet.Width; x++)
                    Assert.Equal(sheet.GetPixel(x, y), saved.GetPixel(x, y));
        }
        File.Delete(file);
    }

    // A full block in an 8x8 cell inks every pixel of it.
    [Fact]
    public void GradientBlendsTopToBottomOrLeftToRightAndCanLeaveTheMarginOut()
    {
        Set(Block, 1, 8, 8, Red);
        Get<PictureBox>("picGrad1").BackColor = Red;
        Get<PictureBox>("picGrad2").BackColor = Blue;
        Get<RadioButton>("radVertical").Checked = true;
        using (var sheet = Sheet())
        {
            // Column 3 is red at the top row and blue at the bottom, and row 2 already differs
            // from red.
            AssertColour(Red, sheet.GetPixel(3, 0));
            AssertColour(Blue, sheet.GetPixel(3, 7));
            Assert.NotEqual(Red.ToArgb(), sheet.GetPixel(3, 2).ToArgb());
        }

        Get<NumericUpDown>("numMargin").Value = 2;
        Get<CheckBox>("chkMargin").Checked = true;
        using (var sheet = Sheet())
        {
            // With a margin of 2 and chkMargin checked, the blend spans rows 2 to 5, so its end
            // colours land there.
            AssertColour(Red, sheet.GetPixel(3, 2));
            AssertColour(Blue, sheet.GetPixel(3, 5));
        }
        Get<CheckBox>("chkMargin").Checked = false;

        Get<RadioButton>("radHorizontal").Checked = true;
        using (var sheet = Sheet())
        {
            // In horizontal mode the blend runs from red in the left column to blue in the right.
            AssertColour(Red, sheet.GetPixel(0, 3));
            AssertColour(Blue, sheet.GetPixel(7, 3));
        }
        // Restores the shared form's direction.
        Get<RadioButton>("radVertical").Checked = true;
    }

    [Fact]
    public void ImageFillTakesTheImagesColoursAtTopLeftOrScaledAndFallsBackToTheSolidColour()
    {
        // 4x4: left half green, right half blue.
        string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bmp");
        using (var image = new Bitmap(4, 4))
        {
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    image.SetPixel(x, y, x < 2 ? Green : Blue);
            image.Save(file, ImageFormat.Bmp);
        }
        Set(Block, 2, 8, 8, Red);
        // An empty path falls back to the solid swatch colour.
        Get<Label>("lblImage").Text = "";
        using (var sheet = Sheet())
            AssertColour(Red, sheet.GetPixel(1, 1));

        Get<Label>("lblImage").Text = file;
        Get<CheckBox>("chkAdjust").Checked = false;
        using (var sheet = Sheet())
        {
            // Unscaled, the 4 × 4 image sits at the cell's top-left: column 1 is green, column 2
            // is blue, and (6, 6), outside the image, is black.
            AssertColour(Green, sheet.GetPixel(1, 1));
            AssertColour(Blue, sheet.GetPixel(2, 1));
            AssertColour(Color.Black, sheet.GetPixel(6, 6));
        }

        Get<CheckBox>("chkAdjust").Checked = true;
        using (var sheet = Sheet())
        {
            // Scaled to the 8 × 8 cell, the image's right half covers (6, 6), so that pixel is
            // blue.
            AssertColour(Green, sheet.GetPixel(1, 1));
            AssertColour(Blue, sheet.GetPixel(6, 6));
        }
        Get<CheckBox>("chkAdjust").Checked = false;
        Get<Label>("lblImage").Text = "";
        File.Delete(file);
    }

    [Fact]
    public void OutlineSurroundsTheGlyphsInItsColourWithinItsRadius()
    {
        Set("I", 0, 24, 32, Red);
        Get<PictureBox>("picOutline").BackColor = Green;
        int row = 16, left;
        using (var sheet = Sheet())
        {
            // The leftmost inked column on row 16, taken with no outline.
            left = Enumerable.Range(0, 24).First(x => sheet.GetPixel(x, row).A > 0);
        }

        Get<NumericUpDown>("numOutline").Value = 2;
        using (var sheet = Sheet())
        {
            // A radius of 2 inks the pixel one left of the glyph green but leaves the pixel four
            // left transparent.
            AssertColour(Green, sheet.GetPixel(left - 1, row));
            Assert.Equal(0, sheet.GetPixel(left - 4, row).A);
        }
    }
}
