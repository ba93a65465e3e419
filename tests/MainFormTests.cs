using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FontBMP;
using Xunit;

public class MainFormTests
{
    // One window for all tests, as the program has: the preview window it owns is shared too.
    static readonly MainForm Form = Start();

    static MainForm Start()
    {
        var form = new MainForm();
        form.Show();
        return form;
    }

    static T Get<T>(string name) where T : Control
    {
        return (T)Form.Controls.Find(name, true).Single();
    }

    [Fact]
    public void StartListsRegularFontsAndChoosesSolidColour()
    {
        var fonts = Get<ComboBox>("cmbFont").Items;
        Assert.Contains("DejaVu Sans", fonts.Cast<string>());
        Assert.Equal(FontFamily.Families.Count(f => f.IsStyleAvailable(FontStyle.Regular)), fonts.Count);
        Assert.Equal("単色", Get<ComboBox>("cmbColor").Text);
    }

    [Fact]
    public void TemplateFillsPrintableAsciiInRowsOf16()
    {
        Get<Button>("btnTemp").PerformClick();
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
            Assert.Equal(panels.Select((p, j) => j == i), panels.Select(p => Get<Panel>(p).Visible));
        }
        combo.SelectedIndex = 0;
    }
}
