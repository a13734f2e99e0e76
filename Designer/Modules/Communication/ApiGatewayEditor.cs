/*
 * A WinForms panel that edits REST API and WebSocket gateway settings, reading and writing them
 * through a ProjectManager for either a controller or a SCADA name. Callers supply the manager and
 * names through the setters, then call LoadFromProject, which hands a config to SetConfig to fill
 * the controls. User edits set IsModified through MarkModified. GetConfig turns the controls back
 * into a config object, and SaveToProject stores it using the same controller-then-SCADA order as
 * loading.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Designer.Modules.Project;

namespace Designer.Modules.Communication;

public class ApiGatewayEditor : UserControl
{
        /// <summary>
        /// Stays null until SetProjectManager is called; while it is null, loading shows defaults
        /// and saving returns false.
        /// </summary>
        private ProjectManager? _projectManager;
        private string? _scadaName;
        /// <summary>
        /// When non-empty, this takes precedence over _scadaName in both LoadFromProject and
        /// SaveToProject.
        /// </summary>
        private string? _controllerName;
        private bool _isModified;
        /// <summary>
        /// True only inside SetConfig, so change events raised by filling the controls in code are
        /// not counted as user edits.
        /// </summary>
        private bool _suppressModified;
        
        private CheckBox _chkRest = null!;
        private TextBox _txtListenUrl = null!;
        private TextBox _txtApiKey = null!;
        private CheckBox _chkCors = null!;
        private CheckBox _chkWs = null!;
        private TextBox _txtWsPath = null!;
        
        public bool IsModified => _isModified;
        
        public ApiGatewayEditor()
        {
            BuildUi();
        }
        
        private void BuildUi()
        {
            Dock = DockStyle.Fill;
            Padding = new Padding(10);
            // Row index shared by AddRow and the header and checkbox additions below; each
            // addition advances it, otherwise two controls would land in the same row.
            int row = 0;
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            // The fixed 140-pixel first column holds the labels, and the editors fill the
            // remaining width.
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // Places the label in column 0 and the editor in column 1 of the current row, then
            // moves to the next row.
            void AddRow(string label, Control editor)
            {
                layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
                layout.Controls.Add(editor, 1, row);
                row++;
            }
            
            var restHeader = new Label
            {
                Text = "REST API",
                Font = new Font(Font, FontStyle.Bold),
                AutoSize = true,
                Margin = new Padding(0, 0, 0, 4)
            };
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            // Spanning both columns lets the header sit above the label and editor columns instead
            // of inside the label column.
            layout.SetColumnSpan(restHeader, 2);
            layout.Controls.Add(restHeader, 0, row++);
            
            _chkRest = new CheckBox { Text = "Enable REST API", AutoSize = true };
            _chkRest.CheckedChanged += (_, _) => MarkModified();
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.SetColumnSpan(_chkRest, 2);
            layout.Controls.Add(_chkRest, 0, row++);
            
            _txtListenUrl = new TextBox { Dock = DockStyle.Fill };
            _txtListenUrl.TextChanged += (_, _) => MarkModified();
            AddRow("Listen URL", _txtListenUrl);
            
            // Masks the typed key on screen.
            _txtApiKey = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };
            _txtApiKey.TextChanged += (_, _) => MarkModified();
            AddRow("API key (optional)", _txtApiKey);
            
            _chkCors = new CheckBox { Text = "Enable CORS", AutoSize = true };
            _chkCors.CheckedChanged += (_, _) => MarkModified();
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.SetColumnSpan(_chkCors, 2);
            layout.Controls.Add(_chkCors, 0, row++);
            
            var wsHeader = new Label
            {
                Text = "WebSocket",
                Font = new Font(Font, FontStyle.Bold),
                AutoSize = true,
                Margin = new Padding(0, 12, 0, 4)
            };
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.SetColumnSpan(wsHeader, 2);
            layout.Controls.Add(wsHeader, 0, row++);
            
            _chkWs = new CheckBox { Text = "Enable WebSocket", AutoSize = true };
            _chkWs.CheckedChanged += (_, _) => MarkModified();
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.SetColumnSpan(_chkWs, 2);
            layout.Controls.Add(_chkWs, 0, row++);
            
            _txtWsPath = new TextBox { Dock = DockStyle.Fill };
            _txtWsPath.TextChanged += (_, _) => MarkModified();
            AddRow("Path", _txtWsPath);
            
            Controls.Add(layout);
        }
        
        public void SetProjectManager(ProjectManager manager)
        {
            _projectManager = manager;
        }
        
        public void SetScadaName(string name)
        {
            _scadaName = name;
        }
        
        public void SetControllerName(string? name)
        {
            _controllerName = name;
        }
        
        /// <summary>
        /// Order of checks: with no manager, defaults are used; a non-empty controller name loads
        /// that controller's config; otherwise an empty SCADA name gives defaults, and a non-empty
        /// one loads the SCADA config. For example, if both controller "C1" and SCADA "S" are set,
        /// C1's config is loaded.
        /// </summary>
        public void LoadFromProject()
        {
            if (_projectManager == null)
            {
                SetConfig(new ApiGatewayConfig());
                return;
            }
            
            if (!string.IsNullOrEmpty(_controllerName))
            {
                SetConfig(_projectManager.GetControllerApiGatewayConfig(_controllerName));
                return;
            }
            
            if (string.IsNullOrEmpty(_scadaName))
            {
                SetConfig(new ApiGatewayConfig());
                return;
            }
            
            SetConfig(_projectManager.GetApiGatewayConfig(_scadaName));
        }
        
        private void MarkModified()
        {
            if (!_suppressModified)
                _isModified = true;
        }
        
        /// <summary>
        /// Setting Checked and Text fires the handlers that call MarkModified, so suppression wraps
        /// the assignments, and the flag is cleared afterwards so freshly loaded values count as
        /// unmodified.
        /// </summary>
        public void SetConfig(ApiGatewayConfig config)
        {
            _suppressModified = true;
            _chkRest.Checked = config.RestEnabled;
            _txtListenUrl.Text = config.RestListenUrl;
            _txtApiKey.Text = config.RestApiKey;
            _chkCors.Checked = config.RestEnableCors;
            _chkWs.Checked = config.WebSocketEnabled;
            _txtWsPath.Text = config.WebSocketPath;
            _suppressModified = false;
            _isModified = false;
        }
        
        /// <summary>
        /// The listen URL and WebSocket path are trimmed, but the API key is kept exactly as typed.
        /// A blank or whitespace-only path becomes "/ws", so "  " gives "/ws" and " /live " gives
        /// "/live".
        /// </summary>
        public ApiGatewayConfig GetConfig()
        {
            return new ApiGatewayConfig
            {
                RestEnabled = _chkRest.Checked,
                RestListenUrl = _txtListenUrl.Text.Trim(),
                RestApiKey = _txtApiKey.Text,
                RestEnableCors = _chkCors.Checked,
                WebSocketEnabled = _chkWs.Checked,
                WebSocketPath = string.IsNullOrWhiteSpace(_txtWsPath.Text) ? "/ws" : _txtWsPath.Text.Trim()
            };
        }
        
        /// <summary>
        /// Returns false when there is no manager, or when neither a controller nor a SCADA name is
        /// set; otherwise it returns the project manager's save result. It does not clear
        /// IsModified, so callers use ResetModified for that.
        /// </summary>
        public bool SaveToProject()
        {
            if (_projectManager == null)
                return false;
            
            if (!string.IsNullOrEmpty(_controllerName))
                return _projectManager.SaveControllerApiGatewayConfig(_controllerName, GetConfig());
            
            if (string.IsNullOrEmpty(_scadaName))
                return false;
            
            return _projectManager.SaveApiGatewayConfig(_scadaName, GetConfig());
        }
        
        /// <summary>
        /// Clears the edit flag without changing any control values.
        /// </summary>
        public void ResetModified()
        {
            _isModified = false;
        }
    }
