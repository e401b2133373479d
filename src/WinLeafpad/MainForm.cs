/*
 * Implements a plain-text editor window built entirely in code: the constructor builds a rich text
 * box, menu bar, context menu and status strip, then applies the light theme. The file-path and
 * modified flag drive a save workflow in which New and closing the window prompt to save, Save
 * falls back to Save As when there is no path, and Save As calls back into Save once a path
 * exists. Font, style and size changes each replace the box's whole Font and then refresh the
 * check marks in the Format submenus. A status bar is refreshed on every caret move and on a
 * half-second timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinLeafpad
{
    public partial class MainForm : Form
    {
        private RichTextBox richTextBox;
        /// <summary>
        /// Empty means the text has no file yet, which makes SaveFile route to SaveFileAs; OpenFile
        /// and SaveFileAs set it, and NewFile resets it.
        /// </summary>
        private string currentFilePath = string.Empty;
        private ToolStripMenuItem darkModeMenuItem;
        private ToolStripMenuItem styleSubMenu;
        private ToolStripMenuItem fontSubMenu;
        private ToolStripMenuItem sizeSubMenu;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lineColStatusLabel;
        private ToolStripStatusLabel textSizeStatusLabel;
        private ToolStripStatusLabel capsLockStatusLabel;
        private ToolStripStatusLabel numLockStatusLabel;
        private ToolStripStatusLabel insertStatusLabel;
        /// <summary>
        /// Starts false and flips on each Insert key press in the text box. It is an in-app flag
        /// only and is never read back from the keyboard state, so it can disagree with the real
        /// overwrite mode.
        /// </summary>
        private bool insertKeyToggled;

        public MainForm()
        {
            InitializeComponents();
            // Must run after InitializeComponents, because UpdateDarkMode walks MainMenuStrip and
            // statusStrip and those are only assigned there.
            UpdateDarkMode(false);
        }

        private void InitializeComponents()
        {
            // Main form properties
            this.Text = "WinLeafpad";
            this.Size = new Size(800, 600);

            // RichTextBox setup
            richTextBox = new RichTextBox
            {
                Dock = DockStyle.Fill,
                Font = new Font("Consolas", 12, FontStyle.Regular),
                WordWrap = true
            };
            this.Controls.Add(richTextBox);

            // Menu setup
            MenuStrip menuStrip = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("File");
            ToolStripMenuItem editMenu = new ToolStripMenuItem("Edit");
            ToolStripMenuItem formatMenu = new ToolStripMenuItem("Format");
            ToolStripMenuItem viewMenu = new ToolStripMenuItem("View");
            ToolStripMenuItem helpMenu = new ToolStripMenuItem("Help");

            fileMenu.DropDownItems.Add("New", null, NewFile);
            fileMenu.DropDownItems.Add("Open", null, OpenFile);
            fileMenu.DropDownItems.Add("Save", null, SaveFile);
            fileMenu.DropDownItems.Add("Save As...", null, SaveFileAs);
            fileMenu.DropDownItems.Add("Exit", null, (s, e) => Close());

            editMenu.DropDownItems.Add("Copy", null, (s, e) => richTextBox.Copy());
            editMenu.DropDownItems.Add("Paste", null, (s, e) => richTextBox.Paste(DataFormats.GetFormat(DataFormats.UnicodeText)));
            editMenu.DropDownItems.Add("Cut", null, (s, e) => richTextBox.Cut());
            editMenu.DropDownItems.Add("Delete", null, (s, e) => richTextBox.SelectedText = "");
            editMenu.DropDownItems.Add("Select All", null, (s, e) => richTextBox.SelectAll());

            ToolStripMenuItem fontMenuItem = new ToolStripMenuItem("Font...");

            fontSubMenu = new ToolStripMenuItem("Font");
            styleSubMenu = new ToolStripMenuItem("Style");
            sizeSubMenu = new ToolStripMenuItem("Size");

            ToolStripMenuItem defaultFontMenuItem = new ToolStripMenuItem("Default Font", null, SetDefaultFont);
            ToolStripMenuItem wordWrapMenuItem = new ToolStripMenuItem("Word Wrap", null, ToggleWordWrap) { Checked = true };

            // Add font submenu items
            string[] fonts = { "Arial", "Calibri", "Consolas", "Courier New", "Georgia", "Segoe UI", "Tahoma", "Times New Roman", "Verdana", "Comic Sans MS" };
            foreach (string font in fonts)
            {
                // Each iteration captures its own copy of the loop variable, so every menu item
                // switches to the font named on it.
                ToolStripMenuItem fontItem = new ToolStripMenuItem(font, null, (s, e) => ChangeFont(font));
                fontSubMenu.DropDownItems.Add(fontItem);
            }

            // Add size submenu items
            sizeSubMenu.DropDownItems.Add("Enter Size...", null, EnterFontSize);

            fontMenuItem.DropDownItems.Add(fontSubMenu);
            fontMenuItem.DropDownItems.Add(styleSubMenu);
            fontMenuItem.DropDownItems.Add(sizeSubMenu);
            fontMenuItem.DropDownItems.Add(defaultFontMenuItem);

            formatMenu.DropDownItems.Add(wordWrapMenuItem);
            formatMenu.DropDownItems.Add(fontMenuItem);

            // View menu
            darkModeMenuItem = new ToolStripMenuItem("Enable Dark Mode");
            darkModeMenuItem.Click += ToggleDarkMode;
            viewMenu.DropDownItems.Add(darkModeMenuItem);

            // Help menu
            helpMenu.DropDownItems.Add("About WinLeafpad", null, ShowAboutDialog);

            menuStrip.Items.Add(fileMenu);
            menuStrip.Items.Add(editMenu);
            menuStrip.Items.Add(formatMenu);
            menuStrip.Items.Add(viewMenu);
            menuStrip.Items.Add(helpMenu);

            this.MainMenuStrip = menuStrip;
            this.Controls.Add(menuStrip);

            // Add context menu to RichTextBox
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.Items.Add("Copy", null, (s, e) => richTextBox.Copy());
            contextMenuStrip.Items.Add("Paste", null, (s, e) => richTextBox.Paste(DataFormats.GetFormat(DataFormats.UnicodeText)));
            contextMenuStrip.Items.Add("Cut", null, (s, e) => richTextBox.Cut());
            contextMenuStrip.Items.Add("Delete", null, (s, e) => richTextBox.SelectedText = "");
            contextMenuStrip.Items.Add("Select All", null, (s, e) => richTextBox.SelectAll());

            richTextBox.ContextMenuStrip = contextMenuStrip;

            // Event handler for closing the form
            this.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);

            // Initialize the submenu states
            UpdateFontSubMenu("Consolas");
            // Unlike the font and size helpers, this rebuilds the Style items, so it is also what
            // creates them the first time.
            UpdateStyleSubMenu();
            UpdateSizeSubMenu(12);

            // Status strip setup
            statusStrip = new StatusStrip();
            lineColStatusLabel = new ToolStripStatusLabel();
            textSizeStatusLabel = new ToolStripStatusLabel();
            capsLockStatusLabel = new ToolStripStatusLabel();
            numLockStatusLabel = new ToolStripStatusLabel();
            insertStatusLabel = new ToolStripStatusLabel();

            statusStrip.Items.Add(lineColStatusLabel);
            statusStrip.Items.Add(textSizeStatusLabel);
            statusStrip.Items.Add(capsLockStatusLabel);
            statusStrip.Items.Add(numLockStatusLabel);
            statusStrip.Items.Add(insertStatusLabel);

            this.Controls.Add(statusStrip);

            // Update status bar initially
            UpdateStatusBar();

            // Subscribe to events
            richTextBox.SelectionChanged += RichTextBox_SelectionChanged;
            // Toggles the indicator state that UpdateStatusBar shows, without consuming the key.
            richTextBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Insert) insertKeyToggled = !insertKeyToggled; };
            // This Windows Forms timer ticks on the UI thread. Polling every 500 ms lets the Caps
            // Lock and Num Lock indicators follow key changes that raise no text box event.
            Timer timer = new Timer { Interval = 500 };
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void RichTextBox_SelectionChanged(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }

        private void UpdateStatusBar()
        {
            // GetLineFromCharIndex is zero-based, hence the +1. For the text "abc", a newline and
            // then "defg", with the caret at index 7, the line is 1+1=2 and the column is 7-4+1=4.
            int lineNumber = richTextBox.GetLineFromCharIndex(richTextBox.SelectionStart) + 1;
            int columnNumber = richTextBox.SelectionStart - richTextBox.GetFirstCharIndexOfCurrentLine() + 1;

            lineColStatusLabel.Text = $"Ln : {lineNumber} Col : {columnNumber}";
            textSizeStatusLabel.Text = $"Size : {richTextBox.Font.Size}";
            capsLockStatusLabel.Text = "Caps Lock";
            // Black marks an active lock and gray an inactive one; the label text itself never
            // changes.
            capsLockStatusLabel.ForeColor = Control.IsKeyLocked(Keys.CapsLock) ? Color.Black : Color.Gray;

            numLockStatusLabel.Text = "Num Lock";
            numLockStatusLabel.ForeColor = Control.IsKeyLocked(Keys.NumLock) ? Color.Black : Color.Gray;

            insertStatusLabel.Text = "Insert";
            insertStatusLabel.ForeColor = insertKeyToggled ? Color.Black : Color.Gray;
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Modified is set by editing and cleared only by SaveFile, so it means unsaved changes
            // since the last successful write.
            if (richTextBox.Modified)
            {
                DialogResult result = MessageBox.Show("Do you want to save changes?", "WinLeafpad", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes)
                {
                    SaveFile(sender, e);
                    // If the user dismissed the Save As dialog, Modified is still true and the
                    // close is cancelled rather than losing the text. Answering No falls through
                    // and lets the window close.
                    e.Cancel = richTextBox.Modified;
                }
                else if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        private void NewFile(object sender, EventArgs e)
        {
            if (richTextBox.Modified)
            {
                DialogResult result = MessageBox.Show("Do you want to save changes?", "WinLeafpad", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes)
                {
                    SaveFile(sender, e);
                    // Same check as on closing: a cancelled Save As leaves Modified set, so the
                    // current text is kept.
                    if (richTextBox.Modified) return;
                }
                else if (result == DialogResult.Cancel)
                {
                    return;
                }
            }

            richTextBox.Clear();
            currentFilePath = string.Empty;
        }

        private void OpenFile(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    currentFilePath = openFileDialog.FileName;
                    // The path is recorded before loading, so a later Save writes back to the
                    // opened file. PlainText makes the box read raw text rather than expect RTF.
                    richTextBox.LoadFile(currentFilePath, RichTextBoxStreamType.PlainText);
                }
            }
        }

        private void SaveFile(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(currentFilePath))
            {
                SaveFileAs(sender, e);
            }
            else
            {
                // Writes only the plain Text, so formatting is never stored. Clearing Modified is
                // what stops the close and New prompts from asking again.
                System.IO.File.WriteAllText(currentFilePath, richTextBox.Text);
                richTextBox.Modified = false;
            }
        }

        private void SaveFileAs(object sender, EventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "Text Documents (*.txt)|*.txt|All Files (*.*)|*.*";
                saveFileDialog.DefaultExt = "txt";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    currentFilePath = saveFileDialog.FileName;
                    // currentFilePath now holds the chosen name, so SaveFile takes its write
                    // branch. The SaveFile/SaveFileAs recursion therefore ends after one round.
                    SaveFile(sender, e);
                }
            }
        }

        private void ToggleDarkMode(object sender, EventArgs e)
        {
            // The menu item's Checked state is the only record of the current theme. Main calls
            // this directly to start in dark mode.
            bool isDarkMode = !darkModeMenuItem.Checked;
            darkModeMenuItem.Checked = isDarkMode;
            darkModeMenuItem.Text = isDarkMode ? "Disable Dark Mode" : "Enable Dark Mode";
            UpdateDarkMode(isDarkMode);
        }

        private void ToggleWordWrap(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            // The item is not set to check itself on click, so the handler flips Checked and
            // copies it to WordWrap.
            menuItem.Checked = !menuItem.Checked;
            richTextBox.WordWrap = menuItem.Checked;
        }

        private void ChangeFont(string fontName)
        {
            // A Font cannot be edited, so a new one is built that keeps the current size and style
            // and only swaps the family.
            richTextBox.Font = new Font(fontName, richTextBox.Font.Size, richTextBox.Font.Style);
            UpdateStyleSubMenu();
            UpdateFontSubMenu(fontName);
        }

        private void EnterFontSize(object sender, EventArgs e)
        {
            using (Form inputBox = new Form())
            {
                inputBox.Text = "Enter Font Size";
                inputBox.Size = new Size(275, 150);
                inputBox.FormBorderStyle = FormBorderStyle.FixedDialog;
                inputBox.MaximizeBox = false;
                inputBox.MinimizeBox = false;
                inputBox.StartPosition = FormStartPosition.CenterScreen;

                Label label = new Label() { Left = 10, Top = 20, Text = "Font Size:" };
                TextBox textBox = new TextBox() { Left = 110, Top = 20, Width = 50 };
                // Setting DialogResult on the button makes ShowDialog return OK when it is
                // pressed. Closing the box any other way returns Cancel and leaves the font
                // unchanged.
                Button okButton = new Button() { Text = "OK", Left = 80, Width = 100, Top = 50, DialogResult = DialogResult.OK };

                okButton.Click += (s, ev) => { inputBox.Close(); };
                inputBox.Controls.Add(label);
                inputBox.Controls.Add(textBox);
                inputBox.Controls.Add(okButton);
                inputBox.AcceptButton = okButton;

                if (inputBox.ShowDialog() == DialogResult.OK)
                {
                    // Accepts whole numbers from 1 to 1600 inclusive. For example, "14" passes,
                    // while "0", "2000", "12.5" and "abc" all show the error message.
                    if (int.TryParse(textBox.Text, out int size) && size <= 1600 && size > 0)
                    {
                        ChangeFontSize(size);
                    }
                    else
                    {
                        MessageBox.Show("Please enter a valid font size.", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void ChangeFontSize(int size)
        {
            // Keeps the family and style and replaces only the size. The new Font uses the Font
            // constructor's default unit, points.
            richTextBox.Font = new Font(richTextBox.Font.FontFamily, size, richTextBox.Font.Style);
            UpdateSizeSubMenu(size);
        }

        private void SetDefaultFont(object sender, EventArgs e)
        {
            richTextBox.Font = new Font("Consolas", 12, FontStyle.Regular);
            UpdateFontSubMenu("Consolas");
            UpdateStyleSubMenu();
            UpdateSizeSubMenu(12);
        }

        private void UpdateFontSubMenu(string fontName)
        {
            foreach (ToolStripMenuItem item in fontSubMenu.DropDownItems)
            {
                // Exact, case-sensitive text match, so only the item whose label equals fontName
                // is checked and all others are cleared.
                item.Checked = item.Text == fontName;
            }
        }

        private void UpdateStyleSubMenu()
        {
            // The Style items are thrown away and rebuilt on each call, so their Checked flags
            // always reflect the current Font.Style.
            styleSubMenu.DropDownItems.Clear();

            FontStyle[] styles = new FontStyle[] { FontStyle.Regular, FontStyle.Italic, FontStyle.Bold, FontStyle.Bold | FontStyle.Italic };
            foreach (FontStyle style in styles)
            {
                // FontStyle is a flags enum, so the combined entry's label is "Bold, Italic".
                // Checked uses exact equality, so only the item matching the whole style set gets
                // the mark.
                ToolStripMenuItem styleItem = new ToolStripMenuItem(style.ToString(), null, (s, e) => ChangeFontStyle(style))
                {
                    Checked = richTextBox.Font.Style == style
                };
                styleSubMenu.DropDownItems.Add(styleItem);
            }
        }

        private void UpdateSizeSubMenu(int size)
        {
            foreach (ToolStripMenuItem item in sizeSubMenu.DropDownItems)
            {
                // Compares each item's label with the size written as digits, for example "12" for
                // 12.
                item.Checked = item.Text == size.ToString();
            }
        }

        private void ChangeFontStyle(FontStyle style)
        {
            richTextBox.Font = new Font(richTextBox.Font.FontFamily, richTextBox.Font.Size, style);
            UpdateStyleSubMenu();
        }

        private void ShowAboutDialog(object sender, EventArgs e)
        {
            MessageBox.Show("Version: 0.1\nContact: support@vendor.example", "About WinLeafpad");
        }

        public void UpdateDarkMode(bool enable)
        {
            // Dark mode uses two fixed HTML colours; light mode is white on black.
            Color backgroundColor = enable ? System.Drawing.ColorTranslator.FromHtml("#3F3F3F") : Color.White;
            Color foregroundColor = enable ? System.Drawing.ColorTranslator.FromHtml("#DCDCCC") : Color.Black;

            this.BackColor = backgroundColor;
            richTextBox.BackColor = backgroundColor;
            richTextBox.ForeColor = foregroundColor;

            // Special handling for MenuStrip
            foreach (ToolStripMenuItem menuItem in MainMenuStrip.Items)
            {
                UpdateMenuItemColors(menuItem, backgroundColor, foregroundColor);
            }

            statusStrip.BackColor = backgroundColor;
            statusStrip.ForeColor = foregroundColor;

            foreach (ToolStripItem item in statusStrip.Items)
            {
                item.BackColor = backgroundColor;
                item.ForeColor = foregroundColor;
            }

            MainMenuStrip.BackColor = backgroundColor;
            MainMenuStrip.ForeColor = foregroundColor;

            // Optionally force a redraw
            MainMenuStrip.Invalidate();
            // Invalidate marks the menu bar for repaint, and Update paints it at once instead of
            // waiting for the next paint message.
            MainMenuStrip.Update();
        }

        /// <summary>
        /// Recurses through nested drop-downs, such as Format, then Font..., then Style, so every
        /// menu level gets the colours. Non-menu entries are coloured directly without recursion.
        /// </summary>
        private void UpdateMenuItemColors(ToolStripMenuItem menuItem, Color backColor, Color foreColor)
        {
            menuItem.BackColor = backColor;
            menuItem.ForeColor = foreColor;

            foreach (ToolStripItem subMenuItem in menuItem.DropDownItems)
            {
                if (subMenuItem is ToolStripMenuItem subMenu)
                {
                    UpdateMenuItemColors(subMenu, backColor, foreColor);
                }
                else
                {
                    subMenuItem.BackColor = backColor;
                    subMenuItem.ForeColor = foreColor;
                }
            }
        }

        /// <summary>
        /// Windows Forms, the clipboard and the common file dialogs need a single-threaded
        /// apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Both calls must come before the first window is created;
            // SetCompatibleTextRenderingDefault throws once a window exists.
            Application.SetCompatibleTextRenderingDefault(false);

            MainForm form = new MainForm();

            // Check for dark mode argument
            if (args.Length > 0 && args[0].Equals("darkmode", StringComparison.OrdinalIgnoreCase))
            {
                // Only the first argument is checked, ignoring case. Calling the handler flips the
                // menu from its unchecked start, so the form opens in dark mode.
                form.ToggleDarkMode(form, EventArgs.Empty);
            }

            Application.Run(form);
        }
    }
}
