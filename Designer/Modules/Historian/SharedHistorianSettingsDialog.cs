/*
 * A modal form for the shared historian mode, the on/off switch and the PostgreSQL host, port,
 * database, username and password, split over a General and a Database tab. The caller passes a
 * config with SetSharedHistorianConfig before ShowDialog. The Load handler copies it into the
 * controls and fills blank values with defaults. The OK handler writes the controls back into the
 * config, exposes it as ResultConfig and closes the form with OK. Cancel closes without writing,
 * so ResultConfig stays null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Designer.Modules.Project;

namespace Designer.Modules.Historian
{
    public sealed class SharedHistorianSettingsDialog : Form
    {
        private readonly TabControl _tabControl;
        private readonly TabPage _tabGeneral;
        private readonly TabPage _tabDatabase;

        // General tab controls
        private ComboBox _modeCombo;
        /// <summary>
        /// These control fields are assigned in the Build methods that the constructor calls, not
        /// where they are declared.
        /// </summary>
        private CheckBox _enabledCheckBox;

        // Database tab controls
        private TextBox _postgresHostTextBox;
        private NumericUpDown _postgresPortNumeric;
        private TextBox _postgresDatabaseTextBox;
        private TextBox _postgresUsernameTextBox;
        private TextBox _postgresPasswordTextBox;

        /// <summary>
        /// Read at Load to fill the controls and at OK as the object that receives the edits.
        /// </summary>
        private ProjectHistorianConfig? _config;

        /// <summary>
        /// Non-null only after OK has been clicked since the last SetSharedHistorianConfig.
        /// </summary>
        public ProjectHistorianConfig? ResultConfig { get; private set; }

        public SharedHistorianSettingsDialog()
        {
            this.Text = "Shared Historian Settings";
            this.Size = new Size(520, 420);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MinimizeBox = false;
            this.MaximizeBox = true;

            _tabControl = new TabControl { Dock = DockStyle.Fill };

            _tabGeneral = new TabPage("General");
            _tabDatabase = new TabPage("Database");

            // Both tabs are built in the constructor, so every control exists before OnDialogLoad
            // or OnOkClick touches it.
            BuildGeneralTab();
            BuildDatabaseTab();

            _tabControl.TabPages.Add(_tabGeneral);
            _tabControl.TabPages.Add(_tabDatabase);

            // With right-to-left flow the first control added, Cancel, sits at the right edge and
            // OK is to its left.
            var buttonPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Height = 40,
                Padding = new Padding(0, 6, 12, 0)
            };

            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80 };
            // OK has no DialogResult of its own, so a click always goes through OnOkClick, which
            // fills ResultConfig before it closes the form.
            var okButton = new Button { Text = "OK", Width = 80 };
            okButton.Click += OnOkClick;

            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(okButton);

            var mainPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 2,
                Padding = new Padding(10)
            };
            // The tab area takes all leftover height, and the button row keeps a fixed 46 pixels.
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 46F));

            mainPanel.Controls.Add(_tabControl, 0, 0);
            mainPanel.Controls.Add(buttonPanel, 0, 1);

            this.Controls.Add(mainPanel);

            // Load fires when ShowDialog shows the form, so SetSharedHistorianConfig must be
            // called first or the controls show defaults.
            this.Load += OnDialogLoad;
            // Enter runs the OK click handler; Escape presses Cancel, whose DialogResult closes
            // the form without writing anything.
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }

        private void BuildGeneralTab()
        {
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 2,
                Padding = new Padding(8)
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            layout.Controls.Add(new Label { Text = "Historian mode:", AutoSize = true }, 0, 0);
            _modeCombo = new ComboBox
            {
                Dock = DockStyle.Left,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 160
            };
            // DropDownList blocks typed text, so SelectedItem is one of these two strings or null.
            _modeCombo.Items.AddRange(new object[] { "local", "remote" });
            layout.Controls.Add(_modeCombo, 1, 0);

            _enabledCheckBox = new CheckBox
            {
                Text = "Enable shared historian",
                AutoSize = true
            };
            // The checkbox spans both columns because it has no separate label.
            layout.SetColumnSpan(_enabledCheckBox, 2);
            layout.Controls.Add(_enabledCheckBox, 0, 1);

            _tabGeneral.Controls.Add(layout);
        }

        private void BuildDatabaseTab()
        {
            var group = new GroupBox
            {
                Text = "PostgreSQL connection",
                Dock = DockStyle.Fill,
                Padding = new Padding(6)
            };

            _tabDatabase.Controls.Add(group);

            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 5,
                Padding = new Padding(4)
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            layout.Controls.Add(new Label { Text = "Host:", AutoSize = true }, 0, 0);
            // These starting texts and the port value are overwritten in OnDialogLoad.
            _postgresHostTextBox = new TextBox { Dock = DockStyle.Fill, Text = "localhost" };
            layout.Controls.Add(_postgresHostTextBox, 1, 0);

            layout.Controls.Add(new Label { Text = "Port:", AutoSize = true }, 0, 1);
            // Setting Value outside 1–65535 throws ArgumentOutOfRangeException, which matters in
            // OnDialogLoad.
            _postgresPortNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 65535,
                Value = 5432,
                Dock = DockStyle.Left,
                Width = 120
            };
            layout.Controls.Add(_postgresPortNumeric, 1, 1);

            layout.Controls.Add(new Label { Text = "Database:", AutoSize = true }, 0, 2);
            _postgresDatabaseTextBox = new TextBox { Dock = DockStyle.Fill, Text = "historian" };
            layout.Controls.Add(_postgresDatabaseTextBox, 1, 2);

            layout.Controls.Add(new Label { Text = "Username:", AutoSize = true }, 0, 3);
            _postgresUsernameTextBox = new TextBox { Dock = DockStyle.Fill };
            layout.Controls.Add(_postgresUsernameTextBox, 1, 3);

            layout.Controls.Add(new Label { Text = "Password:", AutoSize = true }, 0, 4);
            // Masking only hides the characters on screen; Text still returns the typed password.
            _postgresPasswordTextBox = new TextBox
            {
                Dock = DockStyle.Fill,
                UseSystemPasswordChar = true
            };
            layout.Controls.Add(_postgresPasswordTextBox, 1, 4);

            group.Controls.Add(layout);
        }

        private void OnDialogLoad(object? sender, EventArgs e)
        {
            // With no config set, the controls show the values of a new empty config.
            var cfg = _config ?? new ProjectHistorianConfig();

            // Any stored mode other than "remote" in any case, including null or empty, shows as
            // local; "Remote" shows as remote.
            _modeCombo.SelectedItem = string.Equals(cfg.Mode, "remote", StringComparison.OrdinalIgnoreCase) ? "remote" : "local";
            _enabledCheckBox.Checked = cfg.Enabled;

            _postgresHostTextBox.Text = string.IsNullOrWhiteSpace(cfg.PostgresHost) ? "localhost" : cfg.PostgresHost;
            // A port of zero or less shows 5432; a stored port above 65535 is passed through and
            // exceeds Maximum.
            _postgresPortNumeric.Value = cfg.PostgresPort > 0 ? cfg.PostgresPort : 5432;
            _postgresDatabaseTextBox.Text = string.IsNullOrWhiteSpace(cfg.PostgresDatabase) ? "historian" : cfg.PostgresDatabase;
            // Null credentials become empty text boxes.
            _postgresUsernameTextBox.Text = cfg.PostgresUsername ?? "";
            _postgresPasswordTextBox.Text = cfg.PostgresPassword ?? "";
        }

        public void SetSharedHistorianConfig(ProjectHistorianConfig? config)
        {
            // Clearing ResultConfig keeps a reused dialog from reporting an earlier OK.
            _config = config ?? new ProjectHistorianConfig();
            ResultConfig = null;
        }

        private void OnOkClick(object? sender, EventArgs e)
        {
            // The edits are written into the held config rather than a fresh one, so properties
            // this form does not show, such as SourceLinks, are kept.
            var cfg = _config ?? new ProjectHistorianConfig();

            cfg.Enabled = _enabledCheckBox.Checked;
            // A null selection saves as local, and the saved mode is always lower-case.
            cfg.Mode = string.Equals(_modeCombo.SelectedItem?.ToString(), "remote", StringComparison.OrdinalIgnoreCase) ? "remote" : "local";

            // Text is stored as typed, blank included; the editor summary and the next load show
            // blank host or database with their defaults.
            cfg.PostgresHost = _postgresHostTextBox.Text;
            cfg.PostgresPort = (int)_postgresPortNumeric.Value;
            cfg.PostgresDatabase = _postgresDatabaseTextBox.Text;
            cfg.PostgresUsername = _postgresUsernameTextBox.Text;
            cfg.PostgresPassword = _postgresPasswordTextBox.Text;

            // ResultConfig is set before DialogResult, so it is ready when ShowDialog returns OK
            // to the caller.
            ResultConfig = cfg;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
