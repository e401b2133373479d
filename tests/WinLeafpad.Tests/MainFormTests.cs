using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WinLeafpad.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartsWithMenusAndKeepsStatusBarCurrent()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                RichTextBox box = form.Controls.OfType<RichTextBox>().Single();
                ToolStripItemCollection status = form.Controls.OfType<StatusStrip>().Single().Items;
                Assert.Equal(new[] { "File", "Edit", "Format", "View", "Help" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));

                box.Text = "first\nsecond";
                box.Select(9, 0);
                Assert.Equal("Ln : 2 Col : 4", status[0].Text);
                Assert.Equal("Size : 12", status[1].Text);

                MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                onKeyDown.Invoke(box, new object[] { new KeyEventArgs(Keys.Insert) });
                box.Select(1, 0);
                Assert.Equal(Color.Black, status[4].ForeColor);
                onKeyDown.Invoke(box, new object[] { new KeyEventArgs(Keys.Insert) });
                box.Select(2, 0);
                Assert.Equal(Color.Gray, status[4].ForeColor);
            }
        }
    }
}
