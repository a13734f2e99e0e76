/*
 * Shows a list of OPC UA tags in a grid where the user ticks the ones to import, narrowing the
 * list with a text filter. The constructor builds the layout and wires the grid events, then calls
 * RefreshGrid, which rebuilds the rows whenever the filter text changes. The tick state lives only
 * in the grid's "Selected" cells. GetSelectedNodeIds reads those cells so ticks survive a rebuild,
 * and GetSelectedTags reads them to return the chosen tags once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Designer.Modules.Communication
{
    public sealed class OpcUaTagBrowserDialog : Form
    {
        /// <summary>
        /// Full tag list given to the constructor; RefreshGrid filters this list and never changes
        /// it.
        /// </summary>
        private readonly List<TagItem> _items;
        private readonly DataGridView _grid;
        private readonly TextBox _filterBox;
        private readonly Button _okButton;

        /// <summary>
        /// Mirrors the "Replace existing mappings" checkbox through its CheckedChanged handler; the
        /// default of true matches that box starting checked.
        /// </summary>
        public bool ReplaceExistingMappings { get; set; } = true;

        public OpcUaTagBrowserDialog(IEnumerable<TagItem> items)
        {
            // A null sequence gives an empty list, so filtering and counting need no null checks.
            _items = items?.ToList() ?? new List<TagItem>();

            Text = "OPC UA Tag Browser";
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(820, 560);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;

            var top = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                ColumnCount = 3,
                RowCount = 2,
                Height = 54,
                Padding = new Padding(10, 8, 10, 0)
            };
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 260));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140));

            _filterBox = new TextBox
            {
                Dock = DockStyle.Fill,
                PlaceholderText = "Filter by tag name or node id..."
            };
            _filterBox.TextChanged += (_, _) => RefreshGrid();
            top.Controls.Add(_filterBox, 0, 0);
            // The filter box spans the first two columns, leaving the 140-pixel third column for
            // the checkbox.
            top.SetColumnSpan(_filterBox, 2);

            var replaceCheckBox = new CheckBox
            {
                Dock = DockStyle.Fill,
                Text = "Replace existing mappings",
                Checked = true,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleLeft
            };
            replaceCheckBox.CheckedChanged += (_, _) => ReplaceExistingMappings = replaceCheckBox.Checked;
            top.Controls.Add(replaceCheckBox, 2, 0);

            var hint = new Label
            {
                Dock = DockStyle.Fill,
                Text = "Tick Import to choose tags, then click Import.",
                ForeColor = SystemColors.GrayText,
                AutoSize = false,
                Padding = new Padding(0, 6, 0, 0)
            };
            top.Controls.Add(hint, 0, 1);
            top.SetColumnSpan(hint, 2);

            // DialogResult OK makes this button close the dialog with OK, and AcceptButton below
            // also triggers it on Enter.
            _okButton = new Button { Text = "Import", DialogResult = DialogResult.OK, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(16, 4, 16, 4), MinimumSize = new Size(88, 28) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(16, 4, 16, 4), MinimumSize = new Size(88, 28) };

            var bottom = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(10),
                Height = 48,
                WrapContents = false
            };
            bottom.Controls.Add(cancel);
            bottom.Controls.Add(_okButton);

            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = false,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            _grid.CellValueChanged += (_, _) => { };
            // A checkbox cell normally keeps a pending edit until focus leaves it. Committing on
            // every dirty change writes the tick to the cell's Value at once, so anything reading
            // the "Selected" cells sees it immediately.
            _grid.CurrentCellDirtyStateChanged += (_, _) =>
            {
                if (_grid.IsCurrentCellDirty)
                    _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            // Double-clicking flips the row's tick. A cell whose value is not a bool, such as an
            // unset one, counts as unticked and becomes true.
            _grid.CellDoubleClick += (_, _) =>
            {
                if (_grid.CurrentRow == null)
                    return;
                var current = _grid.CurrentRow.Cells["Selected"].Value;
                if (current is bool asBool)
                    _grid.CurrentRow.Cells["Selected"].Value = !asBool;
                else
                    _grid.CurrentRow.Cells["Selected"].Value = true;
            };

            var selectedCol = new DataGridViewCheckBoxColumn
            {
                Name = "Selected",
                HeaderText = "Import",
                Width = 60,
                FillWeight = 10
            };
            _grid.Columns.Add(selectedCol);
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "TagName", HeaderText = "Tag Name", ReadOnly = true });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "NodeId", HeaderText = "NodeId", ReadOnly = true });
            // Hidden, but it holds the display name so GetSelectedTags can rebuild a complete
            // TagItem from the row alone.
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "DisplayName", HeaderText = "Display Name", ReadOnly = true, Visible = false });

            AcceptButton = _okButton;
            CancelButton = cancel;

            Controls.Add(_grid);
            Controls.Add(top);
            Controls.Add(bottom);

            bottom.BringToFront();

            RefreshGrid();
        }

        /// <summary>
        /// Clears and refills the grid from _items. Before clearing, it records which NodeIds are
        /// ticked, then ticks any refilled row whose NodeId matches, ignoring case.
        /// </summary>
        private void RefreshGrid()
        {
            var existingChecks = GetSelectedNodeIds();
            _grid.Rows.Clear();
            // The filter is trimmed and lower-cased, then tested as a substring of the tag name or
            // node id. For example, " Temp " becomes "temp" and matches a tag named
            // "Boiler.TEMP1".
            var filter = (_filterBox.Text ?? "").Trim().ToLowerInvariant();
            var filtered = string.IsNullOrEmpty(filter)
                ? _items
                : _items.Where(i =>
                            (i.TagName ?? "").ToLowerInvariant().Contains(filter) ||
                            (i.NodeId ?? "").ToLowerInvariant().Contains(filter))
                        .ToList();

            // Rows appear sorted by tag name, ignoring case, whatever order _items has.
            foreach (var item in filtered.OrderBy(i => i.TagName, StringComparer.OrdinalIgnoreCase))
            {
                var selected = existingChecks.Contains(item.NodeId, StringComparer.OrdinalIgnoreCase);
                _grid.Rows.Add(selected, item.TagName, item.NodeId, item.DisplayName);
            }

            var selectedCount = GetSelectedTags().Count;
            // The title shows how many items passed the filter and how many shown rows are ticked.
            Text = $"OPC UA Tag Browser - {filtered.Count()} found ({selectedCount} selected)";
        }

        /// <summary>
        /// Rows with an empty or null NodeId are skipped, and the case-insensitive set stores
        /// NodeIds that differ only in case once.
        /// </summary>
        private HashSet<string> GetSelectedNodeIds()
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataGridViewRow row in _grid.Rows)
            {
                if (row.IsNewRow) continue;
                var isSelected = row.Cells["Selected"].Value is bool v && v;
                if (!isSelected) continue;

                var nodeId = row.Cells["NodeId"].Value?.ToString();
                if (!string.IsNullOrEmpty(nodeId))
                    set.Add(nodeId);
            }

            return set;
        }

        /// <summary>
        /// Builds new TagItem objects from the ticked rows now in the grid, using cell text rather
        /// than the original items. Rows hidden by the current filter are not in the grid, so they
        /// are not returned.
        /// </summary>
        public List<TagItem> GetSelectedTags()
        {
            var selected = new List<TagItem>();
            foreach (DataGridViewRow row in _grid.Rows)
            {
                if (row.IsNewRow) continue;
                var isSelected = row.Cells["Selected"].Value is bool v && v;
                if (!isSelected) continue;

                var tagName = row.Cells["TagName"].Value?.ToString() ?? "";
                var nodeId = row.Cells["NodeId"].Value?.ToString() ?? "";
                var displayName = row.Cells["DisplayName"].Value?.ToString() ?? "";
                // A ticked row without a tag name or node id is left out of the result.
                if (string.IsNullOrWhiteSpace(tagName) || string.IsNullOrWhiteSpace(nodeId))
                    continue;

                selected.Add(new TagItem
                {
                    TagName = tagName,
                    NodeId = nodeId,
                    DisplayName = displayName
                });
            }

            return selected;
        }

        /// <summary>
        /// Every property is required and init-only, so each item must be created with all three
        /// values set and cannot change afterwards.
        /// </summary>
        public sealed class TagItem
        {
            public required string TagName { get; init; }
            public required string NodeId { get; init; }
            public required string DisplayName { get; init; }
        }
    }
}
