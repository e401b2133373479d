/*
 * Drives a shown MainForm through its menus, dialogs, status bar and startup argument with xUnit,
 * then checks the rich text box, files on disk and menu check marks. Each test instance gets a
 * fresh form and its own empty temporary folder, and Dispose removes both. Menu items are found by
 * the chain of their texts. Click answers the modal dialogs a menu click opens by polling from a
 * WinForms timer, because PerformClick does not return until those dialogs close. Answer builds
 * the actions that fill a dialog's text box and press a named button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WinLeafpad.Tests
{
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp path, created per test and deleted recursively with its
        /// contents in Dispose.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly MainForm form = new MainForm();
        private readonly RichTextBox box;

        public MainFormTests()
        {
            // Single throws unless exactly one RichTextBox is a direct child of the form.
            form.Show();
            box = form.Controls.OfType<RichTextBox>().Single();
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Each text must match exactly one menu item at its level, else Single throws; the search
        /// then descends into that item's drop-down, and the last match is returned.
        /// </summary>
        private static ToolStripMenuItem Item(ToolStrip strip, params string[] path)
        {
            ToolStripItemCollection items = strip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        private ToolStripMenuItem Item(params string[] path) => Item(form.MainMenuStrip, path);

        /// <summary>
        /// Texts of the checked direct children of the item at the path, used to see which option
        /// in a submenu is ticked.
        /// </summary>
        private IEnumerable<string> CheckedIn(params string[] path) => Item(path).DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Checked).Select(i => i.Text);

        // Clicks the item, answering each modal dialog it opens with the next answer; a dialog left open
        // is closed after 5 s. Returns the caption and message of every dialog seen.
        private static List<string> Click(ToolStripMenuItem item, params Action<Form>[] answers)
        {
            List<Form> seen = new List<Form>();
            // Counts polls since the last new dialog appeared, so 50 polls of 100 ms give the
            // timeout.
            int ticks = 0;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The last modal form in OpenForms is taken as the dialog now on top.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog != null && !seen.Contains(dialog))
                {
                    seen.Add(dialog);
                    ticks = 0;
                    // Dialogs beyond the number of answers get none and wait for the timeout
                    // close.
                    if (seen.Count <= answers.Length) answers[seen.Count - 1](dialog);
                }
                else if (dialog != null && ++ticks > 50)
                {
                    dialog.Close();
                }
            };
            timer.Start();
            // The click blocks while any modal dialog runs, but that dialog's message loop still
            // delivers the timer's ticks.
            item.PerformClick();
            // Disposed once the click returns, so it cannot tick into a later test.
            timer.Dispose();
            // Reads the non-public UIAMessage property by reflection; a dialog without it yields
            // just "caption: ".
            return seen.Select(d => d.Text + ": " + d.GetType().GetProperty("UIAMessage", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(d)).ToList();
        }

        // Types text, when given, into the dialog's text or file name box, then presses the button.
        private static Action<Form> Answer(string button, string text = null) => dialog =>
        {
            // The first TextBox or editable combo box gets the text, which is where a file dialog
            // takes its name.
            if (text != null) dialog.Controls.Cast<Control>().First(c => c is TextBox || (c as ComboBox)?.DropDownStyle == ComboBoxStyle.DropDown).Text = text;
            dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
        };

        [Fact]
        public void StartsWithMenusAndKeepsStatusBarCurrent()
        {
            ToolStripItemCollection status = form.Controls.OfType<StatusStrip>().Single().Items;
            // The top-level menus must appear in exactly this order.
            Assert.Equal(new[] { "File", "Edit", "Format", "View", "Help" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));

            box.Text = "first\nsecond";
            box.Select(9, 0);
            Assert.Equal("Ln : 2 Col : 4", status[0].Text);
            Assert.Equal("Size : 12", status[1].Text);

            // OnKeyDown is protected, so reflection simulates an Insert press without real
            // keyboard input.
            MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            onKeyDown.Invoke(box, new object[] { new KeyEventArgs(Keys.Insert) });
            box.Select(1, 0);
            // One Insert press turns label 4 black, and a second turns it gray; a selection change
            // follows each press before the check.
            Assert.Equal(Color.Black, status[4].ForeColor);
            onKeyDown.Invoke(box, new object[] { new KeyEventArgs(Keys.Insert) });
            box.Select(2, 0);
            Assert.Equal(Color.Gray, status[4].ForeColor);
        }

        [Fact]
        public void DarkmodeArgumentStartsDark()
        {
            // Main blocks until its form closes, so the timer inspects and closes the started form
            // from inside that loop.
            Color back = Color.Empty;
            ToolStripMenuItem darkModeItem = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Form started = Application.OpenForms.Cast<Form>().Last();
                back = started.Controls.OfType<RichTextBox>().Single().BackColor;
                darkModeItem = (ToolStripMenuItem)Item(started.MainMenuStrip, "View").DropDownItems[0];
                started.Close();
            };
            timer.Start();
            MainForm.Main(new[] { "darkmode" });
            // The mask drops the alpha byte and compares only RGB.
            Assert.Equal(0x3F3F3F, back.ToArgb() & 0xFFFFFF);
            Assert.Equal("Disable Dark Mode", darkModeItem.Text);
            Assert.True(darkModeItem.Checked);
        }

        [Fact]
        public void OpenSaveAndSaveAsWriteTheCurrentFile()
        {
            string opened = Path.Combine(folder, "opened.txt");
            string saved = Path.Combine(folder, "saved.txt");
            // The euro sign checks that non-ASCII text survives the read and write.
            File.WriteAllText(opened, "one\ntwo €");

            // Exactly one dialog, the open dialog, appears.
            Assert.Single(Click(Item("File", "Open"), Answer("Open", opened)));
            Assert.Equal("one\ntwo €", box.Text);
            box.AppendText("\nthree");
            // Saving a file that already has a path shows no dialog.
            Assert.Empty(Click(Item("File", "Save")));
            Assert.Equal("one\ntwo €\nthree", File.ReadAllText(opened));

            string[] types = null;
            Assert.Single(Click(Item("File", "Save As..."), dialog =>
            {
                // The file type list is the non-editable combo box; the editable one holds the
                // name.
                types = dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDownList).Items.Cast<string>().ToArray();
                Answer("Save", saved)(dialog);
            }));
            Assert.Equal(new[] { "Text Documents (*.txt)", "All Files (*.*)" }, types);
            Assert.Equal("one\ntwo €\nthree", File.ReadAllText(saved));
            box.SelectedText = "\nfour";
            Click(Item("File", "Save"));
            Assert.Equal("one\ntwo €\nthree\nfour", File.ReadAllText(saved));
            // After Save As, Save writes to the new file and the opened one stays unchanged.
            Assert.Equal("one\ntwo €\nthree", File.ReadAllText(opened));
            // Exit asks nothing because the text was just saved.
            Assert.Empty(Click(Item("File", "Exit")));
            Assert.False(form.Visible);
        }

        [Fact]
        public void NewAndExitAskBeforeDiscardingChanges()
        {
            string[] prompt = { "WinLeafpad: Do you want to save changes?" };
            string saved = Path.Combine(folder, "saved.txt");
            box.SelectedText = "draft";

            // Cancel keeps the text; Yes opens a save dialog whose Cancel also keeps it; only No
            // clears it.
            Assert.Equal(prompt, Click(Item("File", "New"), Answer("Cancel")));
            Assert.Equal("draft", box.Text);
            Assert.Equal(2, Click(Item("File", "New"), Answer("Yes"), Answer("Cancel")).Count);
            Assert.Equal("draft", box.Text);
            Assert.Equal(prompt, Click(Item("File", "New"), Answer("No")));
            Assert.Equal("", box.Text);

            box.SelectedText = "kept";
            Assert.Equal(prompt, Click(Item("File", "Exit"), Answer("Cancel")));
            Assert.True(form.Visible);
            Assert.Equal(2, Click(Item("File", "Exit"), Answer("Yes"), Answer("Cancel")).Count);
            Assert.True(form.Visible);
            // Yes followed by a completed save writes the text and then closes the form.
            Assert.Equal(2, Click(Item("File", "Exit"), Answer("Yes"), Answer("Save", saved)).Count);
            Assert.Equal("kept", File.ReadAllText(saved));
            Assert.False(form.Visible);
        }

        [Fact]
        public void EditMenuAndRightClickMenuWorkOnTheSelection()
        {
            box.Text = "äbc def";
            box.Select(0, 3);
            Click(Item("Edit", "Copy"));
            box.Select(7, 0);
            Click(Item("Edit", "Paste"));
            // The three copied characters "äbc" are pasted at the end.
            Assert.Equal("äbc defäbc", box.Text);

            box.Select(0, 4);
            // Cut takes "äbc " with its space, replacing the copied text, so the next paste adds a
            // trailing space.
            Click(Item("Edit", "Cut"));
            Assert.Equal("defäbc", box.Text);
            box.Select(6, 0);
            Click(Item(box.ContextMenuStrip, "Paste"));
            Assert.Equal("defäbcäbc ", box.Text);

            box.Select(0, 3);
            // Delete removes "def" from the front.
            Click(Item("Edit", "Delete"));
            Assert.Equal("äbcäbc ", box.Text);
            Click(Item("Edit", "Select All"));
            Assert.Equal(box.Text.Length, box.SelectionLength);
        }

        [Fact]
        public void FormatMenuChangesWrapFontStyleAndSize()
        {
            // Word wrap starts on, so one click turns it off.
            Click(Item("Format", "Word Wrap"));
            Assert.False(Item("Format", "Word Wrap").Checked);
            Assert.False(box.WordWrap);

            Click(Item("Format", "Font...", "Style", "Bold"));
            Assert.Equal(FontStyle.Bold, box.Font.Style);
            Assert.Equal(new[] { "Bold" }, CheckedIn("Format", "Font...", "Style"));

            // Changing the face keeps the bold style and size 12.
            Click(Item("Format", "Font...", "Font", "Georgia"));
            Assert.Equal("Georgia", box.Font.OriginalFontName);
            Assert.Equal(FontStyle.Bold, box.Font.Style);
            Assert.Equal(12, box.Font.Size);
            Assert.Equal(new[] { "Georgia" }, CheckedIn("Format", "Font...", "Font"));

            Click(Item("Format", "Font...", "Size", "Enter Size..."), Answer("OK", "20"));
            Assert.Equal(20, box.Font.Size);
            // Messages are pumped for 0.6 s before the status label is read, so its update may
            // arrive after the font change.
            for (DateTime end = DateTime.Now.AddSeconds(0.6); DateTime.Now < end;) Application.DoEvents();
            Assert.Equal("Size : 20", form.Controls.OfType<StatusStrip>().Single().Items[1].Text);
            // Both 0 and 1601 are rejected: the first answer submits the value, the second
            // dismisses the error, and the size stays 20.
            foreach (string invalid in new[] { "0", "1601" })
            {
                Assert.Equal(new[] { "Enter Font Size: ", "Invalid Input: Please enter a valid font size." },
                    Click(Item("Format", "Font...", "Size", "Enter Size..."), Answer("OK", invalid), Answer("OK")));
            }
            Assert.Equal(20, box.Font.Size);

            // Default Font resets face, size and style together, and moves the check mark back to
            // Consolas.
            Click(Item("Format", "Font...", "Default Font"));
            Assert.Equal("Consolas", box.Font.OriginalFontName);
            Assert.Equal(12, box.Font.Size);
            Assert.Equal(FontStyle.Regular, box.Font.Style);
            Assert.Equal(new[] { "Consolas" }, CheckedIn("Format", "Font...", "Font"));
        }

        [Fact]
        public void ViewMenuTogglesDarkMode()
        {
            Click(Item("View", "Enable Dark Mode"));
            Assert.Equal(0x3F3F3F, box.BackColor.ToArgb() & 0xFFFFFF);
            Assert.Equal(0xDCDCCC, box.ForeColor.ToArgb() & 0xFFFFFF);
            Assert.True(Item("View", "Disable Dark Mode").Checked);

            // The item's text flips to "Disable Dark Mode" while dark mode is on, and back
            // afterwards.
            Click(Item("View", "Disable Dark Mode"));
            Assert.Equal(Color.White, box.BackColor);
            Assert.Equal(Color.Black, box.ForeColor);
            Assert.False(Item("View", "Enable Dark Mode").Checked);
        }

        [Fact]
        public void HelpMenuShowsTheVersion()
        {
            // The About box is its only dialog, and its message contains the version.
            Assert.Contains("Version: 0.1", Click(Item("Help", "About WinLeafpad"), Answer("OK")).Single());
        }
    }
}
