namespace Designer.Modules.Historian
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Project;
    using TagEngine;

    /// <summary>
    /// Historian settings dialog.
    /// </summary>
    public class HistorianSettingsDialog : Form
    {
        #region Private Members

        private TabControl _tabControl;
        private TabPage _tabGeneral;
        private TabPage _tabDatabase;

        // General tab
        private NumericUpDown _loggingIntervalNumeric;
        private ComboBox _retentionPolicyCombo;
        private NumericUpDown _retentionDaysNumeric;
        private NumericUpDown _maxStorageSizeNumeric;
        private CheckBox _enabledCheckBox;

        // Database tab
        private ComboBox _databaseTypeCombo;
        private Panel _postgresSettingsPanel;
        private TextBox _postgresHostTextBox;
        private NumericUpDown _postgresPortNumeric;
        private TextBox _postgresDatabaseTextBox;
        private TextBox _postgresUsernameTextBox;
        private TextBox _postgresPasswordTextBox;

        private Button _okButton;
        private Button _cancelButton;

        private Historian _historian;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Historian instance configured by this dialog.
        /// </summary>
        public Historian ResultHistorian { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructs the view.
        /// </summary>
        public HistorianSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "Historian Settings";
            this.Size = new System.Drawing.Size(520, 420);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MinimizeBox = false;
            this.MaximizeBox = true;

            _tabControl = new TabControl { Dock = DockStyle.Fill };

            _tabGeneral = new TabPage("General");
            _tabDatabase = new TabPage("Database");

            BuildGeneralTab();
            BuildDatabaseTab();

            _tabControl.TabPages.Add(_tabGeneral);
            _tabControl.TabPages.Add(_tabDatabase);

            // Bottom button panel

            FlowLayoutPanel buttonsPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(0, 6, 12, 0),
                Height = 40
            };

            _cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80 };
            _okButton = new Button { Text = "OK", Width = 80 };
            _okButton.Click += OnOkClick;

            buttonsPanel.Controls.Add(_cancelButton);
            buttonsPanel.Controls.Add(_okButton);

            // Main layout

            TableLayoutPanel mainLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 2,
                Padding = new Padding(10)
            };
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 46));
            mainLayout.Controls.Add(_tabControl, 0, 0);
            mainLayout.Controls.Add(buttonsPanel, 0, 1);

            this.Controls.Add(mainLayout);

            this.AcceptButton = _okButton;
            this.CancelButton = _cancelButton;

            this.Load += OnDialogLoad;
        }

        /// <summary>
        /// Builds the General tab UI.
        /// </summary>
        private void BuildGeneralTab()
        {
            TableLayoutPanel layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 5,
                Padding = new Padding(8)
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            // Logging interval

            Label loggingLabel = new Label { Text = "Logging interval (seconds):", AutoSize = true };
            _loggingIntervalNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 3600,
                Value = 60,
                Dock = DockStyle.Left,
                Width = 120
            };

            layout.Controls.Add(loggingLabel, 0, 0);
            layout.Controls.Add(_loggingIntervalNumeric, 1, 0);

            // Retention policy

            Label policyLabel = new Label { Text = "Retention policy:", AutoSize = true };
            _retentionPolicyCombo = new ComboBox
            {
                Dock = DockStyle.Left,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 160
            };
            _retentionPolicyCombo.Items.AddRange(new object[] { "Days", "Size", "Both" });
            _retentionPolicyCombo.SelectedIndex = 0;

            layout.Controls.Add(policyLabel, 0, 1);
            layout.Controls.Add(_retentionPolicyCombo, 1, 1);

            // Retention days

            Label retentionDaysLabel = new Label { Text = "Retention days:", AutoSize = true };
            _retentionDaysNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 3650,
                Value = 30,
                Dock = DockStyle.Left,
                Width = 120
            };

            layout.Controls.Add(retentionDaysLabel, 0, 2);
            layout.Controls.Add(_retentionDaysNumeric, 1, 2);

            // Max storage size

            Label maxSizeLabel = new Label { Text = "Max storage size (MB):", AutoSize = true };
            _maxStorageSizeNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 100000,
                Value = 1000,
                Dock = DockStyle.Left,
                Width = 120
            };

            layout.Controls.Add(maxSizeLabel, 0, 3);
            layout.Controls.Add(_maxStorageSizeNumeric, 1, 3);

            // Enabled

            _enabledCheckBox = new CheckBox
            {
                Text = "Enable historian",
                AutoSize = true
            };

            layout.SetColumnSpan(_enabledCheckBox, 2);
            layout.Controls.Add(_enabledCheckBox, 0, 4);

            _tabGeneral.Controls.Add(layout);
        }

        /// <summary>
        /// Builds the Database tab UI.
        /// </summary>
        private void BuildDatabaseTab()
        {
            TableLayoutPanel layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 3,
                Padding = new Padding(8)
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            // Database type

            Label dbTypeLabel = new Label { Text = "Database type:", AutoSize = true };
            _databaseTypeCombo = new ComboBox
            {
                Dock = DockStyle.Left,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 160
            };
            _databaseTypeCombo.Items.AddRange(new object[] { "SQLite", "PostgreSQL" });
            _databaseTypeCombo.SelectedIndex = 0;

            _databaseTypeCombo.SelectedIndexChanged += (s, e) => { UpdatePostgresSettingsVisibility(); };

            layout.Controls.Add(dbTypeLabel, 0, 0);
            layout.Controls.Add(_databaseTypeCombo, 1, 0);

            // Postgres settings panel

            GroupBox pgGroup = new GroupBox
            {
                Text = "PostgreSQL connection",
                Dock = DockStyle.Fill,
                Padding = new Padding(6)
            };

            _postgresSettingsPanel = new Panel { Dock = DockStyle.Fill };

            TableLayoutPanel pgLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 5,
                Padding = new Padding(4)
            };
            pgLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
            pgLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            // Host

            Label hostLabel = new Label { Text = "Host:", AutoSize = true };
            _postgresHostTextBox = new TextBox { Dock = DockStyle.Fill, Text = "localhost" };

            pgLayout.Controls.Add(hostLabel, 0, 0);
            pgLayout.Controls.Add(_postgresHostTextBox, 1, 0);

            // Port

            Label portLabel = new Label { Text = "Port:", AutoSize = true };
            _postgresPortNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 65535,
                Value = 5432,
                Dock = DockStyle.Left,
                Width = 100
            };

            pgLayout.Controls.Add(portLabel, 0, 1);
            pgLayout.Controls.Add(_postgresPortNumeric, 1, 1);

            // Database

            Label dbLabel = new Label { Text = "Database:", AutoSize = true };
            _postgresDatabaseTextBox = new TextBox { Dock = DockStyle.Fill, Text = "historian" };

            pgLayout.Controls.Add(dbLabel, 0, 2);
            pgLayout.Controls.Add(_postgresDatabaseTextBox, 1, 2);

            // Username

            Label userLabel = new Label { Text = "Username:", AutoSize = true };
            _postgresUsernameTextBox = new TextBox { Dock = DockStyle.Fill };

            pgLayout.Controls.Add(userLabel, 0, 3);
            pgLayout.Controls.Add(_postgresUsernameTextBox, 1, 3);

            // Password

            Label passwordLabel = new Label { Text = "Password:", AutoSize = true };
            _postgresPasswordTextBox = new TextBox
            {
                Dock = DockStyle.Fill,
                UseSystemPasswordChar = true
            };

            pgLayout.Controls.Add(passwordLabel, 0, 4);
            pgLayout.Controls.Add(_postgresPasswordTextBox, 1, 4);

            _postgresSettingsPanel.Controls.Add(pgLayout);
            pgGroup.Controls.Add(_postgresSettingsPanel);

            layout.SetColumnSpan(pgGroup, 2);
            layout.Controls.Add(pgGroup, 0, 1);

            _tabDatabase.Controls.Add(layout);
        }

        /// <summary>
        /// Handles dialog load by pulling data from the Historian.
        /// </summary>
        private void OnDialogLoad(object sender, EventArgs e)
        {
            Historian h = _historian ?? new Historian();

            _loggingIntervalNumeric.Value = Math.Max(_loggingIntervalNumeric.Minimum,
                Math.Min(_loggingIntervalNumeric.Maximum, h.LoggingIntervalSeconds));

            string dbType = string.IsNullOrEmpty(h.DatabaseType) ? "SQLite" : h.DatabaseType;
            _databaseTypeCombo.SelectedItem = dbType;

            _maxStorageSizeNumeric.Value = Math.Max(_maxStorageSizeNumeric.Minimum,
                Math.Min(_maxStorageSizeNumeric.Maximum, h.MaxStorageSizeMB));

            string policy = string.IsNullOrEmpty(h.RetentionPolicy) ? "Days" : h.RetentionPolicy;
            if (_retentionPolicyCombo.Items.Contains(policy))
                _retentionPolicyCombo.SelectedItem = policy;
            else
                _retentionPolicyCombo.SelectedIndex = 0;

            _retentionDaysNumeric.Value = Math.Max(_retentionDaysNumeric.Minimum,
                Math.Min(_retentionDaysNumeric.Maximum, h.RetentionDays));

            _enabledCheckBox.Checked = h.Enabled;

            if (dbType == "PostgreSQL")
            {
                _postgresHostTextBox.Text = h.PostgresHost ?? "localhost";
                _postgresPortNumeric.Value = h.PostgresPort > 0 ? h.PostgresPort : 5432;
                _postgresDatabaseTextBox.Text = h.PostgresDatabase ?? "historian";
                _postgresUsernameTextBox.Text = h.PostgresUsername ?? string.Empty;
                _postgresPasswordTextBox.Text = h.PostgresPassword ?? string.Empty;
            }

            UpdatePostgresSettingsVisibility();
        }

        /// <summary>
        /// Supplies an existing Historian to edit.
        /// </summary>
        public void SetHistorian(Historian historian)
        {
            _historian = historian == null
                ? null
                : new Historian
                {
                    Tags = historian.Tags,
                    LoggingIntervalSeconds = historian.LoggingIntervalSeconds,
                    DatabaseType = historian.DatabaseType,
                    MaxStorageSizeMB = historian.MaxStorageSizeMB,
                    RetentionPolicy = historian.RetentionPolicy,
                    RetentionDays = historian.RetentionDays,
                    Enabled = historian.Enabled,
                    PostgresHost = historian.PostgresHost,
                    PostgresPort = historian.PostgresPort,
                    PostgresDatabase = historian.PostgresDatabase,
                    PostgresUsername = historian.PostgresUsername,
                    PostgresPassword = historian.PostgresPassword
                };
        }

        /// <summary>
        /// Handles OK button click - writes the configuration.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            Historian h = _historian ?? new Historian();

            h.LoggingIntervalSeconds = (int)_loggingIntervalNumeric.Value;
            h.RetentionPolicy = _retentionPolicyCombo.SelectedItem?.ToString() ?? "Days";
            h.RetentionDays = (int)_retentionDaysNumeric.Value;
            h.MaxStorageSizeMB = (int)_maxStorageSizeNumeric.Value;
            h.Enabled = _enabledCheckBox.Checked;

            h.DatabaseType = _databaseTypeCombo.SelectedItem?.ToString() ?? "SQLite";

            if (h.DatabaseType == "PostgreSQL")
            {
                h.PostgresHost = _postgresHostTextBox.Text;
                h.PostgresPort = (int)_postgresPortNumeric.Value;
                h.PostgresDatabase = _postgresDatabaseTextBox.Text;
                h.PostgresUsername = _postgresUsernameTextBox.Text;
                h.PostgresPassword = _postgresPasswordTextBox.Text;
            }
            else
            {
                h.PostgresHost = null;
                h.PostgresPort = 5432;
                h.PostgresDatabase = null;
                h.PostgresUsername = null;
                h.PostgresPassword = null;
            }

            ResultHistorian = h;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Shows/hides Postgres settings based on the selected database type.
        /// </summary>
        private void UpdatePostgresSettingsVisibility()
        {
            bool isPostgres = string.Equals(_databaseTypeCombo.SelectedItem?.ToString(), "PostgreSQL", StringComparison.Ordinal);
            _postgresSettingsPanel.Visible = isPostgres;
        }

        #endregion
    }
}
