/*
 * Exercises the designer's main window end to end. Each test writes project data through a
 * ProjectManager over a fresh temporary project folder, opens MainForm on one tab, drives
 * controls, menus and modal dialogs through UiHelpers, and then checks what the manager reads
 * back. Every test body runs inside UiHelpers.OnUiThread, so all controls are made and touched on
 * the single window thread.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Designer.Modules.Communication;
using Designer.Modules.Historian;
using Designer.Modules.PouEditor;
using Designer.Modules.Project;
using Newtonsoft.Json.Linq;
using Xunit;
using HistorianSettings = Designer.Modules.Historian.ClassIO.Historian;

namespace Designer.Tests
{
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder whose
        /// project.json names Station1 with the single controller PLC1.
        /// </summary>
        private readonly string _folder = UiHelpers.CreateProjectFolder("PLC1");
        private readonly ProjectManager _manager;

        public MainWindowTests()
        {
            _manager = new ProjectManager(_folder);
        }

        /// <summary>
        /// The delete is recursive because tests add controller subfolders and JSON files below the
        /// folder.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// First throws if no tab has exactly this text. DoEvents lets the selection's messages run
        /// before the test inspects the page.
        /// </summary>
        private MainForm OpenMainWindow(string tabText)
        {
            var form = new MainForm(_manager);
            form.Show();
            var tabs = UiHelpers.Find<TabControl>(form);
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(p => p.Text == tabText);
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void PouEditorMigratesLegacyDocumentAndSavesAddedPou() => UiHelpers.OnUiThread(() =>
        {
            // This gives 61 lines, enough for the text to scroll. In the first line, "RUN" sits at
            // index 0 as code and again at index 8 inside the comment.
            string program = "RUN; (* RUN *)" + string.Concat(Enumerable.Repeat("\nRUN;", 60));
            // A document in the older layout has stProgram at the root and no pous array.
            _manager.SaveControllerPouJsonText("PLC1", new JObject { ["digitalMode"] = "keepLast", ["stProgram"] = program }.ToString());
            using var form = OpenMainWindow("PLC1 POU");
            var page = UiHelpers.Find<TabControl>(form).SelectedTab;
            Assert.Equal("PLC1", Assert.IsType<PouEditorTabTag>(page.Tag).ControllerName);
            var editor = (PouEditorControl)page.Controls[0];
            Assert.False(editor.IsModified);
            var text = UiHelpers.Find<RichTextBox>(editor);
            text.Select(0, 3);
            // ToArgb compares only the colour value, because Color equality also compares names.
            Assert.Equal(Color.FromArgb(0x56, 0x9C, 0xD6).ToArgb(), text.SelectionColor.ToArgb());
            // A keyword inside a comment keeps the comment's colour.
            text.Select(8, 3);
            Assert.Equal(Color.FromArgb(0x57, 0xA6, 0x4A).ToArgb(), text.SelectionColor.ToArgb());
            // The line numbers follow when the caret scrolls the text.
            var gutter = UiHelpers.Find<Panel>(editor, p => p.GetType().Name == "LineGutterPanel");
            // The gutter must be invalidated when moving the caret to the end scrolls the 61-line
            // text.
            bool repainted = false;
            gutter.Invalidated += (_, _) => repainted = true;
            text.Select(text.TextLength, 0);
            text.ScrollToCaret();
            // DoEvents lets the scroll and invalidate messages run before the flag is checked.
            Application.DoEvents();
            Assert.True(repainted);

            UiHelpers.ClickButton(editor, "+ Function");
            Assert.True(editor.IsModified);
            // The status bar now reports a two-line text with the caret at its start, so the added
            // function's text is shown rather than the 61-line program.
            Assert.Equal("Line 1, Col 1  |  2 line(s)", UiHelpers.Find<Label>(editor, l => l.Text.StartsWith("Line ")).Text);
            UiHelpers.ClickMenu(form, "&File", "&Save");

            Assert.False(editor.IsModified);
            // Saving moves the root stProgram unchanged into a first POU named Main, keeps
            // digitalMode, and appends the new function.
            var root = JObject.Parse(_manager.GetControllerPouJsonText("PLC1"));
            Assert.Null(root["stProgram"]);
            Assert.Equal("keepLast", (string?)root["digitalMode"]);
            var pous = (JArray)root["pous"]!;
            Assert.Equal(2, pous.Count);
            Assert.Equal("Main", (string?)pous[0]["name"]);
            Assert.Equal(program, (string?)pous[0]["stProgram"]);
            Assert.Equal("MyFC", (string?)pous[1]["name"]);
            Assert.Equal("function", (string?)pous[1]["kind"]);
        });

        [Fact]
        public void PouEditorRenamesAndRekindsPouButKeepsTheLastOne() => UiHelpers.OnUiThread(() =>
        {
            _manager.SaveControllerPouJsonText("PLC1", "{ \"pous\": [ { \"name\": \"Main\", \"kind\": \"program\", \"stProgram\": \"RUN;\" } ] }");
            using var form = OpenMainWindow("PLC1 POU");
            var editor = UiHelpers.Find<PouEditorControl>(form);
            // The first TextBox holds the POU name, and the combo with a "Function code" item
            // picks its kind, which is saved as "function".
            UiHelpers.Find<TextBox>(editor).Text = "Conveyor";
            UiHelpers.Find<ComboBox>(editor, c => c.Items.Contains("Function code")).SelectedItem = "Function code";

            // Removing the only POU only shows a message box titled "POU Editor". After closing it
            // and saving, the single POU still carries the new name and kind.
            UiHelpers.DriveDialog<Form>(() => UiHelpers.ClickButton(editor, "Remove"), box =>
            {
                Assert.Equal("POU Editor", box.Text);
                box.Close();
            });
            UiHelpers.ClickMenu(form, "&File", "&Save");

            var pou = Assert.Single((JArray)JObject.Parse(_manager.GetControllerPouJsonText("PLC1"))["pous"]!);
            Assert.Equal("Conveyor", (string?)pou["name"]);
            Assert.Equal("function", (string?)pou["kind"]);
            Assert.Equal("RUN;", (string?)pou["stProgram"]);
        });

        [Fact]
        public void PouEditorInsertsBracketTagRunAndCallButRefusesOtherAddresses() => UiHelpers.OnUiThread(() =>
        {
            Directory.CreateDirectory(Path.Combine(_folder, "controllers", "PLC1"));
            // Start has a spaced, lower-case bracket address. Setpoint has an address of a
            // different form.
            File.WriteAllText(Path.Combine(_folder, "controllers", "PLC1", "tag_tables.json"),
                "[{\"Name\":\"IO\",\"Tags\":[{\"Name\":\"Start\",\"Address\":\" di [ 4 ] \"},{\"Name\":\"Setpoint\",\"Address\":\"%MW10\"}]}]");
            using var form = OpenMainWindow("PLC1 POU");
            var editor = UiHelpers.Find<PouEditorControl>(form);
            var text = UiHelpers.Find<RichTextBox>(editor);
            // The tag list is taken to be the last ListBox in the editor.
            var tags = UiHelpers.FindAll<ListBox>(editor).Last();
            // Clearing the text makes each insert land at the caret, one after another, so the
            // result reads as one string.
            text.Text = "";

            tags.SelectedIndex = 0;
            UiHelpers.ClickButton(editor, "Insert selected tag");
            UiHelpers.ClickButton(editor, "Insert RUN");
            UiHelpers.ClickButton(editor, "Insert call");
            // " di [ 4 ] " is inserted as "DI[4]", RUN adds no separator, and the call inserts the
            // default POU name Main with a semicolon.
            Assert.Equal("DI[4]RUNMain;", text.Text);

            tags.SelectedIndex = 1;
            // The second tag's address is refused through a modal box, and the text stays as it
            // was.
            UiHelpers.DriveDialog<Form>(() => UiHelpers.ClickButton(editor, "Insert selected tag"), box => box.Close());
            Assert.Equal("DI[4]RUNMain;", text.Text);
        });

        [Fact]
        public void PouEditorStillPaintsAfterOneEditRemovesTheColouredRunAtALinesEnd() => UiHelpers.OnUiThread(() =>
        {
            using var form = OpenMainWindow("PLC1 POU");
            var text = UiHelpers.Find<RichTextBox>(form);
            // One uncoloured run, as typing leaves it, coloured by the debounce with the caret at its end.
            text.Text = "DO[5] := DI[2] AND TRUE";
            text.Select(text.TextLength, 0);
            // WaitUntil pumps messages for about a second, so the debounced colouring runs with
            // the caret at the end of the text.
            var coloured = DateTime.UtcNow.AddSeconds(1);
            UiHelpers.WaitUntil(() => DateTime.UtcNow > coloured);

            // The keyword and the space before it go in one edit, as Delete on that selection does.
            text.Select(text.TextLength - 5, 5);
            text.SelectedText = "";
            Exception? paintFailure = null;
            // An exception thrown while painting on the window thread goes to
            // Application.ThreadException rather than out of Refresh, so it is caught here.
            ThreadExceptionEventHandler onFailure = (_, e) => paintFailure = e.Exception;
            Application.ThreadException += onFailure;
            // Refresh repaints at once. The handler is removed in finally so it cannot catch
            // failures from later tests.
            try { text.Refresh(); }
            finally { Application.ThreadException -= onFailure; }

            Assert.Null(paintFailure);
            Assert.Equal("DO[5] := DI[2] AND", text.Text);
            // Indices 15 to 17 are "AND", which must still have the keyword colour after the edit.
            text.Select(15, 3);
            Assert.Equal(Color.FromArgb(0x56, 0x9C, 0xD6).ToArgb(), text.SelectionColor.ToArgb());
        });

        [Fact]
        public void SharedHistorianShowsSummaryAndLinksAndSavesConfiguredSettings() => UiHelpers.OnUiThread(() =>
        {
            // The blank host and zero port are shown as localhost:5432. The null link still counts
            // toward "3 link(s)", while the grid lists only the two real links.
            _manager.SaveSharedHistorianConfig(new ProjectHistorianConfig
            {
                PostgresHost = " ",
                PostgresPort = 0,
                PostgresDatabase = "plant",
                SourceLinks = { new HistorianSourceLink { LocalTagName = "Pressure" }, null!, new HistorianSourceLink { LocalTagName = "Motor" } }
            });
            using var form = OpenMainWindow("Shared historian");
            var editor = UiHelpers.Find<SharedHistorianEditor>(form);
            Assert.Contains(UiHelpers.FindAll<Label>(editor), l => l.Text == "PostgreSQL: localhost:5432/plant");
            Assert.Contains(UiHelpers.FindAll<Label>(editor), l => l.Text == "3 link(s)");
            var grid = UiHelpers.Find<DataGridView>(editor);
            Assert.Equal(new[] { "Pressure", "Motor" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));

            // The first ToolStrip item opens the settings dialog, which also shows the default
            // host "localhost".
            UiHelpers.DriveDialog<SharedHistorianSettingsDialog>(() => UiHelpers.Find<ToolStrip>(editor).Items[0].PerformClick(), dialog =>
            {
                UiHelpers.Find<TextBox>(dialog, t => t.Text == "localhost").Text = "db.plant";
                UiHelpers.ClickButton(dialog, "OK");
            });
            Assert.True(editor.IsModified);
            // The summary updates before saving, and the port stays at its default.
            Assert.Contains(UiHelpers.FindAll<Label>(editor), l => l.Text == "PostgreSQL: db.plant:5432/plant");

            UiHelpers.ClickMenu(form, "&File", "&Save");
            Assert.False(editor.IsModified);
            var saved = _manager.GetSharedHistorianConfig();
            Assert.Equal("db.plant", saved.PostgresHost);
            // After the save, the null entry still counts among the three links.
            Assert.Equal(3, saved.SourceLinks.Count);
        });

        [Fact]
        public void HistorianSettingsAreSavedOnOkOnly() => UiHelpers.OnUiThread(() =>
        {
            using var form = OpenMainWindow("Station1 API gateway");
            // The Historian settings dialog is reached from the Tools menu while the Station1 API
            // gateway tab is open.
            void OpenDialog() => UiHelpers.ClickMenu(form, "&Tools", "&Historian settings...");
            UiHelpers.DriveDialog<HistorianSettingsDialog>(OpenDialog, dialog =>
            {
                UiHelpers.Find<CheckBox>(dialog, c => c.Text == "Enable historian").Checked = true;
                UiHelpers.ClickButton(dialog, "Cancel");
                // Cancel leaves ResultHistorian null, and no historian.json is written at the
                // folder root.
                Assert.Null(dialog.ResultHistorian);
            });
            Assert.False(File.Exists(Path.Combine(_folder, "historian.json")));

            _manager.SaveHistorian(new HistorianSettings { DatabaseType = "PostgreSQL", PostgresHost = "pg", RetentionDays = 7 });
            UiHelpers.DriveDialog<HistorianSettingsDialog>(OpenDialog, dialog =>
            {
                // The retention field is the NumericUpDown whose maximum is 3650, and it shows the
                // saved 7 days.
                Assert.Equal("7", UiHelpers.Find<NumericUpDown>(dialog, n => n.Maximum == 3650).Text);
                var password = UiHelpers.Find<TextBox>(dialog, t => t.UseSystemPasswordChar);
                // The password box must lie fully inside its parent's client area.
                Assert.True(password.Bottom <= password.Parent!.ClientSize.Height);
                UiHelpers.Find<CheckBox>(dialog, c => c.Text == "Enable historian").Checked = true;
                UiHelpers.Find<ComboBox>(dialog, c => c.Items.Contains("SQLite")).SelectedItem = "SQLite";
                UiHelpers.ClickButton(dialog, "OK");
                Assert.True(dialog.ResultHistorian!.Enabled);
            });

            var saved = _manager.GetHistorian();
            Assert.True(saved.Enabled);
            Assert.Equal(7, saved.RetentionDays);
            Assert.Equal("SQLite", saved.DatabaseType);
            // Switching to SQLite keeps the retention days but saves no PostgreSQL host.
            Assert.Null(saved.PostgresHost);
        });

        [Fact]
        public void TagBrowserFilterKeepsTicksAndReturnsOnlyTickedTags() => UiHelpers.OnUiThread(() =>
        {
            // Each tag's NodeId is "ns=2;s=IO." followed by its name.
            OpcUaTagBrowserDialog.TagItem Item(string name) => new() { TagName = name, NodeId = "ns=2;s=IO." + name, DisplayName = name };
            using var dialog = new OpcUaTagBrowserDialog(new[] { Item("Valve"), Item("Pump1"), Item("Pump2") });
            var grid = UiHelpers.Find<DataGridView>(dialog);
            // The rows are sorted by tag name, whatever order the items were given in.
            Assert.Equal(new[] { "Pump1", "Pump2", "Valve" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["TagName"].Value));
            grid.Rows[0].Cells["Selected"].Value = true;

            // The filter is trimmed and ignores case, so "  PUMP " keeps both pump rows, and
            // Pump1's tick survives the filtering.
            UiHelpers.Find<TextBox>(dialog).Text = "  PUMP ";
            Assert.Equal(2, grid.Rows.Count);
            Assert.Equal(true, grid.Rows[0].Cells["Selected"].Value);
            Assert.Equal("OPC UA Tag Browser - 2 found (1 selected)", dialog.Text);

            // GetSelectedTags returns only ticked tags, each with its NodeId.
            var chosen = Assert.Single(dialog.GetSelectedTags());
            Assert.Equal("Pump1", chosen.TagName);
            Assert.Equal("ns=2;s=IO.Pump1", chosen.NodeId);
        });
    }
}
