/*
 * A modal WinForms dialog that edits a historian configuration on four tabs: general logging and
 * retention, database backend, remote ingest service, and export push. The caller passes a
 * configuration to SetHistorian before showing the form, and the dialog keeps it as a private
 * working copy in _historian. When the form loads, OnDialogLoad reads that copy, or a freshly
 * built default when none was given, clamps each number into its control's range and fills the
 * controls. OK runs OnOkClick, which writes the controls back into the same working copy,
 * publishes it as ResultHistorian and closes with DialogResult.OK. Cancel closes without setting
 * ResultHistorian, and the database type combo decides whether the PostgreSQL fields are shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Designer.Modules.Historian
{
    /// <summary>
    /// The only bounds this dialog puts on numeric settings are the Minimum and Maximum of each
    /// NumericUpDown, because OnOkClick copies control values straight into the Historian.
    /// </summary>
    public class HistorianSettingsDialog : Form
    {
        private TabControl _tabControl = null!;
        private TabPage _tabGeneral = null!;
        private TabPage _tabDatabase = null!;
        private TabPage _tabRemote = null!;
        private TabPage _tabExport = null!;
        private NumericUpDown _loggingIntervalNumeric = null!;
        private ComboBox _retentionPolicyCombo = null!;
        private NumericUpDown _retentionDaysNumeric = null!;
        private NumericUpDown _maxStorageSizeNumeric = null!;
        private CheckBox _enabledCheckBox = null!;
        private ComboBox _modeCombo = null!;
        private ComboBox _databaseTypeCombo = null!;
        private Panel _postgresSettingsPanel = null!;
        private TextBox _postgresHostTextBox = null!;
        private NumericUpDown _postgresPortNumeric = null!;
        private TextBox _postgresDatabaseTextBox = null!;
        private TextBox _postgresUsernameTextBox = null!;
        private TextBox _postgresPasswordTextBox = null!;
        private TextBox _remoteBaseUrlTextBox = null!;
        private TextBox _remoteApiKeyTextBox = null!;
        private NumericUpDown _remoteTimeoutMsNumeric = null!;
        private NumericUpDown _remoteBatchSizeNumeric = null!;
        private NumericUpDown _remoteFlushMsNumeric = null!;
        private TextBox _offlinePathTextBox = null!;
        private NumericUpDown _offlineMaxMbNumeric = null!;
        private CheckBox _exportEnabledCheckBox = null!;
        private TextBox _exportTargetUrlTextBox = null!;
        private ComboBox _exportAuthTypeCombo = null!;
        private TextBox _exportHeaderNameTextBox = null!;
        private TextBox _exportTokenTextBox = null!;
        private NumericUpDown _exportBatchSizeNumeric = null!;
        private NumericUpDown _exportFlushMsNumeric = null!;
        private TextBox _exportDeadLetterPathTextBox = null!;
        private Button _okButton = null!;
        private Button _cancelButton = null!;
        /// <summary>
        /// Private working copy set by SetHistorian. When it is null, OnDialogLoad and OnOkClick
        /// each construct their own default Historian rather than storing one here.
        /// </summary>
        private Historian.ClassIO.Historian? _historian;

        /// <summary>
        /// Assigned only in OnOkClick, to the working-copy object itself. It stays null when the
        /// dialog is cancelled or closed any other way, so callers should check DialogResult or
        /// null before using it.
        /// </summary>
        public Historian.ClassIO.Historian? ResultHistorian { get; private set; }

        /// <summary>
        /// Only builds the controls. Filling them waits for the Load event, so SetHistorian can be
        /// called between construction and ShowDialog.
        /// </summary>
        public HistorianSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The four TabPage objects are created before the Build methods run, because each builder
        /// adds its layout to one of them. Cancel carries DialogResult.Cancel, so clicking it
        /// closes the modal form with no handler. OK has no DialogResult and closes only through
        /// OnOkClick, and AcceptButton and CancelButton map Enter and Escape to these two buttons.
        /// With right-to-left flow, Cancel, added first, sits at the far right with OK to its left.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "Historian Settings";
            Size = new Size(520, 420);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = true;

            _tabControl = new TabControl
            {
                Dock = DockStyle.Fill
            };

            _tabGeneral = new TabPage("General");
            _tabDatabase = new TabPage("Database");
            _tabRemote = new TabPage("Remote");
            _tabExport = new TabPage("Export");

            BuildGeneralTab();
            BuildDatabaseTab();
            BuildRemoteTab();
            BuildExportTab();

            _tabControl.TabPages.Add(_tabGeneral);
            _tabControl.TabPages.Add(_tabDatabase);
            _tabControl.TabPages.Add(_tabRemote);
            _tabControl.TabPages.Add(_tabExport);

            // Bottom button bar
            var bottomPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Height = 40,
                Padding = new Padding(0, 6, 12, 0)
            };

            _cancelButton = new Button
            {
                Text = "Cancel",
                DialogResult = DialogResult.Cancel,
                Width = 80
            };

            _okButton = new Button
            {
                Text = "OK",
                Width = 80
            };
            _okButton.Click += OnOkClick;

            bottomPanel.Controls.Add(_cancelButton);
            bottomPanel.Controls.Add(_okButton);

            // Root layout
            var rootTable = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 2,
                Padding = new Padding(10)
            };
            rootTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            rootTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 46F));

            rootTable.Controls.Add(_tabControl, 0, 0);
            rootTable.Controls.Add(bottomPanel, 0, 1);

            Controls.Add(rootTable);

            AcceptButton = _okButton;
            CancelButton = _cancelButton;

            Load += OnDialogLoad;
        }

        /// <summary>
        /// Six rows in two columns: a fixed 160-pixel label column and a value column that
        /// stretches. The enable checkbox in the last row has no label cell, because it spans both
        /// columns.
        /// </summary>
        private void BuildGeneralTab()
        {
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 6,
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
            // Only "local" and "remote" are offered. Both OnDialogLoad and OnOkClick map any other
            // mode string to "local".
            _modeCombo.Items.AddRange(new object[] { "local", "remote" });
            _modeCombo.SelectedIndex = 0;
            layout.Controls.Add(_modeCombo, 1, 0);

            layout.Controls.Add(new Label { Text = "Logging interval (seconds):", AutoSize = true }, 0, 1);
            // Range is 1 to 3600 seconds. OnDialogLoad clamps stored values into it, e.g. 0 shows
            // as 1 and 7200 as 3600, and the clamped value is what OK saves.
            _loggingIntervalNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 3600,
                Value = 60,
                Dock = DockStyle.Left,
                Width = 120
            };
            layout.Controls.Add(_loggingIntervalNumeric, 1, 1);

            layout.Controls.Add(new Label { Text = "Retention policy:", AutoSize = true }, 0, 2);
            _retentionPolicyCombo = new ComboBox
            {
                Dock = DockStyle.Left,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 160
            };
            // These strings are what OnDialogLoad tests with Items.Contains. A stored policy
            // outside this list falls back to the first item, "Days".
            _retentionPolicyCombo.Items.AddRange(new object[] { "Days", "Size", "Both" });
            _retentionPolicyCombo.SelectedIndex = 0;
            layout.Controls.Add(_retentionPolicyCombo, 1, 2);

            layout.Controls.Add(new Label { Text = "Retention days:", AutoSize = true }, 0, 3);
            _retentionDaysNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 3650,
                Value = 30,
                Dock = DockStyle.Left,
                Width = 120
            };
            layout.Controls.Add(_retentionDaysNumeric, 1, 3);

            layout.Controls.Add(new Label { Text = "Max storage size (MB):", AutoSize = true }, 0, 4);
            _maxStorageSizeNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 100000,
                Value = 1000,
                Dock = DockStyle.Left,
                Width = 120
            };
            layout.Controls.Add(_maxStorageSizeNumeric, 1, 4);

            _enabledCheckBox = new CheckBox
            {
                Text = "Enable historian",
                AutoSize = true
            };
            layout.SetColumnSpan(_enabledCheckBox, 2);
            layout.Controls.Add(_enabledCheckBox, 0, 5);

            _tabGeneral.Controls.Add(layout);
        }

        /// <summary>
        /// The text defaults set here last only until OnDialogLoad, which overwrites every field on
        /// this tab from RemoteService. The ranges are: timeout 1000 to 60000 ms, batch 1 to 10000,
        /// flush 100 to 60000 ms, offline queue 1 to 4096 MB. These same ranges bound what
        /// OnOkClick can write.
        /// </summary>
        private void BuildRemoteTab()
        {
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 7,
                Padding = new Padding(8)
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            layout.Controls.Add(new Label { Text = "Service base URL:", AutoSize = true }, 0, 0);
            _remoteBaseUrlTextBox = new TextBox { Dock = DockStyle.Fill, Text = "http://localhost:8090/" };
            layout.Controls.Add(_remoteBaseUrlTextBox, 1, 0);

            layout.Controls.Add(new Label { Text = "Service API key:", AutoSize = true }, 0, 1);
            _remoteApiKeyTextBox = new TextBox { Dock = DockStyle.Fill };
            layout.Controls.Add(_remoteApiKeyTextBox, 1, 1);

            layout.Controls.Add(new Label { Text = "Request timeout (ms):", AutoSize = true }, 0, 2);
            _remoteTimeoutMsNumeric = new NumericUpDown { Minimum = 1000, Maximum = 60000, Value = 5000, Dock = DockStyle.Left, Width = 120 };
            layout.Controls.Add(_remoteTimeoutMsNumeric, 1, 2);

            layout.Controls.Add(new Label { Text = "Ingest batch size:", AutoSize = true }, 0, 3);
            _remoteBatchSizeNumeric = new NumericUpDown { Minimum = 1, Maximum = 10000, Value = 100, Dock = DockStyle.Left, Width = 120 };
            layout.Controls.Add(_remoteBatchSizeNumeric, 1, 3);

            layout.Controls.Add(new Label { Text = "Flush interval (ms):", AutoSize = true }, 0, 4);
            _remoteFlushMsNumeric = new NumericUpDown { Minimum = 100, Maximum = 60000, Value = 1000, Dock = DockStyle.Left, Width = 120 };
            layout.Controls.Add(_remoteFlushMsNumeric, 1, 4);

            layout.Controls.Add(new Label { Text = "Offline queue path:", AutoSize = true }, 0, 5);
            _offlinePathTextBox = new TextBox { Dock = DockStyle.Fill, Text = "data/historian_offline_queue.jsonl" };
            layout.Controls.Add(_offlinePathTextBox, 1, 5);

            layout.Controls.Add(new Label { Text = "Offline queue max MB:", AutoSize = true }, 0, 6);
            _offlineMaxMbNumeric = new NumericUpDown { Minimum = 1, Maximum = 4096, Value = 128, Dock = DockStyle.Left, Width = 120 };
            layout.Controls.Add(_offlineMaxMbNumeric, 1, 6);

            _tabRemote.Controls.Add(layout);
        }

        /// <summary>
        /// Row 0 autosizes to the type combo. Row 1 takes the remaining height for the PostgreSQL
        /// group box, which spans both columns.
        /// </summary>
        private void BuildDatabaseTab()
        {
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 3,
                Padding = new Padding(8)
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            // Database type selection
            layout.Controls.Add(new Label { Text = "Database type:", AutoSize = true }, 0, 0);
            _databaseTypeCombo = new ComboBox
            {
                Dock = DockStyle.Left,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 160
            };
            _databaseTypeCombo.Items.AddRange(new object[] { "SQLite", "PostgreSQL" });
            _databaseTypeCombo.SelectedIndex = 0;
            // The handler is attached only after SelectedIndex is set to 0. Setting it raises
            // SelectedIndexChanged, and UpdatePostgresSettingsVisibility would then touch
            // _postgresSettingsPanel, which is not yet created at that point.
            _databaseTypeCombo.SelectedIndexChanged += (s, e) => UpdatePostgresSettingsVisibility();
            layout.Controls.Add(_databaseTypeCombo, 1, 0);

            // PostgreSQL settings panel
            var postgresGroupBox = new GroupBox
            {
                Text = "PostgreSQL connection",
                Dock = DockStyle.Fill,
                Padding = new Padding(6)
            };
            // Only this inner panel is shown or hidden. The surrounding group box and its caption
            // stay visible when SQLite is selected.
            _postgresSettingsPanel = new Panel { Dock = DockStyle.Fill };

            var postgresLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 5,
                Padding = new Padding(4)
            };
            postgresLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            postgresLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            postgresLayout.Controls.Add(new Label { Text = "Host:", AutoSize = true }, 0, 0);
            _postgresHostTextBox = new TextBox { Dock = DockStyle.Fill, Text = "localhost" };
            postgresLayout.Controls.Add(_postgresHostTextBox, 1, 0);

            postgresLayout.Controls.Add(new Label { Text = "Port:", AutoSize = true }, 0, 1);
            // Limited to the valid TCP port range, with 5432 as the usual PostgreSQL port.
            _postgresPortNumeric = new NumericUpDown { Minimum = 1, Maximum = 65535, Value = 5432, Dock = DockStyle.Left, Width = 100 };
            postgresLayout.Controls.Add(_postgresPortNumeric, 1, 1);

            postgresLayout.Controls.Add(new Label { Text = "Database:", AutoSize = true }, 0, 2);
            _postgresDatabaseTextBox = new TextBox { Dock = DockStyle.Fill, Text = "historian" };
            postgresLayout.Controls.Add(_postgresDatabaseTextBox, 1, 2);

            postgresLayout.Controls.Add(new Label { Text = "Username:", AutoSize = true }, 0, 3);
            _postgresUsernameTextBox = new TextBox { Dock = DockStyle.Fill };
            postgresLayout.Controls.Add(_postgresUsernameTextBox, 1, 3);

            postgresLayout.Controls.Add(new Label { Text = "Password:", AutoSize = true }, 0, 4);
            _postgresPasswordTextBox = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };
            postgresLayout.Controls.Add(_postgresPasswordTextBox, 1, 4);

            _postgresSettingsPanel.Controls.Add(postgresLayout);
            postgresGroupBox.Controls.Add(_postgresSettingsPanel);
            layout.SetColumnSpan(postgresGroupBox, 2);
            layout.Controls.Add(postgresGroupBox, 0, 1);

            _tabDatabase.Controls.Add(layout);
        }

        /// <summary>
        /// Eight rows, the first being the enable checkbox spanning both columns. Nothing here
        /// reacts to the checkbox or auth type: every field stays editable and is always written
        /// back.
        /// </summary>
        private void BuildExportTab()
        {
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 8,
                Padding = new Padding(8)
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            _exportEnabledCheckBox = new CheckBox
            {
                Text = "Enable export push",
                AutoSize = true
            };
            layout.SetColumnSpan(_exportEnabledCheckBox, 2);
            layout.Controls.Add(_exportEnabledCheckBox, 0, 0);

            layout.Controls.Add(new Label { Text = "Export target URL:", AutoSize = true }, 0, 1);
            _exportTargetUrlTextBox = new TextBox { Dock = DockStyle.Fill };
            layout.Controls.Add(_exportTargetUrlTextBox, 1, 1);

            layout.Controls.Add(new Label { Text = "Auth type:", AutoSize = true }, 0, 2);
            _exportAuthTypeCombo = new ComboBox
            {
                Dock = DockStyle.Left,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 160
            };
            // OnOkClick saves "none" when nothing is selected.
            _exportAuthTypeCombo.Items.AddRange(new object[] { "none", "bearer", "header" });
            _exportAuthTypeCombo.SelectedIndex = 0;
            layout.Controls.Add(_exportAuthTypeCombo, 1, 2);

            layout.Controls.Add(new Label { Text = "Auth header name:", AutoSize = true }, 0, 3);
            // "Authorization" is shown only until OnDialogLoad overwrites it with the stored
            // Export.Auth.HeaderName.
            _exportHeaderNameTextBox = new TextBox { Dock = DockStyle.Fill, Text = "Authorization" };
            layout.Controls.Add(_exportHeaderNameTextBox, 1, 3);

            layout.Controls.Add(new Label { Text = "Auth token:", AutoSize = true }, 0, 4);
            _exportTokenTextBox = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };
            layout.Controls.Add(_exportTokenTextBox, 1, 4);

            layout.Controls.Add(new Label { Text = "Export batch size:", AutoSize = true }, 0, 5);
            _exportBatchSizeNumeric = new NumericUpDown { Minimum = 1, Maximum = 10000, Value = 100, Dock = DockStyle.Left, Width = 120 };
            layout.Controls.Add(_exportBatchSizeNumeric, 1, 5);

            layout.Controls.Add(new Label { Text = "Export flush interval (ms):", AutoSize = true }, 0, 6);
            _exportFlushMsNumeric = new NumericUpDown { Minimum = 100, Maximum = 60000, Value = 1000, Dock = DockStyle.Left, Width = 120 };
            layout.Controls.Add(_exportFlushMsNumeric, 1, 6);

            layout.Controls.Add(new Label { Text = "Dead-letter path:", AutoSize = true }, 0, 7);
            _exportDeadLetterPathTextBox = new TextBox { Dock = DockStyle.Fill, Text = "data/historian_export_dlq.jsonl" };
            layout.Controls.Add(_exportDeadLetterPathTextBox, 1, 7);

            _tabExport.Controls.Add(layout);
        }

        /// <summary>
        /// Runs when the form is first shown. Each number is clamped with Math.Max and Math.Min to
        /// its control's Minimum and Maximum before assignment, because NumericUpDown.Value throws
        /// ArgumentOutOfRangeException outside that range. For example, a stored MaxStorageSizeMB
        /// of 0 shows as 1 and 250000 shows as 100000.
        /// </summary>
        private void OnDialogLoad(object? sender, EventArgs e)
        {
            // Ensure we always have a valid working copy of the historian
            var workingHistorian = _historian ?? new Historian.ClassIO.Historian();

            // Load existing settings from historian
            _loggingIntervalNumeric.Value = Math.Max(_loggingIntervalNumeric.Minimum, Math.Min(_loggingIntervalNumeric.Maximum, workingHistorian.LoggingIntervalSeconds));

            // A null or empty DatabaseType shows as SQLite. Assigning SelectedItem can raise
            // SelectedIndexChanged, which updates the panel visibility early.
            var dbType = string.IsNullOrEmpty(workingHistorian.DatabaseType) ? "SQLite" : workingHistorian.DatabaseType;
            _databaseTypeCombo.SelectedItem = dbType;

            _maxStorageSizeNumeric.Value = Math.Max(_maxStorageSizeNumeric.Minimum, Math.Min(_maxStorageSizeNumeric.Maximum, workingHistorian.MaxStorageSizeMB));

            // Unlike the other combos, the retention policy is checked against Items first and
            // explicitly falls back to index 0.
            var policy = string.IsNullOrEmpty(workingHistorian.RetentionPolicy) ? "Days" : workingHistorian.RetentionPolicy;
            if (_retentionPolicyCombo.Items.Contains(policy))
            {
                _retentionPolicyCombo.SelectedItem = policy;
            }
            else
            {
                _retentionPolicyCombo.SelectedIndex = 0;
            }

            _retentionDaysNumeric.Value = Math.Max(_retentionDaysNumeric.Minimum, Math.Min(_retentionDaysNumeric.Maximum, workingHistorian.RetentionDays));
            _enabledCheckBox.Checked = workingHistorian.Enabled;
            // Any mode other than exactly "remote" (case-sensitive) is shown as local.
            _modeCombo.SelectedItem = workingHistorian.Mode == "remote" ? "remote" : "local";

            // Load PostgreSQL settings if PostgreSQL is selected
            if (dbType == "PostgreSQL")
            {
                // These fields load only when the stored type is PostgreSQL. Otherwise the boxes
                // keep their construction defaults (localhost, 5432, historian, blank
                // credentials), which is what the user sees on switching to PostgreSQL. Null
                // strings also fall back to those defaults, and a port of zero or below becomes
                // 5432.
                _postgresHostTextBox.Text = workingHistorian.PostgresHost ?? "localhost";
                _postgresPortNumeric.Value = workingHistorian.PostgresPort > 0 ? workingHistorian.PostgresPort : 5432;
                _postgresDatabaseTextBox.Text = workingHistorian.PostgresDatabase ?? "historian";
                _postgresUsernameTextBox.Text = workingHistorian.PostgresUsername ?? string.Empty;
                _postgresPasswordTextBox.Text = workingHistorian.PostgresPassword ?? string.Empty;
            }

            // Remote and export fields load whatever the mode or enable flags say, so their values
            // survive an OK round trip even when unused.
            _remoteBaseUrlTextBox.Text = workingHistorian.RemoteService.BaseUrl;
            _remoteApiKeyTextBox.Text = workingHistorian.RemoteService.ApiKey;
            _remoteTimeoutMsNumeric.Value = Math.Max(_remoteTimeoutMsNumeric.Minimum, Math.Min(_remoteTimeoutMsNumeric.Maximum, workingHistorian.RemoteService.TimeoutMs));
            _remoteBatchSizeNumeric.Value = Math.Max(_remoteBatchSizeNumeric.Minimum, Math.Min(_remoteBatchSizeNumeric.Maximum, workingHistorian.RemoteService.BatchSize));
            _remoteFlushMsNumeric.Value = Math.Max(_remoteFlushMsNumeric.Minimum, Math.Min(_remoteFlushMsNumeric.Maximum, workingHistorian.RemoteService.FlushIntervalMs));
            _offlinePathTextBox.Text = workingHistorian.RemoteService.OfflineBuffer.Path;
            _offlineMaxMbNumeric.Value = Math.Max(_offlineMaxMbNumeric.Minimum, Math.Min(_offlineMaxMbNumeric.Maximum, workingHistorian.RemoteService.OfflineBuffer.MaxMB));

            _exportEnabledCheckBox.Checked = workingHistorian.Export.Enabled;
            _exportTargetUrlTextBox.Text = workingHistorian.Export.TargetUrl;
            _exportAuthTypeCombo.SelectedItem = workingHistorian.Export.Auth.Type;
            _exportHeaderNameTextBox.Text = workingHistorian.Export.Auth.HeaderName;
            _exportTokenTextBox.Text = workingHistorian.Export.Auth.Token;
            _exportBatchSizeNumeric.Value = Math.Max(_exportBatchSizeNumeric.Minimum, Math.Min(_exportBatchSizeNumeric.Maximum, workingHistorian.Export.BatchSize));
            _exportFlushMsNumeric.Value = Math.Max(_exportFlushMsNumeric.Minimum, Math.Min(_exportFlushMsNumeric.Maximum, workingHistorian.Export.FlushIntervalMs));
            _exportDeadLetterPathTextBox.Text = workingHistorian.Export.DeadLetterPath;

            // Covers the case where assigning SelectedItem did not change the index, e.g. SQLite
            // already at index 0, so no SelectedIndexChanged fired. Without this call the panel
            // would keep its initial visible state for SQLite.
            UpdatePostgresSettingsVisibility();
        }

        /// <summary>
        /// Builds a new Historian and copies each top-level property into it, with copies of its own
        /// of the remote service and export settings that OnOkClick edits in place, so the property
        /// assignments in OnOkClick never touch the caller's object. The caller sees the edits only
        /// through ResultHistorian. Call this before the dialog is shown, because OnDialogLoad
        /// reads _historian.
        /// </summary>
        public void SetHistorian(Historian.ClassIO.Historian? historian)
        {
            // A null argument clears _historian, and both handlers then fall back to a fresh
            // default. Tags is assigned directly rather than round-tripped through JSON, so the
            // copy and the caller's object hold the same Tags value. Any Historian property not
            // listed here takes its constructor default in the copy, and so also in
            // ResultHistorian.
            _historian = historian == null
                ? null
                : new Historian.ClassIO.Historian
                {
                    Tags = historian.Tags,
                    LoggingIntervalSeconds = historian.LoggingIntervalSeconds,
                    DatabaseType = historian.DatabaseType,
                    MaxStorageSizeMB = historian.MaxStorageSizeMB,
                    RetentionPolicy = historian.RetentionPolicy,
                    RetentionDays = historian.RetentionDays,
                    Enabled = historian.Enabled,
                    Mode = historian.Mode,
                    PostgresHost = historian.PostgresHost,
                    PostgresPort = historian.PostgresPort,
                    PostgresDatabase = historian.PostgresDatabase,
                    PostgresUsername = historian.PostgresUsername,
                    PostgresPassword = historian.PostgresPassword,
                    RemoteService = JsonConvert.DeserializeObject<Historian.ClassIO.RemoteServiceSettings>(JsonConvert.SerializeObject(historian.RemoteService))!,
                    Export = JsonConvert.DeserializeObject<Historian.ClassIO.ExportSettings>(JsonConvert.SerializeObject(historian.Export))!
                };
        }

        /// <summary>
        /// Edits the working copy in place. When SetHistorian got null, a new Historian is built
        /// here, so its unlisted properties keep constructor defaults. Text fields such as URLs,
        /// keys and paths are saved exactly as typed, including empty strings.
        /// </summary>
        private void OnOkClick(object? sender, EventArgs e)
        {
            // Apply the current dialog values to the working historian.
            var workingHistorian = _historian ?? new Historian.ClassIO.Historian();

            // The casts drop any fractional part toward zero. The control ranges keep every value
            // well inside int.
            workingHistorian.LoggingIntervalSeconds = (int)_loggingIntervalNumeric.Value;
            // SelectedItem is null only when nothing is selected. This fallback, and those for
            // database type and auth type, keep the saved strings non-null.
            workingHistorian.RetentionPolicy = _retentionPolicyCombo.SelectedItem?.ToString() ?? "Days";
            workingHistorian.RetentionDays = (int)_retentionDaysNumeric.Value;
            workingHistorian.MaxStorageSizeMB = (int)_maxStorageSizeNumeric.Value;
            workingHistorian.Enabled = _enabledCheckBox.Checked;
            // Same normalisation as in OnDialogLoad: anything not exactly "remote" is saved as
            // "local".
            workingHistorian.Mode = _modeCombo.SelectedItem?.ToString() == "remote" ? "remote" : "local";
            workingHistorian.DatabaseType = _databaseTypeCombo.SelectedItem?.ToString() ?? "SQLite";

            // Set PostgreSQL settings
            if (workingHistorian.DatabaseType == "PostgreSQL")
            {
                workingHistorian.PostgresHost = _postgresHostTextBox.Text;
                workingHistorian.PostgresPort = (int)_postgresPortNumeric.Value;
                workingHistorian.PostgresDatabase = _postgresDatabaseTextBox.Text;
                workingHistorian.PostgresUsername = _postgresUsernameTextBox.Text;
                workingHistorian.PostgresPassword = _postgresPasswordTextBox.Text;
            }
            else
            {
                // For any type other than PostgreSQL, the stored connection fields become null and
                // the port 5432, whatever the hidden text boxes still hold. Switching to SQLite
                // therefore drops saved PostgreSQL credentials.
                workingHistorian.PostgresHost = null;
                workingHistorian.PostgresPort = 5432;
                workingHistorian.PostgresDatabase = null;
                workingHistorian.PostgresUsername = null;
                workingHistorian.PostgresPassword = null;
            }

            // Written whatever the mode is, just as the export block below is written whether or
            // not its checkbox is ticked.
            workingHistorian.RemoteService.BaseUrl = _remoteBaseUrlTextBox.Text;
            workingHistorian.RemoteService.ApiKey = _remoteApiKeyTextBox.Text;
            workingHistorian.RemoteService.TimeoutMs = (int)_remoteTimeoutMsNumeric.Value;
            workingHistorian.RemoteService.BatchSize = (int)_remoteBatchSizeNumeric.Value;
            workingHistorian.RemoteService.FlushIntervalMs = (int)_remoteFlushMsNumeric.Value;
            workingHistorian.RemoteService.OfflineBuffer.Path = _offlinePathTextBox.Text;
            workingHistorian.RemoteService.OfflineBuffer.MaxMB = (int)_offlineMaxMbNumeric.Value;

            workingHistorian.Export.Enabled = _exportEnabledCheckBox.Checked;
            workingHistorian.Export.TargetUrl = _exportTargetUrlTextBox.Text;
            workingHistorian.Export.Auth.Type = _exportAuthTypeCombo.SelectedItem?.ToString() ?? "none";
            workingHistorian.Export.Auth.HeaderName = _exportHeaderNameTextBox.Text;
            workingHistorian.Export.Auth.Token = _exportTokenTextBox.Text;
            workingHistorian.Export.BatchSize = (int)_exportBatchSizeNumeric.Value;
            workingHistorian.Export.FlushIntervalMs = (int)_exportFlushMsNumeric.Value;
            workingHistorian.Export.DeadLetterPath = _exportDeadLetterPathTextBox.Text;

            // This is the working copy itself, not another copy. A later SetHistorian call
            // replaces _historian but leaves this reference pointing at the edited object.
            ResultHistorian = workingHistorian;
            // ShowDialog then returns DialogResult.OK to the caller, which is how it tells OK
            // apart from Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Shows the PostgreSQL fields only when the combo holds exactly "PostgreSQL", compared
        /// ordinally and so case-sensitively. Called from the combo's SelectedIndexChanged handler
        /// and again at the end of OnDialogLoad.
        /// </summary>
        private void UpdatePostgresSettingsVisibility()
        {
            // With no selection, ?. gives null, the comparison is false and the panel is hidden.
            var isPostgreSql = string.Equals(_databaseTypeCombo.SelectedItem?.ToString(), "PostgreSQL", StringComparison.Ordinal);
            _postgresSettingsPanel.Visible = isPostgreSql;
        }
    }
}
