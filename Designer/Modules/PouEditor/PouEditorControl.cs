/*
 * Hosts an editor for a controller's program organisation units (programs and function codes
 * written in structured text) next to a list of that controller's tags. SetProjectContext must be
 * called first: it reads the controller's POU JSON through ProjectManager, migrates a single
 * top-level program into the "pous" array, and fills the in-memory entry list that the POU list
 * box mirrors index for index. The editor always shows the entry at _selectedIndex, and its edits
 * are copied back into that entry. Syntax colouring runs on a debounce timer, or at once when text
 * shrinks. SavePou writes all entries back into the existing JSON document and keeps its other
 * keys.
 */
using Designer.Modules.Project;
using Designer.Modules.TagEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Designer.Modules.PouEditor
{
    /// <summary>
    /// POU editor: programs and functions in structured text, alongside the controller's tags.
    /// Emits bracket addressing (DI[n], DO[n], AI[n], AO[n]).
    /// </summary>
    public class PouEditorControl : UserControl
    {
        /// <summary>
        /// Accepts an address such as " di [ 3 ] " in any letter case with optional spaces; group 1
        /// is the area and group 2 the index digits.
        /// </summary>
        private static readonly Regex BracketIo = new Regex(@"^\s*(DI|DO|AI|AO)\s*\[\s*(\d+)\s*\]\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>RichTextBox that raises <see cref="Scroll"/> when the user scrolls.</summary>
        private sealed class ScrollableRichTextBox : RichTextBox
        {
            /// <summary>
            /// Raised after the base window procedure has run, so handlers such as the gutter
            /// repaint read the scrolled position.
            /// </summary>
            public event EventHandler Scroll;

            protected override void WndProc(ref Message m)
            {
                base.WndProc(ref m);
                // WM_VSCROLL (0x115), WM_MOUSEWHEEL (0x020A)
                if (m.Msg == 0x115 || m.Msg == 0x020A)
                    Scroll?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// One POU as edited in memory; Kind is only ever KindProgram or KindFunction after
        /// loading.
        /// </summary>
        private sealed class PouEntry
        {
            public string Name { get; set; } = "";
            public string Kind { get; set; } = KindProgram;
            public string StProgram { get; set; } = "";
        }

        /// <summary>
        /// Item for the call combo box; ToString supplies the text the combo displays, while
        /// PouName is what gets inserted.
        /// </summary>
        private sealed class PouCallPick
        {
            public PouCallPick(string name, string kindLabel)
            {
                PouName = name;
                Label = $"{name} ({kindLabel})";
            }

            public string PouName { get; }
            public string Label { get; }

            public override string ToString() => Label;
        }

        /// <summary>
        /// Pairs a tag with its table name; ToString gives the list box text, for example "Inputs /
        /// Start  (DI[0])".
        /// </summary>
        private sealed class TagListItem
        {
            public TagListItem(string tableName, Tag tag)
            {
                TableName = tableName;
                Tag = tag;
            }

            public string TableName { get; }
            public Tag Tag { get; }

            public override string ToString() => $"{TableName} / {Tag.Name}  ({Tag.Address})";
        }

        private ProjectManager _projectManager;
        private string _controllerName = string.Empty;
        /// <summary>
        /// True while a selection is being loaded into the name box, kind combo and editor, so
        /// their change handlers do not write back or mark the POU modified.
        /// </summary>
        private bool _loadingSelection;
        private bool _modified;
        /// <summary>
        /// Kept in the same order as _pouList.Items, so an index in one is the same POU in the
        /// other.
        /// </summary>
        private readonly List<PouEntry> _entries = new List<PouEntry>();
        /// <summary>
        /// Index of the entry the editor currently shows; -1 means none, and then
        /// FlushEditorToEntry writes nothing.
        /// </summary>
        private int _selectedIndex = -1;

        const string KindProgram = "program";
        const string KindFunction = "function";

        // Controls built by InitializeComponent.
        private ListBox _pouList = null!;
        private ListBox _tagList = null!;
        private TextBox _nameBox = null!;
        private ComboBox _kindCombo = null!;
        private ComboBox _insertCallCombo = null!;
        private ScrollableRichTextBox _editor = null!;
        private LineGutterPanel _lineGutter = null!;
        private Label _caretStatusLabel = null!;
        private Font _editorFont = new Font("Consolas", 10f);
        private System.Windows.Forms.Timer _highlightDebounce;
        /// <summary>
        /// Set while ApplyHighlightIfNeeded changes the editor, so the TextChanged handler ignores
        /// its own edits.
        /// </summary>
        private bool _applyingHighlight;
        /// <summary>
        /// Text at the last colouring; an unchanged text skips recolouring unless a relayout is
        /// asked for.
        /// </summary>
        private string _lastHighlightedText = string.Empty;
        /// <summary>
        /// Length before the latest TextChanged, compared with the new length to tell a deletion
        /// from typing.
        /// </summary>
        private int _lastTextLength;

        /// <summary>Draws ST line numbers aligned with the edit control.</summary>
        private sealed class LineGutterPanel : Panel
        {
            private readonly PouEditorControl _owner;

            public LineGutterPanel(PouEditorControl owner)
            {
                _owner = owner;
                // Double buffering avoids flicker, because each paint clears and redraws every
                // visible number.
                DoubleBuffered = true;
                BackColor = SystemColors.ControlLight;
                BorderStyle = BorderStyle.None;
                Width = 48;
                // ResizeRedraw repaints the whole gutter on resize, since the number of visible
                // rows depends on height.
                SetStyle(ControlStyles.ResizeRedraw, true);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                _owner.PaintLineGutter(e.Graphics);
            }
        }

        public PouEditorControl()
        {
            InitializeComponent();
        }

        public bool IsModified => _modified;

        /// <summary>
        /// Loading raises editor change events that mark the control modified, so the flag is
        /// cleared only after loading and before the selection is applied.
        /// </summary>
        public void SetProjectContext(
            ProjectManager projectManager,
            string controllerName,
            string? selectPouName = null)
        {
            _projectManager = projectManager;
            _controllerName = controllerName ?? string.Empty;

            LoadAllFromDisk();
            ReloadTagList();
            RebuildInsertCallCombo();

            SetModified(false);
            ApplyPouSelection(selectPouName);
        }

        /// <summary>Selects a POU by name after refresh.</summary>
        public void SelectPouByName(string pouName)
        {
            // Setting SelectedIndex raises OnPouListSelectionChanged, which commits the old
            // entry's text and loads the new one.
            if (string.IsNullOrWhiteSpace(pouName) || _entries.Count == 0)
                return;

            int i = _entries.FindIndex(e => string.Equals(e.Name, pouName, StringComparison.OrdinalIgnoreCase));
            if (i >= 0)
                _pouList.SelectedIndex = i;
        }

        private void ApplyPouSelection(string? selectPouName)
        {
            // Falls back to the first entry when no name is given or the name is not found,
            // case-insensitively.
            int want = 0;
            if (!string.IsNullOrWhiteSpace(selectPouName))
            {
                int i = _entries.FindIndex(e => string.Equals(e.Name, selectPouName, StringComparison.OrdinalIgnoreCase));
                if (i >= 0)
                    want = i;
            }

            if (_entries.Count > 0)
                _pouList.SelectedIndex = Math.Clamp(want, 0, _entries.Count - 1);
        }

        /// <summary>
        /// Resets all selection state before reading, so the following ApplyPouSelection loads an
        /// entry instead of matching a stale _selectedIndex.
        /// </summary>
        private void LoadAllFromDisk()
        {
            _entries.Clear();
            _pouList.Items.Clear();
            _selectedIndex = -1;
            _editor.Clear();
            _lastHighlightedText = string.Empty;

            if (_projectManager == null || string.IsNullOrWhiteSpace(_controllerName))
                return;

            string text = _projectManager.GetControllerPouJsonText(_controllerName);
            JObject root;
            if (string.IsNullOrWhiteSpace(text))
            {
                root = CreateDefaultRootObject();
            }
            else
            {
                try
                {
                    root = JObject.Parse(text);
                }
                catch (Exception ex)
                {
                    // The user is told, because saving then replaces the unreadable document.
                    MessageBox.Show($"The POU document of {_controllerName} could not be read: {ex.Message}\nA default program is shown; saving replaces the document.",
                        "POU Editor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    root = CreateDefaultRootObject();
                }
            }

            // Runs before the array is read, so a document holding only a top-level stProgram
            // still yields one "Main" program.
            MigrateLegacyToPous(root);

            var pousToken = root["pous"] as JArray;
            if (pousToken != null)
            {
                foreach (var item in pousToken.OfType<JObject>())
                {
                    // Entries without a name are skipped.
                    string name = item["name"]?.ToString()?.Trim() ?? "";
                    if (name.Length == 0)
                        continue;
                    // Any kind other than "function" after lower-casing becomes a program, so
                    // "FUNCTION" stays a function and "fb" becomes a program.
                    string kind = item["kind"]?.ToString()?.Trim().ToLowerInvariant() ?? KindProgram;
                    if (kind != KindFunction)
                        kind = KindProgram;
                    // Both camel-case and Pascal-case keys are read for the program text.
                    string st = item["stProgram"]?.ToString() ?? item["StProgram"]?.ToString() ?? "";
                    _entries.Add(new PouEntry { Name = name, Kind = kind, StProgram = st });
                }
            }

            // Guarantees at least one entry, matching the rule that the last POU cannot be
            // removed.
            if (_entries.Count == 0)
                _entries.Add(new PouEntry { Name = "Main", Kind = KindProgram, StProgram = "(* empty *)\n" });

            foreach (var e in _entries)
                _pouList.Items.Add(FormatPouListLine(e));

            ApplyHighlightIfNeeded();
            _lineGutter?.Invalidate();
            UpdateCaretStatus();
        }

        /// <summary>
        /// Runs only when "pous" is missing or empty; it wraps the legacy program text, which may
        /// be empty, into one program named "Main" and drops the old keys.
        /// </summary>
        private static void MigrateLegacyToPous(JObject root)
        {
            if (root["pous"] is JArray pa && pa.Count > 0)
                return;

            string legacy = root["stProgram"]?.ToString() ?? root["StProgram"]?.ToString() ?? "";
            root["pous"] = new JArray
            {
                new JObject
                {
                    ["name"] = "Main",
                    ["kind"] = KindProgram,
                    ["stProgram"] = legacy
                }
            };
            root.Remove("stProgram");
            root.Remove("StProgram");
        }

        /// <summary>
        /// Default document used when the controller has no POU text or the text cannot be parsed.
        /// </summary>
        private static JObject CreateDefaultRootObject()
        {
            return new JObject
            {
                ["type"] = "st",
                ["digitalMode"] = "copyAll",
                ["analogMode"] = "copyAll",
                ["aoNonZeroIndicator"] = true,
                ["pous"] = new JArray
                {
                    new JObject
                    {
                        ["name"] = "Main",
                        ["kind"] = KindProgram,
                        ["stProgram"] = "(* empty *)\n"
                    }
                }
            };
        }

        private static string FormatPouListLine(PouEntry e)
        {
            // Prefix shown in the POU list: "FC" for functions, "PRG" for programs.
            string tag = e.Kind == KindFunction ? "FC" : "PRG";
            return $"{tag}: {e.Name}";
        }

        private void ReloadTagList()
        {
            _tagList.Items.Clear();
            if (_projectManager == null || string.IsNullOrWhiteSpace(_controllerName))
                return;

            var tables = _projectManager.GetControllerTagTables(_controllerName);
            if (tables == null)
                return;

            // Items that are not TagTable are skipped, so only real tag tables fill the list.
            foreach (object tableObj in tables)
            {
                if (tableObj is not TagTable tt)
                    continue;

                foreach (Tag tag in tt.GetTags())
                    _tagList.Items.Add(new TagListItem(tt.Name, tag));
            }
        }

        /// <summary>
        /// Rebuilt after every add, remove or rename, so the call choices follow the current names;
        /// the first one is preselected when any exist.
        /// </summary>
        private void RebuildInsertCallCombo()
        {
            _insertCallCombo.Items.Clear();
            foreach (var e in _entries)
            {
                string kindLabel = e.Kind == KindFunction ? "FC" : "PRG";
                _insertCallCombo.Items.Add(new PouCallPick(e.Name, kindLabel));
            }

            if (_insertCallCombo.Items.Count > 0)
                _insertCallCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds the layout in code: a fixed 240-pixel left column with the POU header, the POU
        /// list and the tag panel, and a right column with the toolbar, the gutter and editor, and
        /// the caret status line. It also wires every handler, including the editor TextChanged
        /// logic and the 400 ms highlight timer.
        /// </summary>
        private void InitializeComponent()
        {
            Dock = DockStyle.Fill;

            var main = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            main.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 240F));
            main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            var left = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 4, ColumnCount = 1, Padding = new Padding(6) };
            left.RowStyles.Add(new RowStyle(SizeType.Absolute, 104));
            left.RowStyles.Add(new RowStyle(SizeType.Absolute, 110f));
            left.RowStyles.Add(new RowStyle(SizeType.Percent, 45f));
            left.RowStyles.Add(new RowStyle(SizeType.Percent, 55f));

            var header = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3 };
            header.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 52F));
            header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            header.Controls.Add(new Label { Text = "Name", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            _nameBox = new TextBox { Dock = DockStyle.Fill };
            _nameBox.TextChanged += (_, _) => OnNameOrKindChanged();
            header.Controls.Add(_nameBox, 1, 0);

            header.Controls.Add(new Label { Text = "Kind", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            _kindCombo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            _kindCombo.Items.AddRange(new object[] { "Program", "Function code" });
            _kindCombo.SelectedIndex = 0;
            _kindCombo.SelectedIndexChanged += (_, _) => OnNameOrKindChanged();
            header.Controls.Add(_kindCombo, 1, 1);

            var pouActions = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, WrapContents = false };
            var addProgBtn = new Button { Text = "+ Program", AutoSize = true };
            addProgBtn.Click += (_, _) => AddPou(KindProgram);
            var addFCBtn = new Button { Text = "+ Function", AutoSize = true };
            addFCBtn.Click += (_, _) => AddPou(KindFunction);
            var programDelBtn = new Button { Text = "Remove", AutoSize = true };
            programDelBtn.Click += (_, _) => RemoveSelectedPou();
            pouActions.Controls.Add(addProgBtn);
            pouActions.Controls.Add(addFCBtn);
            pouActions.Controls.Add(programDelBtn);
            header.Controls.Add(pouActions, 0, 2);
            header.SetColumnSpan(pouActions, 2);

            left.Controls.Add(header, 0, 0);

            _pouList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            _pouList.SelectedIndexChanged += (_, _) => OnPouListSelectionChanged();
            left.Controls.Add(_pouList, 0, 1);

            var tagPanel = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 2, ColumnCount = 1 };
            tagPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            tagPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            var tagHeader = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, WrapContents = false };

            _insertCallCombo = new ComboBox { Width = 130, DropDownStyle = ComboBoxStyle.DropDownList };
            var insertCallBtn = new Button { Text = "Insert call", AutoSize = true };
            insertCallBtn.Click += (_, _) => InsertSelectedCall();
            tagHeader.Controls.Add(new Label { Text = "Call:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            tagHeader.Controls.Add(_insertCallCombo);
            tagHeader.Controls.Add(insertCallBtn);

            tagPanel.Controls.Add(tagHeader, 0, 0);

            _tagList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            tagPanel.Controls.Add(_tagList, 0, 1);

            left.Controls.Add(tagPanel, 0, 2);
            left.SetRowSpan(tagPanel, 2);

            var right = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 3, Padding = new Padding(6, 6, 6, 6) };
            right.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            right.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            right.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));

            var toolbar = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, WrapContents = false };
            var insertRun = new Button { Text = "Insert RUN", AutoSize = true };
            insertRun.Click += (_, _) => InsertText("RUN");
            var insertRef = new Button { Text = "Insert selected tag", AutoSize = true };
            insertRef.Click += (_, _) => InsertSelectedTag();
            toolbar.Controls.Add(insertRun);
            toolbar.Controls.Add(insertRef);

            var editHost = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 1,
                Padding = Padding.Empty,
            };
            editHost.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48F));
            editHost.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            _lineGutter = new LineGutterPanel(this) { Dock = DockStyle.Fill, Margin = Padding.Empty };
            editHost.Controls.Add(_lineGutter, 0, 0);

            _editor = new ScrollableRichTextBox
            {
                Dock = DockStyle.Fill,
                Font = _editorFont,
            };
            _editor.WordWrap = false;
            _editor.AcceptsTab = true;
            _editor.HideSelection = false;
            _editor.BorderStyle = BorderStyle.None;

            _editor.TextChanged += (_, _) =>
            {
                int previousLength = _lastTextLength;
                _lastTextLength = _editor.TextLength;
                if (_loadingSelection || _applyingHighlight)
                    return;

                FlushEditorToEntry();
                SetModified(true);
                // An edit that shortens the text is laid out afresh and recoloured before the next
                // paint (see ApplyHighlightIfNeeded); typing keeps the debounce.
                if (_lastTextLength < previousLength)
                    ApplyHighlightIfNeeded(relayout: true);
                else
                    ScheduleHighlight();
                _lineGutter?.Invalidate();
                UpdateCaretStatus();
            };
            _editor.Scroll += (_, _) => _lineGutter?.Invalidate();
            // Scrolling that follows the caret, from arrow or page keys, raises only VScroll.
            _editor.VScroll += (_, _) => _lineGutter?.Invalidate();
            // Posted rather than run here, because Mono also drops formatting applied while the
            // handle is being created.
            _editor.HandleCreated += (_, _) => BeginInvoke(new Action(() => ApplyHighlightIfNeeded()));

            _editor.KeyDown += Editor_KeyDown;
            _editor.KeyUp += (_, _) => UpdateCaretStatus();
            _editor.MouseUp += (_, _) => UpdateCaretStatus();
            _editor.MouseDown += (_, _) => UpdateCaretStatus();
            _editor.Click += (_, _) => UpdateCaretStatus();

            var editCtx = new ContextMenuStrip();
            editCtx.Items.Add("Undo", null, (_, _) =>
            {
                if (_editor.CanUndo) _editor.Undo();
            });
            editCtx.Items.Add(new ToolStripSeparator());
            editCtx.Items.Add("Cut", null, (_, _) => _editor.Cut());
            editCtx.Items.Add("Copy", null, (_, _) => _editor.Copy());
            editCtx.Items.Add("Paste", null, (_, _) => PastePlainText());
            editCtx.Items.Add("Select All", null, (_, _) => _editor.SelectAll());
            _editor.ContextMenuStrip = editCtx;

            editHost.Controls.Add(_editor, 1, 0);

            _caretStatusLabel = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = SystemColors.GrayText,
                Text = "Line 1, Col 1  |  1 line",
                AutoEllipsis = true
            };

            right.Controls.Add(toolbar, 0, 0);
            right.Controls.Add(editHost, 0, 1);
            right.Controls.Add(_caretStatusLabel, 0, 2);

            main.Controls.Add(left, 0, 0);
            main.Controls.Add(right, 1, 0);
            Controls.Add(main);

            _highlightDebounce = new System.Windows.Forms.Timer { Interval = 400 };
            _highlightDebounce.Tick += (_, _) =>
            {
                _highlightDebounce.Stop();
                ApplyHighlightIfNeeded();
            };
        }

        /// <summary>
        /// Stop then Start restarts the 400 ms interval, so colouring runs only after typing pauses
        /// that long.
        /// </summary>
        private void ScheduleHighlight()
        {
            if (_highlightDebounce == null)
                return;
            _highlightDebounce.Stop();
            _highlightDebounce.Start();
        }

        /// <summary>
        /// Compares with _lastHighlightedText, so repeated timer ticks or selection loads on the
        /// same text do no work.
        /// </summary>
        private void ApplyHighlightIfNeeded(bool relayout = false)
        {
            // Formatting applied before the editor has a window handle is lost; the HandleCreated
            // handler applies it later.
            if (_editor == null || !_editor.IsHandleCreated)
                return;

            var t = _editor.Text ?? string.Empty;
            if (!relayout && string.Equals(t, _lastHighlightedText, StringComparison.Ordinal))
                return;

            _applyingHighlight = true;
            try
            {
                if (relayout)
                {
                    // Mono's RichTextBox can leave a colour run past a line's end when one deletion
                    // spans runs and ends where one ends, and then fails to paint that line.
                    // Recolouring does not move the runs; setting the text again rebuilds them.
                    // Its undo history keeps positions and text, so undo still works.
                    int selStart = _editor.SelectionStart;
                    // The selection is saved before the text is reset, because setting Text moves
                    // the caret.
                    int selLength = _editor.SelectionLength;
                    _editor.Text = string.Empty;
                    _editor.Text = t;
                    _editor.Select(selStart, selLength);
                }
                StructuredTextSyntaxHighlighter.Apply(_editor, _editorFont);
                _lastHighlightedText = t;
            }
            finally
            {
                _applyingHighlight = false;
            }
        }

        private void Editor_KeyDown(object? sender, KeyEventArgs e)
        {
            // Ctrl+S saves every POU; SuppressKeyPress keeps the key from reaching the
            // RichTextBox.
            if (e.Control && e.KeyCode == Keys.S)
            {
                e.SuppressKeyPress = true;
                SavePou();
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                // Ctrl+V is taken over so that only Unicode plain text is inserted and no
                // clipboard formatting enters the editor.
                e.SuppressKeyPress = true;
                PastePlainText();
            }
        }

        private void PastePlainText()
        {
            // Does nothing when the clipboard holds no Unicode text.
            if (!Clipboard.ContainsText(TextDataFormat.UnicodeText))
                return;
            var t = Clipboard.GetText(TextDataFormat.UnicodeText);
            if (t != null)
                _editor.SelectedText = t;
        }

        private void UpdateCaretStatus()
        {
            if (_caretStatusLabel == null || _editor == null)
                return;

            int len = _editor.TextLength;
            // Clamped to the text length, so a stale caret beyond the end still maps onto a line.
            int sel = Math.Clamp(_editor.SelectionStart, 0, Math.Max(0, len));
            int line = len == 0 ? 1 : _editor.GetLineFromCharIndex(sel) + 1;
            int lineStart = _editor.GetFirstCharIndexFromLine(line - 1);
            if (lineStart < 0)
                lineStart = 0;
            // Column is one-based from the line's first character; for "ab\ncd" with the caret at
            // index 4 the line is 2, lineStart is 3 and the column is 2.
            int col = sel - lineStart + 1;
            // An empty editor still counts as one line.
            int lineCount = string.IsNullOrEmpty(_editor.Text) ? 1 : _editor.Lines.Length;
            _caretStatusLabel.Text = $"Line {line}, Col {col}  |  {lineCount} line(s)";
        }

        private void PaintLineGutter(Graphics g)
        {
            if (_editor == null || !_editor.IsHandleCreated)
                return;

            g.Clear(_lineGutter.BackColor);
            // The line under the client area's top-left corner is the zero-based index of the top
            // visible line, so numbering follows the scroll position.
            int first = _editor.GetLineFromCharIndex(_editor.GetCharIndexFromPosition(new Point(1, 1)));
            if (first < 0)
                first = 0;
            int lineCount = string.IsNullOrEmpty(_editor.Text) ? 1 : _editor.Lines.Length;
            int lineH = Math.Max(1, _editor.Font.Height);
            // Two extra rows cover lines partly visible at the top and bottom; a 300-pixel client
            // area with 15-pixel lines gives 22 rows.
            int visibleRows = (_editor.ClientSize.Height / lineH) + 2;

            using var brush = new SolidBrush(SystemColors.GrayText);
            using var fmt = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Near };
            // The top line's own offset is negative while it is partly scrolled out of view.
            float y = _editor.GetPositionFromCharIndex(_editor.GetFirstCharIndexFromLine(first)).Y;
            int w = _lineGutter.Width - 6;
            for (int i = 0; i < visibleRows; i++)
            {
                int lineNo = first + i + 1;
                // Stops past the last line, but the first row is always drawn, so an empty editor
                // still shows "1".
                if (lineNo > lineCount && i > 0)
                    break;
                var rect = new RectangleF(2, y, w, lineH);
                g.DrawString(lineNo.ToString(), _editor.Font, brush, rect, fmt);
                y += lineH;
            }
        }

        private void OnPouListSelectionChanged()
        {
            if (_pouList.SelectedIndex < 0 || _pouList.SelectedIndex >= _entries.Count)
                return;
            // Rewriting the selected item's text raises this again for the same entry; reloading it
            // then would put the old name back into the box the user is typing in.
            if (_pouList.SelectedIndex == _selectedIndex)
                return;

            // Commits the editor text into the previously selected entry before _selectedIndex
            // moves on.
            CommitCurrentEntryText();
            _selectedIndex = _pouList.SelectedIndex;
            var e = _entries[_selectedIndex];

            _loadingSelection = true;
            try
            {
                _nameBox.Text = e.Name;
                _kindCombo.SelectedIndex = e.Kind == KindFunction ? 1 : 0;
                // A blank program shows a placeholder comment, which is stored back only if the
                // user then edits it.
                _editor.Text = string.IsNullOrWhiteSpace(e.StProgram)
                    ? "(* empty *)\n"
                    : e.StProgram;
                ApplyHighlightIfNeeded();
            }
            finally
            {
                _loadingSelection = false;
            }
            _lineGutter.Invalidate();
            UpdateCaretStatus();
        }

        private void OnNameOrKindChanged()
        {
            // Ignored while a selection loads or when no entry is selected.
            if (_loadingSelection || _selectedIndex < 0 || _selectedIndex >= _entries.Count)
                return;

            var e = _entries[_selectedIndex];
            string n = SanitizePouName(_nameBox.Text);
            // An invalid or duplicate name is not stored: the entry keeps its last valid name
            // while the box shows the typed text. The kind is always applied.
            if (!string.IsNullOrEmpty(n) && !IsDuplicateName(n, _selectedIndex))
            {
                e.Name = n;
            }

            e.Kind = _kindCombo.SelectedIndex == 1 ? KindFunction : KindProgram;
            _pouList.Items[_selectedIndex] = FormatPouListLine(e);
            RebuildInsertCallCombo();
            SetModified(true);
        }

        /// <summary>
        /// Copies the editor text into the selected entry; called before any step that changes
        /// which entry is selected.
        /// </summary>
        private void FlushEditorToEntry()
        {
            if (_selectedIndex >= 0 && _selectedIndex < _entries.Count)
                _entries[_selectedIndex].StProgram = _editor.Text ?? "";
        }

        private void CommitCurrentEntryText() => FlushEditorToEntry();

        private static string SanitizePouName(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return "";
            var t = raw.Trim();
            // Non-ASCII letters pass this first check but fail the ASCII-only pattern below, so
            // "Ä1" is rejected.
            if (!char.IsLetter(t[0]) && t[0] != '_')
                return "";
            return Regex.IsMatch(t, @"^[A-Za-z_][A-Za-z0-9_]*$") ? t : "";
        }

        /// <summary>
        /// Case-insensitive: "main" counts as a duplicate of "Main" unless it is the entry at
        /// exceptIndex.
        /// </summary>
        private bool IsDuplicateName(string name, int exceptIndex)
        {
            for (int i = 0; i < _entries.Count; i++)
            {
                if (i == exceptIndex)
                    continue;
                if (string.Equals(_entries[i].Name, name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private void AddPou(string kind)
        {
            CommitCurrentEntryText();
            // Picks the first free name: "Main", then "Main2", "Main3" and so on, since k is
            // incremented before use.
            string baseName = kind == KindFunction ? "MyFC" : "Main";
            string name = baseName;
            int k = 1;
            while (_entries.Any(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)))
                name = baseName + (++k);

            _entries.Add(new PouEntry { Name = name, Kind = kind, StProgram = $"(* {name} *)\n" });
            _pouList.Items.Add(FormatPouListLine(_entries[^1]));
            // Selecting the new entry loads it into the editor through OnPouListSelectionChanged.
            _pouList.SelectedIndex = _entries.Count - 1;
            RebuildInsertCallCombo();
            SetModified(true);
        }

        private void RemoveSelectedPou()
        {
            // Refuses to remove the last remaining POU or to act when nothing is selected.
            if (_selectedIndex < 0 || _entries.Count <= 1)
            {
                MessageBox.Show("At least one POU is required.", "POU Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int removeAt = _selectedIndex;
            // Cleared before the lists change, so selection events raised by the removal do not
            // flush the editor text into the entry that moves into the removed index, and the next
            // selection always reloads.
            _selectedIndex = -1;
            _entries.RemoveAt(removeAt);
            _pouList.Items.RemoveAt(removeAt);
            // Selects the entry now at the same index, or the new last one; removing index 2 of 3
            // selects index 1.
            _pouList.SelectedIndex = Math.Min(removeAt, _entries.Count - 1);
            RebuildInsertCallCombo();
            SetModified(true);
        }

        private void InsertSelectedTag()
        {
            if (_tagList.SelectedItem is not TagListItem item)
            {
                MessageBox.Show("Select a tag in the list.", "POU Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Only tags whose address matches the bracket pattern can be inserted.
            string? token = MapTagToStRef(item.Tag);
            if (token == null)
            {
                MessageBox.Show(
                    $"Tag '{item.Tag.Name}' has no valid controller address. Use bracket form e.g. DI[0], DO[1], AI[2], AO[3] in the Address column.",
                    "POU Editor",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            InsertText(token);
        }

        private void InsertSelectedCall()
        {
            if (_insertCallCombo.SelectedItem is not PouCallPick pick || string.IsNullOrWhiteSpace(pick.PouName))
            {
                MessageBox.Show("Add at least one POU to reference.", "POU Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Inserts the call as the POU name followed by a semicolon.
            InsertText($"{pick.PouName};");
        }

        internal static string? MapTagToStRef(Tag tag)
        {
            // Returns the address normalised to upper case with spaces removed, so " di [ 3 ] "
            // gives "DI[3]", and returns null for any other form.
            string addr = tag.Address?.Trim() ?? string.Empty;
            var m = BracketIo.Match(addr);
            if (!m.Success)
                return null;

            string kind = m.Groups[1].Value.ToUpperInvariant();
            string idx = m.Groups[2].Value;
            return $"{kind}[{idx}]";
        }

        private void InsertText(string s)
        {
            // Replaces the current selection and leaves the caret just after the inserted text.
            int ss = _editor.SelectionStart;
            _editor.SelectedText = s;
            _editor.SelectionStart = ss + s.Length;
            _editor.Focus();
            // Records the change in the entry directly and queues colouring instead of recolouring
            // at once.
            FlushEditorToEntry();
            SetModified(true);
            ScheduleHighlight();
        }

        public bool SavePou()
        {
            // Returns false without a message when no project or controller is set.
            if (_projectManager == null || string.IsNullOrWhiteSpace(_controllerName))
                return false;

            // Commits the editor first, so the selected POU's latest text is included.
            CommitCurrentEntryText();
            foreach (var e in _entries)
            {
                // Uses the same pattern as SanitizePouName; any invalid name stops the whole save.
                if (string.IsNullOrWhiteSpace(e.Name) || !Regex.IsMatch(e.Name.Trim(), @"^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    MessageBox.Show(
                        "Each POU needs a valid name (letter or underscore, then letters, digits, underscores).",
                        "POU Editor",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return false;
                }
            }

            var names = _entries.Select(e => e.Name.Trim()).ToList();
            // Names that differ only in case, such as "Main" and "main", are rejected.
            if (names.Distinct(StringComparer.OrdinalIgnoreCase).Count() != names.Count)
            {
                MessageBox.Show("POU names must be unique (case-insensitive).", "POU Editor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            try
            {
                string existing = _projectManager.GetControllerPouJsonText(_controllerName);
                JObject root;
                if (!string.IsNullOrWhiteSpace(existing))
                {
                    try
                    {
                        // The existing document is re-read so that keys this editor does not
                        // manage are kept; unparsable text is replaced by the default without a
                        // message here.
                        root = JObject.Parse(existing);
                    }
                    catch
                    {
                        root = CreateDefaultRootObject();
                    }
                }
                else
                {
                    root = CreateDefaultRootObject();
                }

                root["type"] = "st";
                // Mode keys keep their stored values and are filled with defaults only when
                // missing.
                root["digitalMode"] = root["digitalMode"] ?? "copyAll";
                root["analogMode"] = root["analogMode"] ?? "copyAll";
                root["aoNonZeroIndicator"] = root["aoNonZeroIndicator"] ?? true;

                var arr = new JArray();
                foreach (var e in _entries)
                {
                    arr.Add(new JObject
                    {
                        ["name"] = e.Name.Trim(),
                        ["kind"] = e.Kind,
                        ["stProgram"] = e.StProgram ?? ""
                    });
                }

                root["pous"] = arr;
                // Legacy top-level program keys are removed, since the program text now lives only
                // in "pous".
                root.Remove("stProgram");
                root.Remove("StProgram");

                string json = root.ToString(Formatting.Indented);
                // When ProjectManager reports failure, the modified flag stays set so the changes
                // are not treated as saved.
                if (!_projectManager.SaveControllerPouJsonText(_controllerName, json))
                    return false;

                SetModified(false);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("The POUs could not be saved: " + ex.Message, "POU Editor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public void SetModified(bool value) => _modified = value;
        public void ResetModified() => SetModified(false);
    }
}
