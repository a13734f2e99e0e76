/*
 * Shows a project's shared historian settings read-only: a label with the PostgreSQL
 * host:port/database, a count of source links and a grid with one row per link. The host loads a
 * config with SetSharedHistorianConfig, checks IsModified, reads it back with
 * GetSharedHistorianConfig and calls ResetModified once the change is kept. The Configure button
 * opens SharedHistorianSettingsDialog with the current config. On OK, the returned config replaces
 * the held one, the editor is marked modified and both views are rebuilt from _config.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Designer.Modules.Project;

namespace Designer.Modules.Historian
{
    public sealed class SharedHistorianEditor : UserControl
    {
        /// <summary>
        /// Null until the first load or confirmed dialog; both refresh methods treat null as not
        /// configured.
        /// </summary>
        private ProjectHistorianConfig? _config;
        /// <summary>
        /// Set only when the dialog returns OK with a result; loading and ResetModified clear it.
        /// </summary>
        private bool _isModified;

        private readonly DataGridView _linksGrid;
        private readonly Label _postgresSummaryLabel;
        private readonly Label _linksCountLabel;

        public bool IsModified => _isModified;

        public SharedHistorianEditor()
        {
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 1,
                Padding = new Padding(10)
            };

            var group = new GroupBox
            {
                Text = "Shared Historian Provisioning (PostgreSQL)",
                Dock = DockStyle.Fill,
                Padding = new Padding(10)
            };

            var details = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 3,
                Padding = new Padding(5)
            };

            var toolStrip = new ToolStrip { Dock = DockStyle.Fill };
            var configureButton = new ToolStripButton("Configure...");
            configureButton.Click += (_, _) => ConfigureSharedHistorian();
            toolStrip.Items.Add(configureButton);

            // These starting texts match what the refresh methods show for a missing config and an
            // empty link list.
            _postgresSummaryLabel = new Label { AutoSize = true, Text = "PostgreSQL: (not configured)" };
            _linksCountLabel = new Label { AutoSize = true, Text = "0 link(s)" };

            var infoPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoSize = true
            };
            infoPanel.Controls.Add(_postgresSummaryLabel);
            infoPanel.Controls.Add(_linksCountLabel);

            // The rows are only ever rebuilt by RefreshLinksGrid, never edited in place.
            _linksGrid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            // Column order must match the argument order of Rows.Add in RefreshLinksGrid, which
            // fills cells by position.
            _linksGrid.Columns.Add("LocalTagName", "Local Tag");
            _linksGrid.Columns.Add("SourceKey", "Source Key");
            _linksGrid.Columns.Add("SourceProjectType", "Source Type");
            _linksGrid.Columns.Add("SourceProjectName", "Source Project");
            _linksGrid.Columns.Add("SourceTagTable", "Source Table");
            _linksGrid.Columns.Add("SourceTagName", "Source Tag");
            _linksGrid.Columns.Add("Enabled", "Enabled");

            details.Controls.Add(toolStrip, 0, 0);
            details.Controls.Add(infoPanel, 0, 1);
            details.Controls.Add(_linksGrid, 0, 2);

            group.Controls.Add(details);
            Controls.Add(group);
        }

        private void ConfigureSharedHistorian()
        {
            using var dialog = new SharedHistorianSettingsDialog();
            // The dialog always gets a config, so it can start from defaults before anything is
            // loaded.
            dialog.SetSharedHistorianConfig(_config ?? new ProjectHistorianConfig());
            // Cancel or closing the window leaves _config and the modified flag unchanged; the
            // null check also covers an OK without a result.
            if (dialog.ShowDialog(this) == DialogResult.OK && dialog.ResultConfig != null)
            {
                _config = dialog.ResultConfig;
                _isModified = true;
                RefreshLinksGrid();
                RefreshPostgresSummary();
            }
        }

        public void ResetModified() => _isModified = false;

        /// <summary>
        /// Loading never marks the editor modified, and a null argument becomes an empty config, so
        /// _config is not null after this call.
        /// </summary>
        public void SetSharedHistorianConfig(ProjectHistorianConfig? config)
        {
            _config = config ?? new ProjectHistorianConfig();
            _isModified = false;
            RefreshLinksGrid();
            RefreshPostgresSummary();
        }

        private void RefreshLinksGrid()
        {
            // Clearing first keeps repeated refreshes from stacking duplicate rows.
            _linksGrid.Rows.Clear();
            if (_config == null) return;

            // Null entries get no row.
            foreach (var link in _config.SourceLinks.Where(l => l != null))
            {
                _linksGrid.Rows.Add(
                    link.LocalTagName,
                    link.SourceKey,
                    link.SourceProjectType,
                    link.SourceProjectName,
                    link.SourceTagTable,
                    link.SourceTagName,
                    link.Enabled
                );
            }

            // Count includes the null entries skipped above, so three entries with one null give
            // two rows but "3 link(s)".
            _linksCountLabel.Text = $"{_config.SourceLinks.Count} link(s)";
        }

        private void RefreshPostgresSummary()
        {
            if (_config == null)
            {
                _postgresSummaryLabel.Text = "PostgreSQL: (not configured)";
                return;
            }

            // Blank or missing values fall back to the same defaults the dialog loads. For
            // example, blank host, port 0 and database "plant" show "PostgreSQL:
            // localhost:5432/plant".
            var host = string.IsNullOrWhiteSpace(_config.PostgresHost) ? "localhost" : _config.PostgresHost;
            var port = _config.PostgresPort > 0 ? _config.PostgresPort : 5432;
            var db = string.IsNullOrWhiteSpace(_config.PostgresDatabase) ? "historian" : _config.PostgresDatabase;
            _postgresSummaryLabel.Text = $"PostgreSQL: {host}:{port}/{db}";
        }

        /// <summary>
        /// Null only if nothing has been loaded or configured yet.
        /// </summary>
        public ProjectHistorianConfig? GetSharedHistorianConfig() => _config;
    }
}
