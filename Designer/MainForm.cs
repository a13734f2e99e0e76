/*
 * The designer's main window. It opens one project and hosts every module in a tab: the API
 * gateway editors of each station and of its controllers, a POU editor for each controller, the
 * shared historian editor and the machine-learning panel. Each editor tab carries its tab tag, and
 * the editor is made from that tag. File > Save writes every modified editor back to the project.
 * Given a controller endpoint, it keeps a sync session with that controller and shows the session
 * state and the latest tag values in a status bar.
 */
using System.Drawing;
using System.Windows.Forms;
using Designer.Modules.Communication;
using Designer.Modules.Historian;
using Designer.Modules.MachineLearning;
using Designer.Modules.PouEditor;
using Designer.Modules.Project;
using Designer.Modules.Simulator;

namespace Designer
{
    public sealed class MainForm : Form
    {
        private readonly ProjectManager _projectManager;
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly SharedHistorianEditor _sharedHistorianEditor = new SharedHistorianEditor();

        /// <param name="controllerEndpoint">host:port of a controller to sync with, or null for none.</param>
        public MainForm(ProjectManager projectManager, string? controllerEndpoint = null)
        {
            _projectManager = projectManager;
            Text = "Designer - " + projectManager.ProjectFolder;
            Size = new Size(1100, 760);
            StartPosition = FormStartPosition.CenterScreen;

            var fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("&Save", null, (_, _) => SaveAll(), Keys.Control | Keys.S));
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (_, _) => Close()));
            var toolsMenu = new ToolStripMenuItem("&Tools");
            toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Historian settings...", null, (_, _) => EditHistorianSettings()));
            toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&OPC UA tag browser...", null, (_, _) => BrowseOpcUaTags()));
            var menu = new MenuStrip();
            menu.Items.Add(fileMenu);
            menu.Items.Add(toolsMenu);
            MainMenuStrip = menu;

            foreach (string station in projectManager.GetStationNames())
            {
                AddEditorTab($"{station} API gateway", new CommunicationEditorTabTag(station, CommunicationSectionKind.ApiGateway));
                foreach (string controller in projectManager.GetControllerNames(station))
                    AddEditorTab($"{controller} API gateway", new CommunicationEditorTabTag(station, CommunicationSectionKind.ApiGateway, controller));
            }
            foreach (string controller in GetAllControllerNames())
                AddEditorTab($"{controller} POU", new PouEditorTabTag(controller));

            _sharedHistorianEditor.SetSharedHistorianConfig(projectManager.GetSharedHistorianConfig());
            AddTab("Shared historian", _sharedHistorianEditor);
            AddTab("Machine learning", new Trainer());

            Controls.Add(_tabs);
            Controls.Add(menu);
            if (controllerEndpoint != null)
                SyncWithController(controllerEndpoint);
        }

        private void SyncWithController(string endpoint)
        {
            int colon = endpoint.LastIndexOf(':');
            string host = endpoint.Substring(0, colon);
            int port = int.Parse(endpoint.Substring(colon + 1));
            var controllerStatus = new ToolStripStatusLabel();
            var controllerValues = new SortedDictionary<string, int>();
            var statusStrip = new StatusStrip();
            statusStrip.Items.Add(controllerStatus);
            Controls.Add(statusStrip);

            var client = new ControllerSyncClient();
            string state = "";
            void ShowStatus() => controllerStatus.Text = $"Controller {endpoint}: {state}" +
                (controllerValues.Count > 0 ? "  |  " + string.Join(", ", controllerValues.Select(v => $"{v.Key}={v.Value}")) : "");
            // The client raises its events on its own threads.
            void OnUiThread(Action action)
            {
                if (IsHandleCreated && !IsDisposed)
                    BeginInvoke(action);
            }
            client.StateChanged += (newState, message) => OnUiThread(() =>
            {
                state = message == null ? newState.ToString() : $"{newState} ({message})";
                ShowStatus();
            });
            client.ValuesUpdated += values => OnUiThread(() =>
            {
                foreach (var value in values)
                    controllerValues[value.Tag] = value.Value;
                ShowStatus();
            });
            Shown += async (_, _) => await client.ConnectAsync(host, port, bidirectional: true);
            FormClosing += (_, _) => client.Dispose();
        }

        /// <summary>
        /// Mono's Windows Forms doesn't pass shortcut keys on to the menu, so the form takes Ctrl+S
        /// itself before any control sees it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData != (Keys.Control | Keys.S))
                return base.ProcessCmdKey(ref msg, keyData);
            SaveAll();
            return true;
        }

        private IEnumerable<string> GetAllControllerNames() =>
            _projectManager.GetStationNames().SelectMany(_projectManager.GetControllerNames);

        private void AddEditorTab(string title, object tabTag)
        {
            var page = AddTab(title, CreateEditor(tabTag));
            page.Tag = tabTag;
        }

        private TabPage AddTab(string title, Control editor)
        {
            editor.Dock = DockStyle.Fill;
            var page = new TabPage(title);
            page.Controls.Add(editor);
            _tabs.TabPages.Add(page);
            return page;
        }

        private Control CreateEditor(object tabTag)
        {
            if (tabTag is PouEditorTabTag pouTag)
            {
                var pouEditor = new PouEditorControl();
                pouEditor.SetProjectContext(_projectManager, pouTag.ControllerName);
                return pouEditor;
            }

            var communicationTag = (CommunicationEditorTabTag)tabTag;
            var apiEditor = new ApiGatewayEditor();
            apiEditor.SetProjectManager(_projectManager);
            apiEditor.SetScadaName(communicationTag.ScadaName);
            apiEditor.SetControllerName(communicationTag.ControllerName);
            apiEditor.LoadFromProject();
            return apiEditor;
        }

        private void SaveAll()
        {
            var failed = new List<string>();
            foreach (TabPage page in _tabs.TabPages)
            {
                bool saved = true;
                switch (page.Controls[0])
                {
                    case ApiGatewayEditor api when api.IsModified:
                        saved = api.SaveToProject();
                        if (saved)
                            api.ResetModified();
                        break;
                    case PouEditorControl pou when pou.IsModified:
                        // SavePou clears its own modified flag once the document is written.
                        saved = pou.SavePou();
                        break;
                    case SharedHistorianEditor shared when shared.IsModified:
                        saved = _projectManager.SaveSharedHistorianConfig(shared.GetSharedHistorianConfig()!);
                        if (saved)
                            shared.ResetModified();
                        break;
                }
                if (!saved)
                    failed.Add(page.Text);
            }
            if (failed.Count > 0)
                MessageBox.Show(this, "Could not save:\n" + string.Join("\n", failed), "Save", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void EditHistorianSettings()
        {
            using var dialog = new HistorianSettingsDialog();
            dialog.SetHistorian(_projectManager.GetHistorian());
            if (dialog.ShowDialog(this) == DialogResult.OK && dialog.ResultHistorian != null &&
                !_projectManager.SaveHistorian(dialog.ResultHistorian))
                MessageBox.Show(this, "Could not save the historian settings.", "Historian", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void BrowseOpcUaTags()
        {
            var items = GetAllControllerNames()
                .SelectMany(_projectManager.GetControllerTagTables)
                .SelectMany(table => table.GetTags().Select(tag => new OpcUaTagBrowserDialog.TagItem
                {
                    TagName = tag.Name,
                    NodeId = $"ns=2;s={table.Name}.{tag.Name}",
                    DisplayName = tag.Name
                }));
            using var dialog = new OpcUaTagBrowserDialog(items);
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            var chosen = dialog.GetSelectedTags();
            string mode = dialog.ReplaceExistingMappings ? "replacing existing mappings" : "keeping existing mappings";
            MessageBox.Show(this, $"{chosen.Count} tag(s) chosen, {mode}:\n" + string.Join("\n", chosen.Select(t => $"{t.TagName}  ({t.NodeId})")),
                "OPC UA Tag Browser", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
