/*
 * Runs the model-preparation panel: it loads model plugins from a folder, keeps a list of model
 * configurations, edits one of them on the Configure tab, runs training with a live log and runs
 * single predictions. _modelInstances maps each plugin's Name to its instance, and every config's
 * ModelKindId is resolved against it, so a folder must be loaded before configs can train or be
 * added. Each models-grid row's Tag points at its entry in _modelConfigs. The Configure tab edits
 * a clone held in _configuratorModel, and Apply copies that clone back into the list. Training and
 * prediction pick a model by trying, in order, the configurator model, the selected grid row and
 * then the cmbModel selection, and they call _trainer.SelectModel just before running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Designer.Modules.MachineLearning.Models;
using ML.SDK.Models;

namespace Designer.Modules.MachineLearning
{
    public partial class Trainer : UserControl
    {
        /// <summary>
        /// Set while a training run is awaited so that a second Run click returns at once; the
        /// finally block in BtnRun_Click clears it whether the run ends normally or throws.
        /// </summary>
        private bool _trainingRunning;
        /// <summary>
        /// Shared by training and prediction. Every path calls SelectModel on it right before
        /// RunTrainingAsync or RunPredictionAsync, so the active model is always whichever path
        /// last selected one.
        /// </summary>
        private readonly ModelTrainer _trainer = new ModelTrainer();
        /// <summary>
        /// Keyed by each loaded plugin's Name with the default comparer, so TryGetValue with a
        /// config's ModelKindId only matches when the case is exact.
        /// </summary>
        private readonly Dictionary<string, IModel> _modelInstances = new Dictionary<string, IModel>();
        /// <summary>
        /// Backing list for dgvModels. RefreshModelsGrid adds rows in list order, so a row index
        /// equals the list index right after a refresh, and Configurator_ApplyClicked relies on
        /// this to reselect the row.
        /// </summary>
        private readonly List<MLModelConfig> _modelConfigs = new List<MLModelConfig>();
        /// <summary>
        /// Kinds derived from the loaded plugins. The list is empty until a folder loads, and
        /// BtnAddModel refuses to add a config while it is empty.
        /// </summary>
        private IReadOnlyList<ModelKind> _kinds = Array.Empty<ModelKind>();
        /// <summary>
        /// Working copy shown on the Configure tab. It is a clone rather than the list entry, so
        /// edits reach _modelConfigs only through Apply. It is null only until
        /// EnsureConfiguratorModel or a selection assigns one.
        /// </summary>
        private MLModelConfig? _configuratorModel;
        /// <summary>
        /// The kind list the configurator filters by category and type. It is reassigned from
        /// _kinds on every folder load.
        /// </summary>
        private IReadOnlyList<ModelKind> _configuratorKinds = Array.Empty<ModelKind>();
        /// <summary>
        /// Base folder used to turn a bare training-data file name into a full path, in
        /// GetConfigCsvPath and ValidateAndCollectConfig.
        /// </summary>
        private string _configuratorTrainedDataFolder = "";
        /// <summary>
        /// Kept parallel to configTemplateCombo.Items. Index 0 holds null for the "(none)" entry,
        /// so a combo index maps straight to a template, or to null for no template.
        /// </summary>
        private readonly List<MLTemplate> _configuratorTemplateList = new List<MLTemplate>();
        public Trainer()
        {
            InitializeComponent();
        }

        private void Trainer_Load(object? sender, EventArgs e)
        {
            // Restores the previously used model folder; the auto-load at the end of this method
            // then reads it.
            txtModelFolder.Text = MLPaths.GetLastModelFolder();
            _configuratorTrainedDataFolder = MLPaths.TrainedDataFolder;
            // At this point _kinds has not yet been filled by a folder load, so the category combo
            // holds only "All" until LoadModelsFromFolder rebuilds it.
            _configuratorKinds = _kinds;
            cmbModelsList.DisplayMember = nameof(ModelKind.DisplayName);
            configCategoryCombo.Items.Clear();
            configCategoryCombo.Items.Add("All");
            foreach (string c in ModelKindCatalog.GetCategories(_configuratorKinds))
                configCategoryCombo.Items.Add(c);
            // The SelectedIndexChanged handler is attached only further down, so setting index 0
            // here raises nothing, and the kind list must be filled by the explicit call that
            // follows.
            configCategoryCombo.SelectedIndex = 0;
            RefreshConfigModelTypeList();
            EventHandler keepModelFolderButtonsClear = (_, _) =>
            {
                // Space kept right of the text box for two buttons and three 8-pixel gaps. With a
                // client width of 707, Left 98 and buttons 107 and 118 wide, reserved is 249 and
                // 707 − 98 − 249 = 360, which the clamp limits to 240; a narrow panel never takes
                // it below 120.
                int reserved = 8 + btnBrowseModelFolder.Width + 8 + btnLoadModels.Width + 8;
                txtModelFolder.Width = Math.Max(120, Math.Min(240, panelModelFolder.ClientSize.Width - txtModelFolder.Left - reserved));
            };
            panelModelFolder.Resize += keepModelFolderButtonsClear;
            keepModelFolderButtonsClear(panelModelFolder, EventArgs.Empty);
            configCategoryCombo.SelectedIndexChanged += (_, _) => RefreshConfigModelTypeList();
            configModelTypeCombo.SelectedIndexChanged += (_, _) =>
            {
                RefreshConfigModelsList();
            };
            // Picking a kind stamps its Id, ModelType and DisplayName onto the configurator model,
            // creating one through EnsureConfiguratorModel if none exists. It then rebuilds all
            // four config tabs, because their rows come from the chosen kind's schemas.
            cmbModelsList.SelectedIndexChanged += (_, _) =>
            {
                if (cmbModelsList.SelectedItem is ModelKind kind)
                {
                    var model = EnsureConfiguratorModel();
                    model.ModelKindId = kind.Id;
                    model.ModelType = kind.ModelType;
                    model.Name = kind.DisplayName;
                    ModelDescriptionRichTextBox.Text = kind.Description ?? "";
                }
                RefreshConfigInputsTab();
                RefreshConfigOutputsTab();
                RefreshConfigParametersTab();
                RefreshConfigHyperParametersTab();
            };
            configSelectTrainedDataButton.Click += OnConfigSelectTrainedData;
            btnValidationSelectTrainedModel.Click += OnValidationSelectTrainedModel;
            // The inputs and outputs grids are rebuilt whenever their tab is shown, so the CSV
            // header list is re-read from disk each time.
            configTabControl.SelectedIndexChanged += (_, _) =>
            {
                if (configTabControl.SelectedTab == configTabInputs)
                    RefreshConfigInputsTab();
                else if (configTabControl.SelectedTab == configTabOutputs)
                    RefreshConfigOutputsTab();
            };
            configLoadTemplateButton.Click += OnConfigLoadTemplate;
            configSaveAsTemplateButton.Click += OnConfigSaveAsTemplate;
            configHyperParamLoadButton.Click += (_, _) => { };
            configHyperParamSaveButton.Click += (_, _) => { };
            // Validation inputs are rebuilt each time the tab is opened, so they follow the model
            // currently selected in the grid or in cmbModel.
            mainTabControl.SelectedIndexChanged += (_, _) =>
            {
                if (mainTabControl.SelectedTab == tabValidation)
                    RefreshValidationInputs();
            };
            // The grid is filled before syncing so that SyncConfiguratorToSelection sees the
            // current rows; with no folder loaded yet it shows no configs.
            RefreshModelsGrid();
            UpdateModelLoadState();
            SyncConfiguratorToSelection();

            // Loads automatically only when the remembered folder still exists, which avoids the
            // "Folder not found" message box on startup.
            if (!string.IsNullOrWhiteSpace(txtModelFolder.Text) && Directory.Exists(txtModelFolder.Text))
                LoadModelsFromFolder(txtModelFolder.Text);
        }

        /// <summary>
        /// Replaces all loaded plugins with those found in the folder, then rebuilds everything
        /// that depends on them: the cmbModel list, the kind catalog, the config list, the models
        /// grid and the configurator combos. Blank or missing folders only show a message and leave
        /// the current state unchanged.
        /// </summary>
        private void LoadModelsFromFolder(string? directory)
        {
            if (string.IsNullOrWhiteSpace(directory))
            {
                MessageBox.Show("Select a folder that contains model DLLs (e.g. ML.Models.*.dll).", "No folder", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!Directory.Exists(directory))
            {
                MessageBox.Show($"Folder not found: {directory}", "Invalid folder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // If two plugins share a Name, the dictionary keeps the last one while cmbModel lists
            // the name twice.
            var models = _trainer.LoadModelsFromDirectory(directory);
            _modelInstances.Clear();
            cmbModel.Items.Clear();
            foreach (var m in models)
            {
                _modelInstances[m.Name] = m;
                cmbModel.Items.Add(m.Name);
            }
            // The kind catalog is built from the same plugin list, so kinds and instances always
            // come from one load.
            _kinds = ModelKindCatalog.GetKindsFromLoadedModels(models).ToList();
            if (models.Count == 0)
                MessageBox.Show("No model DLLs found in:\n" + directory + "\n\nEnsure the folder contains DLLs whose names start with \"ML.Models.\" (e.g. ML.Models.RUL.dll).", "No models found", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
            {
                // The folder is remembered only when at least one model was found, so an empty
                // folder never replaces a good remembered path.
                MLPaths.SetLastModelFolder(directory);
                // Selecting the first entry raises CmbModel_SelectedIndexChanged, which selects
                // that model in the trainer and fills the Training tab's parameter grid.
                if (cmbModel.Items.Count > 0 && cmbModel.SelectedIndex < 0)
                    cmbModel.SelectedIndex = 0;
            }
            var loadedModelKinds = new HashSet<string>(_modelInstances.Keys, StringComparer.OrdinalIgnoreCase);
            // Drops every config whose ModelKindId is blank or matches no loaded plugin name,
            // ignoring case. For example, a config loaded from JSON for kind "RUL" disappears if
            // the new folder has no "RUL" plugin.
            _modelConfigs.RemoveAll(c =>
                string.IsNullOrWhiteSpace(c.ModelKindId) ||
                !loadedModelKinds.Contains(c.ModelKindId));
            RefreshModelsGrid();
            // This repeats the category and kind combo setup from Trainer_Load, now that the
            // loaded kinds exist.
            _configuratorKinds = _kinds;
            _configuratorTrainedDataFolder = MLPaths.TrainedDataFolder;
            configCategoryCombo.Items.Clear();
            configCategoryCombo.Items.Add("All");
            foreach (string c in ModelKindCatalog.GetCategories(_configuratorKinds))
                configCategoryCombo.Items.Add(c);
            configCategoryCombo.SelectedIndex = 0;
            RefreshConfigModelTypeList();
            UpdateModelLoadState();
            // Runs last so the configurator clones the selected row from the rebuilt grid, or
            // clears when no row is selected.
            SyncConfiguratorToSelection();
        }

        private void SyncConfiguratorToSelection()
        {
            // With no selected row, or a row without a config Tag, the configurator is cleared
            // instead of keeping a stale copy.
            if (dgvModels.SelectedRows.Count == 0 ||
                dgvModels.SelectedRows[0].Tag is not MLModelConfig selected)
            {
                SetConfiguratorModel(null);
                return;
            }
            SetConfiguratorModel(selected);
        }

        private void SetConfiguratorModel(MLModelConfig? model)
        {
            // A clone is stored so that editing on the Configure tab cannot change the list entry
            // before Apply; OnConfiguratorLoad then rebuilds every config tab from it.
            _configuratorModel = model is null ? null : CloneConfiguratorModel(model);
            OnConfiguratorLoad();
        }

        private void UpdateModelLoadState()
        {
            // The Training tab's model combo is usable only after a folder has produced at least
            // one plugin.
            bool hasModels = _modelInstances.Count > 0;
            cmbModel.Enabled = hasModels;
            lblDescription.Text = hasModels ? "" : "Load models from a folder to get started.";
        }

        private void RefreshModelsGrid()
        {
            // The grid is rebuilt from scratch, so any row selection is lost and callers that need
            // one must reselect it.
            dgvModels.Rows.Clear();
            foreach (var c in _modelConfigs)
            {
                // Every row-based handler reads the config back through this Tag, so the row and
                // the list entry are the same object. It is set before the row is added, because
                // adding the first row selects it and the selection handlers read the Tag.
                var newRow = new DataGridViewRow { Tag = c };
                newRow.CreateCells(dgvModels);
                var row = dgvModels.Rows[dgvModels.Rows.Add(newRow)];
                row.Cells[0].Value = c.Name;
                row.Cells[1].Value = c.ModelKindId;
                // Only the file name is shown, while the config keeps the full path.
                row.Cells[2].Value = string.IsNullOrEmpty(c.TrainedDataPath) ? "" : Path.GetFileName(c.TrainedDataPath);
                // Mapped inputs show their CSV column names, including blanks for unmapped inputs;
                // configs without a schema mapping show their raw InputDataSources list instead.
                row.Cells[3].Value = c.InputMapping.Count > 0
                    ? string.Join(", ", c.InputMapping.Select(x => x.DataSourceName))
                    : string.Join(", ", c.InputDataSources);
                row.Cells[4].Value = c.OutputDataSource;
                row.Cells[5].Value = c.Enabled;
            }
        }

        private void DgvModels_DoubleClick(object? sender, EventArgs e)
        {
            // Double-clicking only switches tabs; the configurator already holds the row's clone
            // from SelectionChanged.
            mainTabControl.SelectedTab = tabConfigure;
        }

        private void DgvModels_SelectionChanged(object? sender, EventArgs e)
        {
            // Syncs the configurator first, so the Configure tab follows the row even when the
            // lookups below return early.
            SyncConfiguratorToSelection();

            if (dgvModels.SelectedRows.Count == 0) return;
            var row = dgvModels.SelectedRows[0];
            if (row.Tag is not MLModelConfig cfg) return;
            string? kind = cfg.ModelKindId;
            for (int i = 0; i < cmbModel.Items.Count; i++)
            {
                // Matches the row's kind to a cmbModel entry ignoring case. Setting SelectedIndex
                // raises CmbModel_SelectedIndexChanged, which selects the model in the trainer and
                // fills the parameter grid.
                if (string.Equals(cmbModel.Items[i]?.ToString(), kind, StringComparison.OrdinalIgnoreCase))
                {
                    cmbModel.SelectedIndex = i;
                    break;
                }
            }
            // This lookup is exact-case, so a kind that matched the combo only by ignoring case
            // still leaves the description and parameters untouched here.
            if (_modelInstances.TryGetValue(kind, out var model))
            {
                lblDescription.Text = model.Description;
                FillParametersFromConfig(cfg);
            }
        }

        /// <summary>
        /// Fills the Training tab's grid with one row per plugin parameter, taking values from the
        /// config where it has them. Parameters and HyperParameters are merged into one
        /// case-insensitive map, and HyperParameters win on a clashing key. For example, plugin
        /// "Epochs" with a default of "10" and a config holding "epochs" = 50 gives a row value of
        /// "50".
        /// </summary>
        private void FillParametersFromConfig(MLModelConfig cfg)
        {
            dgvParameters.Rows.Clear();
            var values = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            foreach (var kv in cfg.Parameters)
                values[kv.Key] = kv.Value;
            foreach (var kv in cfg.HyperParameters)
                values[kv.Key] = kv.Value;
            if (_modelInstances.TryGetValue(cfg.ModelKindId, out var model) && model.Parameters != null)
            {
                foreach (var p in model.Parameters)
                {
                    var idx = dgvParameters.Rows.Add();
                    dgvParameters.Rows[idx].Cells["colParamName"].Value = p.Name;
                    // A key stored with a null value falls back to the plugin's own default
                    // instead of showing an empty cell.
                    dgvParameters.Rows[idx].Cells["colParamValue"].Value = values.TryGetValue(p.Name, out var v) ? (v?.ToString() ?? p.Value) : p.Value;
                    dgvParameters.Rows[idx].Cells["colParamType"].Value = p.Type;
                    dgvParameters.Rows[idx].Cells["colParamDescription"].Value = p.Description;
                }
            }
        }

        /// <summary>
        /// Makes the chosen plugin the trainer's model. If a grid row is selected, the grid is
        /// filled from that row's config, which uses the row's own kind rather than the combo's;
        /// otherwise it shows the plugin's defaults.
        /// </summary>
        private void CmbModel_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (cmbModel.SelectedItem == null) return;
            string? name = cmbModel.SelectedItem.ToString();
            if (string.IsNullOrEmpty(name) || !_modelInstances.TryGetValue(name, out var model)) return;
            _trainer.SelectModel(model);
            lblDescription.Text = model.Description;
            if (dgvModels.SelectedRows.Count > 0)
            {
                var tag = dgvModels.SelectedRows[0].Tag;
                if (tag is MLModelConfig cfg)
                {
                    FillParametersFromConfig(cfg);
                    return;
                }
            }
            FillParametersGrid(model);
        }

        /// <summary>
        /// Shows the plugin's default parameter values, with no config involved.
        /// </summary>
        private void FillParametersGrid(IModel model)
        {
            dgvParameters.Rows.Clear();
            if (model.Parameters == null) return;
            foreach (var p in model.Parameters)
            {
                var idx = dgvParameters.Rows.Add();
                dgvParameters.Rows[idx].Cells["colParamName"].Value = p.Name;
                dgvParameters.Rows[idx].Cells["colParamValue"].Value = p.Value;
                dgvParameters.Rows[idx].Cells["colParamType"].Value = p.Type;
                dgvParameters.Rows[idx].Cells["colParamDescription"].Value = p.Description;
            }
        }

        /// <summary>
        /// Reads the Training tab's parameter grid into a case-insensitive dictionary and converts
        /// values by the type text. A type containing "Int32" makes "12" become int 12; one
        /// containing "Double" makes "0.5" become a double. Text that fails to parse stays a
        /// string, and a null cell becomes an empty string.
        /// </summary>
        private Dictionary<string, object>? GetParametersFromGrid()
        {
            var dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DataGridViewRow row in dgvParameters.Rows)
            {
                if (row.IsNewRow) continue;
                string? key = row.Cells["colParamName"].Value?.ToString();
                if (string.IsNullOrEmpty(key)) continue;
                object? val = row.Cells["colParamValue"].Value;
                string type = row.Cells["colParamType"].Value?.ToString() ?? "string";
                if (val != null)
                {
                    if (type.Contains("Int32", StringComparison.OrdinalIgnoreCase) && int.TryParse(val.ToString(), out var i))
                        val = i;
                    else if ((type.Contains("Double", StringComparison.OrdinalIgnoreCase) || type == "double") && double.TryParse(val.ToString(), out var d))
                        val = d;
                }
                dict[key] = val ?? string.Empty;
            }
            // Added after the grid rows, so it always overrides any grid row of the same name.
            dict["TrainedModelSaveFolder"] = MLPaths.TrainedModelSaveFolder;
            return dict;
        }

        private void BtnAddModel_Click(object? sender, EventArgs e)
        {
            if (_kinds.Count == 0)
            {
                MessageBox.Show("Load models from a folder first (Models tab → Load models).", "No models loaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The new config uses the kind currently shown in cmbModelsList, or else the first
            // loaded kind; it gets default values only.
            var newConfig = CreateDefaultConfigForKind(GetSelectedConfiguredKind() ?? _kinds[0]);
            _modelConfigs.Add(newConfig);
            RefreshModelsGrid();
            // ClearSelection raises SelectionChanged, which clears the configurator; selecting the
            // last row then clones the new config into it.
            dgvModels.ClearSelection();
            if (dgvModels.Rows.Count > 0)
                dgvModels.Rows[^1].Selected = true;
            // Sets the configurator explicitly, so it holds the new config even if selecting the
            // row raised no event.
            SetConfiguratorModel(newConfig);
            mainTabControl.SelectedTab = tabConfigure;
        }

        private void BtnConfigure_Click(object? sender, EventArgs e)
        {
            // Only switches tabs; the row check gives the user a message instead of an empty
            // configurator.
            if (dgvModels.SelectedRows.Count == 0 ||
                dgvModels.SelectedRows[0].Tag is not MLModelConfig)
            {
                MessageBox.Show("Select a model row first.", "ML", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            mainTabControl.SelectedTab = tabConfigure;
        }

        private void Configurator_ApplyClicked(object? sender, EventArgs e)
        {
            // Writes every config tab's grid into _configuratorModel. It always returns true.
            if (!ValidateAndCollectConfig())
                return;
            if (_configuratorModel == null)
                return;
            // With no selected row the collected edits stay only in _configuratorModel and no list
            // entry changes.
            if (dgvModels.SelectedRows.Count == 0 ||
                dgvModels.SelectedRows[0].Tag is not MLModelConfig selected)
                return;

            // Finds the list entry the selected row's Tag points to; if it was removed meanwhile,
            // the edits are dropped.
            int index = _modelConfigs.IndexOf(selected);
            if (index < 0)
                return;

            // Stores a fresh clone so the list entry and the working copy never share collections.
            _modelConfigs[index] = CloneConfiguratorModel(_configuratorModel);
            RefreshModelsGrid();
            // Reselects the same position after the rebuild. This raises SelectionChanged, which
            // clones the stored entry back into the configurator.
            if (dgvModels.Rows.Count > index)
                dgvModels.Rows[index].Selected = true;
        }

        private void BtnRemoveModel_Click(object? sender, EventArgs e)
        {
            if (dgvModels.SelectedRows.Count == 0 || dgvModels.SelectedRows[0].Tag is not MLModelConfig c) return;
            // Only the in-memory list changes; no file is touched.
            _modelConfigs.Remove(c);
            RefreshModelsGrid();
        }

        private void BtnBrowseModelFolder_Click(object? sender, EventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.Description = "Select folder containing model DLLs (ML.Models.*.dll)";
                fbd.UseDescriptionForTitle = true;
                if (!string.IsNullOrEmpty(txtModelFolder.Text) && Directory.Exists(txtModelFolder.Text))
                    fbd.InitialDirectory = txtModelFolder.Text;
                // Only updates the text box; the user still has to click Load models for the
                // folder to be read.
                if (fbd.ShowDialog(this) == DialogResult.OK && !string.IsNullOrEmpty(fbd.SelectedPath))
                    txtModelFolder.Text = fbd.SelectedPath;
            }
        }

        private void BtnLoadModels_Click(object? sender, EventArgs e)
        {
            // Trimmed before loading, so a path with stray spaces still passes the
            // Directory.Exists check.
            LoadModelsFromFolder(txtModelFolder.Text.Trim());
        }

        private void BtnRefreshModels_Click(object? sender, EventArgs e)
        {
            LoadModelsFromFolder(txtModelFolder.Text.Trim());
        }

        /// <summary>
        /// Builds one validation row per plugin input, with an empty value for the user to fill.
        /// The model comes from the selected row's kind, or else from cmbModel, and if neither
        /// resolves the grid stays empty.
        /// </summary>
        private void RefreshValidationInputs()
        {
            dgvValidationInputs.Rows.Clear();
            IModel? model = null;
            MLModelConfig? config = null;
            if (dgvModels.SelectedRows.Count > 0 && dgvModels.SelectedRows[0].Tag is MLModelConfig c)
            {
                config = c;
                if (_modelInstances.TryGetValue(c.ModelKindId, out var m))
                    model = m;
            }
            if (model == null && cmbModel.SelectedItem != null && _modelInstances.TryGetValue(cmbModel.SelectedItem.ToString() ?? "", out var m2))
                model = m2;

            if (model?.InputMappings != null)
            {
                foreach (var im in model.InputMappings)
                    dgvValidationInputs.Rows.Add(im.InputName, "");
            }
            // Fills the model path from the config's TrainedDataPath only when the box is empty,
            // so a file the user picked is never overwritten, and only when that path is a trained
            // model rather than training data such as a CSV.
            if (string.IsNullOrWhiteSpace(txtValidationTrainedModelPath.Text) && IsTrainedModelFile(config?.TrainedDataPath))
                txtValidationTrainedModelPath.Text = config!.TrainedDataPath;
        }

        /// <summary>True for the trained model files that Select... offers (.zip, .mlnet).</summary>
        private static bool IsTrainedModelFile(string? path) =>
            path != null && (path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".mlnet", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Gathers typed inputs from the validation grid, resolves a trained model file and shows
        /// the prediction or the error text. Being async void, it handles its own exceptions so
        /// none escape to the UI thread, and the button is disabled during the await to prevent
        /// overlapping runs.
        /// </summary>
        private async void BtnRunPrediction_Click(object? sender, EventArgs e)
        {
            IModel? model = null;
            MLModelConfig? config = null;
            if (dgvModels.SelectedRows.Count > 0 && dgvModels.SelectedRows[0].Tag is MLModelConfig c)
            {
                config = c;
                if (_modelInstances.TryGetValue(c.ModelKindId, out var m))
                    model = m;
            }
            if (model == null && cmbModel.SelectedItem != null)
            {
                string? name = cmbModel.SelectedItem.ToString();
                if (!string.IsNullOrEmpty(name) && _modelInstances.TryGetValue(name, out var m))
                    model = m;
            }
            if (model == null)
            {
                MessageBox.Show(this, "Select a model first (Models or Training tab).", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            var inputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DataGridViewRow row in dgvValidationInputs.Rows)
            {
                if (row.IsNewRow) continue;
                string? name = row.Cells["colValidationInputName"].Value?.ToString();
                if (string.IsNullOrEmpty(name)) continue;
                // Blank values are sent as "0". Parsing uses the current culture and tries float,
                // double and int in that order; "3.5" becomes 3.5f, while text that no numeric
                // parse accepts, such as "high", is passed on as the string itself.
                string? raw = row.Cells["colValidationInputValue"].Value?.ToString()?.Trim();
                if (string.IsNullOrEmpty(raw)) raw = "0";
                if (float.TryParse(raw, out var f))
                    inputs[name] = f;
                else if (double.TryParse(raw, out var d))
                    inputs[name] = d;
                else if (int.TryParse(raw, out var i))
                    inputs[name] = i;
                else
                    inputs[name] = raw;
            }
            // The path is resolved before SelectModel, so a missing file leaves the trainer's
            // current model unchanged.
            string? modelPath = ResolveValidationModelPath(config);
            if (string.IsNullOrEmpty(modelPath))
            {
                txtValidationOutput.Text = "No trained model selected. Browse and select a trained model (.zip).";
                return;
            }
            _trainer.SelectModel(model);
            btnRunPrediction.Enabled = false;
            try
            {
                var prediction = await _trainer.RunPredictionAsync(inputs, modelPath);
                // A null prediction is treated as unsupported or missing, rather than as an error.
                txtValidationOutput.Text = prediction != null
                    ? (prediction.ToString() ?? "")
                    : "Prediction not supported for this model or model file not found.";
            }
            catch (Exception ex)
            {
                txtValidationOutput.Text = "Error: " + ex.Message;
            }
            finally
            {
                btnRunPrediction.Enabled = true;
            }
        }

        private void BtnClearValidation_Click(object? sender, EventArgs e)
        {
            txtValidationOutput.Clear();
            foreach (DataGridViewRow row in dgvValidationInputs.Rows)
            {
                // The Cells.Count check guards the named-cell lookup on rows without a value
                // column.
                if (!row.IsNewRow && row.Cells.Count > 1)
                    row.Cells["colValidationInputValue"].Value = "";
            }
        }

        private void OnValidationSelectTrainedModel(object? sender, EventArgs e)
        {
            // The dialog opens in the trained-model save folder when it exists, and otherwise in
            // the training data folder.
            var initialFolder = Directory.Exists(MLPaths.TrainedModelSaveFolder)
                ? MLPaths.TrainedModelSaveFolder
                : MLPaths.TrainedDataFolder;

            using (var dlg = new OpenFileDialog
            {
                Title = "Select trained model",
                Filter = "Trained model files (*.zip;*.mlnet)|*.zip;*.mlnet|ZIP files (*.zip)|*.zip|All files (*.*)|*.*",
                InitialDirectory = initialFolder,
                CheckFileExists = true,
                Multiselect = false
            })
            {
                string? current = txtValidationTrainedModelPath.Text?.Trim();
                if (!string.IsNullOrWhiteSpace(current))
                {
                    // An existing full path opens the dialog in its own folder with the file
                    // preselected; a bare name is only preselected if it exists in the initial
                    // folder.
                    if (Path.IsPathRooted(current) && File.Exists(current))
                    {
                        dlg.InitialDirectory = Path.GetDirectoryName(current) ?? dlg.InitialDirectory;
                        dlg.FileName = Path.GetFileName(current);
                    }
                    else
                    {
                        string inModelFolder = Path.Combine(initialFolder, Path.GetFileName(current));
                        if (File.Exists(inModelFolder))
                        {
                            dlg.InitialDirectory = Path.GetDirectoryName(inModelFolder) ?? dlg.InitialDirectory;
                            dlg.FileName = Path.GetFileName(inModelFolder);
                        }
                    }
                }

                if (dlg.ShowDialog(this) == DialogResult.OK && !string.IsNullOrWhiteSpace(dlg.FileName))
                    txtValidationTrainedModelPath.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Turns the selected path into an existing file or returns null, checking candidates in a
        /// fixed order. The text box path is used as given if it is rooted and exists; otherwise
        /// its file name is looked up in the save folder and then the data folder. Only after that
        /// does the config's TrainedDataPath go through the same search, when it names a trained
        /// model file. For example, a box holding "C:\old\m.zip" that no longer exists falls
        /// through to a lookup of "&lt;save folder&gt;\m.zip".
        /// </summary>
        private string? ResolveValidationModelPath(MLModelConfig? config)
        {
            string? selectedPath = txtValidationTrainedModelPath.Text?.Trim();
            if (!string.IsNullOrWhiteSpace(selectedPath))
            {
                if (Path.IsPathRooted(selectedPath) && File.Exists(selectedPath))
                    return selectedPath;

                string fileName = Path.GetFileName(selectedPath);
                string modelInModelFolder = Path.Combine(MLPaths.TrainedModelSaveFolder, fileName);
                if (File.Exists(modelInModelFolder))
                    return modelInModelFolder;

                string modelInTrainedFolder = Path.Combine(MLPaths.TrainedDataFolder, fileName);
                if (File.Exists(modelInTrainedFolder))
                    return modelInTrainedFolder;
            }

            // Training data such as a CSV is no trained model, so it is never returned.
            string? modelPath = config?.TrainedDataPath?.Trim();
            if (string.IsNullOrWhiteSpace(modelPath) || !IsTrainedModelFile(modelPath))
                return null;
            // A rooted config path that does not exist returns null at once, without the folder
            // search that relative paths get.
            if (Path.IsPathRooted(modelPath))
            {
                if (!File.Exists(modelPath))
                    return null;
                return modelPath;
            }

            string fileNameFromConfig = Path.GetFileName(modelPath);
            string modelInFolder = Path.Combine(MLPaths.TrainedModelSaveFolder, fileNameFromConfig);
            if (File.Exists(modelInFolder))
                return modelInFolder;

            modelInFolder = Path.Combine(MLPaths.TrainedDataFolder, fileNameFromConfig);
            if (!File.Exists(modelInFolder))
                return null;

            return modelInFolder;
        }

        private void BtnSaveConfig_Click(object? sender, EventArgs e)
        {
            // Saves the list entry of the selected row, so configurator edits not yet applied are
            // not written to the file.
            if (dgvModels.SelectedRows.Count == 0 || dgvModels.SelectedRows[0].Tag is not MLModelConfig selected)
            {
                MessageBox.Show("Select a model configuration row to save.", "Save config", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using var dlg = new SaveFileDialog
            {
                Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*",
                DefaultExt = "json",
                FileName = selected.Name + "_config.json"
            };
            if (dlg.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(dlg.FileName))
                return;
            try
            {
                ModelConfigurationSerializer.SaveToFile(selected, dlg.FileName);
                MessageBox.Show("Configuration saved to:\n" + dlg.FileName, "Save config", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not save: " + ex.Message, "Save config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void BtnLoadConfig_Click(object? sender, EventArgs e)
        {
            using var dlg = new OpenFileDialog
            {
                Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*",
                DefaultExt = "json"
            };
            if (dlg.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(dlg.FileName))
                return;
            try
            {
                // A null result from the serializer, for example from an empty file, is reported
                // separately from an exception.
                var cfg = ModelConfigurationSerializer.LoadFromFile(dlg.FileName);
                if (cfg == null)
                {
                    MessageBox.Show("Invalid or empty configuration file.", "Load config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The loaded config is appended without checking its kind and is not selected. The
                // next folder load drops it if no plugin matches its ModelKindId.
                _modelConfigs.Add(cfg);
                RefreshModelsGrid();
                MessageBox.Show("Configuration loaded: " + cfg.Name, "Load config", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not load: " + ex.Message, "Load config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void RefreshConfigModelTypeList()
        {
            // Index 0 is "All", which becomes a null category filter.
            string? category = configCategoryCombo.SelectedIndex <= 0 ? null : configCategoryCombo.SelectedItem?.ToString();
            // Builds the distinct, sorted model types for the category; a kind with a blank
            // ModelType is listed as "Regression".
            var modelTypes = ModelKindCatalog.GetKindsByCategory(_configuratorKinds, category)
                .Select(k => string.IsNullOrWhiteSpace(k.ModelType) ? "Regression" : k.ModelType)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(t => t)
                .ToList();
            configModelTypeCombo.Items.Clear();
            foreach (var t in modelTypes)
                configModelTypeCombo.Items.Add(t);
            if (configModelTypeCombo.Items.Count > 0)
            {
                string? selectedType = _configuratorModel?.ModelType;
                // Items.IndexOf compares the stored strings exactly, so a configurator type that
                // differs in case falls back to the first type.
                int idx = string.IsNullOrWhiteSpace(selectedType) ? -1 : configModelTypeCombo.Items.IndexOf(selectedType);
                configModelTypeCombo.SelectedIndex = idx >= 0 ? idx : 0;
            }
            else
            {
                cmbModelsList.Items.Clear();
            }
            // Called explicitly because setting SelectedIndex raises SelectedIndexChanged only
            // when the index actually changes, and the model list must be rebuilt either way.
            RefreshConfigModelsList();
        }

        /// <summary>
        /// Lists the kinds matching both the category and the selected model type, then selects the
        /// configurator's kind by Id ignoring case, or the first kind. Assigning SelectedIndex
        /// raises the cmbModelsList handler from Trainer_Load whenever the index changes. That
        /// handler stamps the kind onto the configurator model, creating one if none exists, and
        /// rebuilds the config tabs.
        /// </summary>
        private void RefreshConfigModelsList()
        {
            string? category = configCategoryCombo.SelectedIndex <= 0 ? null : configCategoryCombo.SelectedItem?.ToString();
            string? modelTypeFilter = configModelTypeCombo.SelectedItem?.ToString();
            var filtered = ModelKindCatalog.GetKindsByCategory(_configuratorKinds, category)
                .Where(k => string.IsNullOrWhiteSpace(modelTypeFilter) || string.Equals(k.ModelType, modelTypeFilter, StringComparison.OrdinalIgnoreCase))
                .ToList();
            cmbModelsList.Items.Clear();
            foreach (var k in filtered)
                cmbModelsList.Items.Add(k);
            if (cmbModelsList.Items.Count == 0)
            {
                // An empty list clears the description, since the selection handler that would set
                // it never runs.
                ModelDescriptionRichTextBox.Text = "";
                return;
            }
            string? currentId = _configuratorModel?.ModelKindId;
            int matchIndex = 0;
            if (!string.IsNullOrWhiteSpace(currentId))
            {
                for (int i = 0; i < cmbModelsList.Items.Count; i++)
                {
                    if (cmbModelsList.Items[i] is ModelKind k &&
                        string.Equals(k.Id, currentId, StringComparison.OrdinalIgnoreCase))
                    {
                        matchIndex = i;
                        break;
                    }
                }
            }
            cmbModelsList.SelectedIndex = matchIndex;
        }

        /// <summary>
        /// Rebuilds the Configure tab from _configuratorModel. With a model present, the data box
        /// shows just its file name and the kind combos are re-aimed at its kind. With none, the
        /// category is reset to "All" and the lists are rebuilt. The parameter and hyperparameter
        /// tabs are refreshed in both cases because their rows depend on the kind selected.
        /// </summary>
        private void OnConfiguratorLoad()
        {
            if (_configuratorModel != null)
            {
                configTrainedDataPathTextBox.Text = string.IsNullOrEmpty(_configuratorModel.TrainedDataPath)
                    ? ""
                    : Path.GetFileName(_configuratorModel.TrainedDataPath);
                ModelDescriptionRichTextBox.Text = "";
                // The kind combos are re-aimed only when the model names a kind or type; a bare
                // model keeps the current combo choice.
                if (!string.IsNullOrEmpty(_configuratorModel.ModelKindId) ||
                    !string.IsNullOrEmpty(_configuratorModel.ModelType))
                    RefreshConfigModelTypeList();
                RefreshConfigInputsTab();
                RefreshConfigOutputsTab();
            }
            else
            {
                ModelDescriptionRichTextBox.Text = "";
                // Resetting the category can itself refresh the kind list through its change
                // handler; the explicit call below covers the case where the index was already 0.
                if (configCategoryCombo.Items.Count > 0)
                    configCategoryCombo.SelectedIndex = 0;
                RefreshConfigModelTypeList();
            }
            RefreshConfigParametersTab();
            RefreshConfigHyperParametersTab();
        }

        private MLModelConfig? GetConfiguratorModel() => _configuratorModel;

        /// <summary>
        /// Returns the working copy, creating it lazily from the selected kind, the first known
        /// kind, or a bare "NewModel" regression config. The new object is not added to
        /// _modelConfigs; only Apply with a selected row stores edits.
        /// </summary>
        private MLModelConfig EnsureConfiguratorModel()
        {
            if (_configuratorModel is not null)
                return _configuratorModel;

            var selectedKind = GetSelectedConfiguredKind() ?? (_configuratorKinds.Count > 0 ? _configuratorKinds[0] : null);
            _configuratorModel = selectedKind is null
                ? new MLModelConfig { Name = "NewModel", ModelType = "Regression", Enabled = true }
                : CreateDefaultConfigForKind(selectedKind);
            return _configuratorModel;
        }

        /// <summary>
        /// The kind shown in cmbModelsList takes precedence. Otherwise the configurator's
        /// ModelKindId is looked up in the catalog, and null means neither gives a kind.
        /// </summary>
        private ModelKind? GetSelectedConfiguredKind()
        {
            if (cmbModelsList.SelectedItem is ModelKind selectedKind)
                return selectedKind;
            if (!string.IsNullOrWhiteSpace(_configuratorModel?.ModelKindId))
                return ModelKindCatalog.GetById(_configuratorKinds, _configuratorModel.ModelKindId);
            return null;
        }

        /// <summary>
        /// Falls back to the kind's Id when it has no display name, and to "Regression" when the
        /// type is blank.
        /// </summary>
        private static MLModelConfig CreateDefaultConfigForKind(ModelKind kind)
        {
            return new MLModelConfig
            {
                Name = string.IsNullOrWhiteSpace(kind.DisplayName) ? kind.Id : kind.DisplayName,
                ModelKindId = kind.Id,
                ModelType = string.IsNullOrWhiteSpace(kind.ModelType) ? "Regression" : kind.ModelType,
                Enabled = true
            };
        }

        /// <summary>
        /// Copies the listed members into a new config with its own InputDataSources, InputMapping,
        /// Parameters and HyperParameters collections. Adding to or removing from the clone's
        /// collections therefore never affects the source. Parameter values themselves are copied
        /// as references.
        /// </summary>
        private static MLModelConfig CloneConfiguratorModel(MLModelConfig source)
        {
            var clone = new MLModelConfig
            {
                Id = source.Id,
                Name = source.Name,
                ModelKindId = source.ModelKindId,
                ModelType = source.ModelType,
                TrainedDataPath = source.TrainedDataPath,
                OutputDataSource = source.OutputDataSource,
                Enabled = source.Enabled
            };
            clone.InputDataSources.AddRange(source.InputDataSources);
            foreach (var mapping in source.InputMapping)
            {
                clone.InputMapping.Add(new MLModelInputMapping
                {
                    InputName = mapping.InputName,
                    DataSourceName = mapping.DataSourceName
                });
            }
            foreach (var kv in source.Parameters)
                clone.Parameters[kv.Key] = kv.Value;
            foreach (var kv in source.HyperParameters)
                clone.HyperParameters[kv.Key] = kv.Value;
            return clone;
        }

        private void OnConfigSelectTrainedData(object? sender, EventArgs e)
        {
            // Without a data folder the dialog has nothing to browse, so the user is warned
            // instead.
            if (string.IsNullOrEmpty(_configuratorTrainedDataFolder))
            {
                MessageBox.Show(this, "Trained data folder is not set.", "Configure Model", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            using (var dlg = new SelectTrainingDataDialog())
            {
                dlg.SetDataFolder(_configuratorTrainedDataFolder);
                dlg.SetSelectedPath(GetConfiguratorModel()?.TrainedDataPath);
                if (dlg.ShowDialog(this) == DialogResult.OK && !string.IsNullOrEmpty(dlg.SelectedFilePath))
                {
                    // The model keeps the full path, while the box shows only the file name;
                    // ValidateAndCollectConfig later reconciles the two.
                    EnsureConfiguratorModel().TrainedDataPath = dlg.SelectedFilePath;
                    configTrainedDataPathTextBox.Text = dlg.SelectedFileName ?? dlg.SelectedFilePath;
                    // The inputs and outputs grids are rebuilt so their data-source columns switch
                    // to the new file's CSV headers.
                    RefreshConfigInputsTab();
                    RefreshConfigOutputsTab();
                }
            }
        }

        /// <summary>
        /// Adds one row per schema parameter: display name, type (default "string") and value. The
        /// value comes from the model's Parameters, or from the schema default when the key is
        /// missing. Each row's Tag holds the schema key, which CollectConfigParametersFromGrid uses
        /// to map edits back. The template combo is rebuilt only when the kind has a non-empty
        /// schema.
        /// </summary>
        private void RefreshConfigParametersTab()
        {
            configParametersGrid.Rows.Clear();
            var kind = GetSelectedConfiguredKind();
            var model = GetConfiguratorModel();
            if (kind == null || kind.ParameterSchema.Count == 0)
                return;
            foreach (var def in kind.ParameterSchema)
            {
                object? val = model?.Parameters != null && model.Parameters.TryGetValue(def.Key, out var v) ? v : def.Default;
                string valueStr = val?.ToString() ?? "";
                int row = configParametersGrid.Rows.Add(def.DisplayName, def.Type ?? "string", valueStr);
                configParametersGrid.Rows[row].Tag = def.Key;
            }
            RefreshConfigTemplateCombo();
        }

        /// <summary>
        /// Same row building as the parameters tab, but for HyperParameterSchema and
        /// HyperParameters; this tab has no template combo.
        /// </summary>
        private void RefreshConfigHyperParametersTab()
        {
            configHyperParametersGrid.Rows.Clear();
            var kind = GetSelectedConfiguredKind();
            var model = GetConfiguratorModel();
            if (kind?.HyperParameterSchema == null || kind.HyperParameterSchema.Count == 0)
                return;
            foreach (var def in kind.HyperParameterSchema)
            {
                object? val = model?.HyperParameters != null && model.HyperParameters.TryGetValue(def.Key, out var v) ? v : def.Default;
                string valueStr = val?.ToString() ?? "";
                int row = configHyperParametersGrid.Rows.Add(def.DisplayName, def.Type ?? "string", valueStr);
                configHyperParametersGrid.Rows[row].Tag = def.Key;
            }
        }

        private void RefreshConfigTemplateCombo()
        {
            configTemplateCombo.Items.Clear();
            _configuratorTemplateList.Clear();
            // Templates are loaded for the selected kind's Id, so switching kinds changes the list
            // offered.
            var templates = MLTemplateStorage.LoadTemplatesForKind(GetSelectedConfiguredKind()?.Id).ToList();
            configTemplateCombo.Items.Add("(none)");
            _configuratorTemplateList.Add(null);
            foreach (var t in templates)
            {
                configTemplateCombo.Items.Add(t.Name);
                _configuratorTemplateList.Add(t);
            }
            // Always resets to "(none)", so a template has to be picked again after any refresh.
            if (configTemplateCombo.Items.Count > 0)
                configTemplateCombo.SelectedIndex = 0;
        }

        private void OnConfigLoadTemplate(object? sender, EventArgs e)
        {
            int i = configTemplateCombo.SelectedIndex;
            if (i < 0 || i >= _configuratorTemplateList.Count) return;
            var t = _configuratorTemplateList[i];
            if (t == null) return;
            var model = EnsureConfiguratorModel();
            // The template replaces Parameters entirely, and the grid is rebuilt from the model,
            // so unsaved grid edits are discarded.
            model.Parameters.Clear();
            foreach (var kv in t.Parameters)
                model.Parameters[kv.Key] = kv.Value;
            RefreshConfigParametersTab();
        }

        private void OnConfigSaveAsTemplate(object? sender, EventArgs e)
        {
            var kind = GetSelectedConfiguredKind();
            if (kind == null)
            {
                MessageBox.Show(this, "Select a model kind first.", "Configure Model", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Collects the grid first so the template captures what is on screen rather than the
            // last collected values.
            CollectConfigParametersFromGrid();
            var model = GetConfiguratorModel();
            if (model == null)
                return;
            // The name dialog is built in code and disposed by the using declaration, together
            // with the controls it owns. AcceptButton and CancelButton let Enter and Esc close it.
            using var nameForm = new Form { Text = "Save as template", Size = new Size(320, 100), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog };
            var txt = new TextBox { Location = new Point(12, 12), Width = 280, Text = "My template" };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(120, 38), Width = 80 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(208, 38), Width = 80 };
            nameForm.Controls.Add(txt);
            nameForm.Controls.Add(ok);
            nameForm.Controls.Add(cancel);
            nameForm.AcceptButton = ok;
            nameForm.CancelButton = cancel;
            if (nameForm.ShowDialog(this) != DialogResult.OK) return;
            string? name = txt.Text?.Trim();
            if (string.IsNullOrWhiteSpace(name)) return;
            // Passes a copy of Parameters, so later edits to the model do not change the saved
            // template.
            if (MLTemplateStorage.SaveTemplate(name.Trim(), kind.Id, new Dictionary<string, object>(model.Parameters)))
                MessageBox.Show(this, "Template saved.", "Configure Model", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(this, "Could not save template.", "Configure Model", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Rebuilt so a newly saved template appears; the selection returns to "(none)".
            RefreshConfigTemplateCombo();
        }

        /// <summary>
        /// Rewrites the model's Parameters from the grid. Only rows whose Tag names a key in the
        /// kind's schema are kept, so keys outside the schema are dropped. A value that is blank or
        /// fails to parse falls back to the schema default, or to an empty string when there is
        /// none.
        /// </summary>
        private void CollectConfigParametersFromGrid()
        {
            var model = GetConfiguratorModel();
            if (model == null || configParametersGrid?.Rows == null) return;
            var kind = GetSelectedConfiguredKind();
            var defByKey = kind?.ParameterSchema?.ToDictionary(d => d.Key, d => d, StringComparer.OrdinalIgnoreCase)
                ?? new Dictionary<string, ModelKindParameterDef>(StringComparer.OrdinalIgnoreCase);
            model.Parameters.Clear();
            foreach (DataGridViewRow row in configParametersGrid.Rows)
            {
                if (row.IsNewRow) continue;
                if (row.Tag is not string key || !defByKey.TryGetValue(key, out var def)) continue;
                string valueStr = row.Cells[2].Value?.ToString()?.Trim() ?? "";
                object? typed = ParseConfigParameterValue(valueStr, def);
                model.Parameters[key] = typed ?? def.Default ?? "";
            }
        }

        /// <summary>
        /// Converts text by the schema type, ignoring case, and returns null for blank text so the
        /// caller can apply the default. For "boolean", text that bool.TryParse rejects, such as
        /// "yes", becomes false. For "integer", "12.5" returns the default, and "number" parses
        /// with the current culture. Any other type keeps the text.
        /// </summary>
        private static object? ParseConfigParameterValue(string valueStr, ModelKindParameterDef def)
        {
            string type = (def.Type ?? "string").ToLowerInvariant();
            if (string.IsNullOrEmpty(valueStr)) return null;
            return type switch
            {
                "boolean" => bool.TryParse(valueStr, out bool b) ? b : valueStr.Equals("true", StringComparison.OrdinalIgnoreCase),
                "integer" => int.TryParse(valueStr, out int i) ? i : def.Default,
                "number" => double.TryParse(valueStr, out double d) ? d : def.Default,
                _ => valueStr
            };
        }

        /// <summary>
        /// Finds the CSV file behind the Configure tab, trying in order: the box text as a rooted
        /// existing path, the text joined to the data folder, the text relative to the working
        /// directory, and the model's own rooted path. For example, a box holding "data.csv" with
        /// data folder D resolves to "D\data.csv" when that file exists.
        /// </summary>
        private string? GetConfigCsvPath()
        {
            // The box text is never null while the control exists, so the model's path on this
            // line applies only if the control is null; the later check covers the model path
            // otherwise.
            string? raw = configTrainedDataPathTextBox?.Text?.Trim() ?? _configuratorModel?.TrainedDataPath?.Trim();
            string path = raw ?? "";
            if (string.IsNullOrEmpty(path))
                return null;
            if (Path.IsPathRooted(path) && File.Exists(path))
                return path;
            if (!string.IsNullOrEmpty(_configuratorTrainedDataFolder))
            {
                string combined = Path.Combine(_configuratorTrainedDataFolder, path);
                if (File.Exists(combined))
                    return combined;
            }
            if (File.Exists(path))
                return path;
            string? fromModel = _configuratorModel?.TrainedDataPath?.Trim();
            if (!string.IsNullOrEmpty(fromModel) && Path.IsPathRooted(fromModel) && File.Exists(fromModel))
                return fromModel;
            return null;
        }

        /// <summary>
        /// Reads only the header line of a .csv file, splitting on commas, trimming names and
        /// dropping empties. For example, "Temp, Pressure,,RUL" gives ["Temp", "Pressure", "RUL"].
        /// Non-CSV files, empty headers and any read error return null, and callers then use a
        /// plain text column.
        /// </summary>
        private List<string>? GetConfigCsvColumnNames()
        {
            string? path = GetConfigCsvPath();
            if (string.IsNullOrEmpty(path) || !path.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                return null;
            try
            {
                using var reader = new StreamReader(path);
                string? headerLine = reader.ReadLine();
                if (string.IsNullOrEmpty(headerLine)) return null;
                var raw = headerLine.Split(',').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c)).ToList();
                return raw.Count > 0 ? raw : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the inputs grid. Column 1 becomes a combo box of CSV headers when a CSV was
        /// found and a text column otherwise, and it is swapped only when its kind must change.
        /// With an input schema there is one row per defined input with its saved mapping and its
        /// key in Tag. Without one, rows come from InputDataSources with no Tag and a blank name.
        /// </summary>
        private void RefreshConfigInputsTab()
        {
            var columnNames = GetConfigCsvColumnNames();
            bool hasCsv = columnNames != null && columnNames.Count > 0;
            if (configInputMappingGrid.Columns.Count >= 2)
            {
                var col = configInputMappingGrid.Columns[1];
                bool isCombo = col is DataGridViewComboBoxColumn;
                if (hasCsv != isCombo)
                {
                    // Removing the column drops its cell values; this is harmless because all rows
                    // are rebuilt below.
                    configInputMappingGrid.Columns.RemoveAt(1);
                    if (hasCsv)
                    {
                        var combo = new DataGridViewComboBoxColumn
                        {
                            Name = "DataSource",
                            HeaderText = "Data source (CSV column)",
                            DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox,
                            FlatStyle = FlatStyle.Flat,
                            FillWeight = 60
                        };
                        // The blank first item lets inputs that are not yet mapped show an empty
                        // choice.
                        combo.Items.Add("");
                        if (columnNames is not null)
                            foreach (var h in columnNames)
                                combo.Items.Add(h);

                        configInputMappingGrid.Columns.Insert(1, combo);
                    }
                    else
                    {
                        configInputMappingGrid.Columns.Insert(1, new DataGridViewTextBoxColumn
                        {
                            Name = "DataSource",
                            HeaderText = "Data source",
                            FillWeight = 60
                        });
                    }
                }
                else if (hasCsv)
                {
                    if (col is DataGridViewComboBoxColumn combo)
                    {
                        combo.Items.Clear();
                        combo.Items.Add("");
                        if (columnNames != null)
                            foreach (var h in columnNames)
                                combo.Items.Add(h);
                    }
                }
            }

            configInputMappingGrid.Rows.Clear();
            var selectedKind = GetSelectedConfiguredKind();
            var selectedModel = GetConfiguratorModel();
            if (selectedKind?.InputSchemaDefinitions != null && selectedKind.InputSchemaDefinitions.Count > 0)
            {
                // Use saved mappings when present
                var mappingsByInput = (selectedModel?.InputMapping ?? new List<MLModelInputMapping>())
                    .ToDictionary(m => m.InputName, m => m.DataSourceName, StringComparer.OrdinalIgnoreCase);

                foreach (var def in selectedKind.InputSchemaDefinitions)
                {
                    string csvCol = mappingsByInput.TryGetValue(def.Key, out var savedCsvCol) ? savedCsvCol : "";
                    int row = configInputMappingGrid.Rows.Add(def.DisplayName, csvCol);
                    configInputMappingGrid.Rows[row].Tag = def.Key;
                }
            }
            else
            {
                var model = GetConfiguratorModel();
                foreach (var src in model?.InputDataSources ?? new List<string>())
                    configInputMappingGrid.Rows.Add("", src);
                // A blank row is ensured so a kind without a schema still offers a cell to type a
                // data source into.
                if (configInputMappingGrid.Rows.Count == 0)
                    configInputMappingGrid.Rows.Add("", "");
            }
        }

        /// <summary>
        /// Rebuilds the outputs grid, swapping column 1 between a CSV header combo and a text
        /// column like the inputs tab does. The config stores a single OutputDataSource, so only
        /// the first schema output shows it; other outputs start blank. A kind without an output
        /// schema gets one "Output" row.
        /// </summary>
        private void RefreshConfigOutputsTab()
        {
            var columnNames = GetConfigCsvColumnNames();
            bool hasCsv = columnNames != null && columnNames.Count > 0;
            if (configOutputGrid.Columns.Count >= 2)
            {
                var col = configOutputGrid.Columns[1];
                bool isCombo = col is DataGridViewComboBoxColumn;
                if (hasCsv != isCombo)
                {
                    configOutputGrid.Columns.RemoveAt(1);
                    if (hasCsv)
                    {
                        var combo = new DataGridViewComboBoxColumn
                        {
                            Name = "DataSource",
                            HeaderText = "Data source (CSV column)",
                            DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox,
                            FlatStyle = FlatStyle.Flat,
                            FillWeight = 70
                        };
                        combo.Items.Add("");
                        if (columnNames is not null)
                            foreach (var h in columnNames)
                                combo.Items.Add(h);

                        configOutputGrid.Columns.Insert(1, combo);
                    }
                    else
                    {
                        configOutputGrid.Columns.Insert(1, new DataGridViewTextBoxColumn
                        {
                            Name = "DataSource",
                            HeaderText = "Data source",
                            FillWeight = 70
                        });
                    }
                }
                else if (hasCsv)
                {
                    if (col is DataGridViewComboBoxColumn combo)
                    {
                        combo.Items.Clear();
                        combo.Items.Add("");
                        if (columnNames != null)
                            foreach (var h in columnNames)
                                combo.Items.Add(h);
                    }
                }
            }

            configOutputGrid.Rows.Clear();
            var selectedKind = GetSelectedConfiguredKind();
            var model = GetConfiguratorModel();
            var savedOutput = model?.OutputDataSource ?? "";
            if (selectedKind?.OutputSchemaDefinitions != null && selectedKind.OutputSchemaDefinitions.Count > 0)
            {
                foreach (var def in selectedKind.OutputSchemaDefinitions)
                {
                    // Outputs without a display name show their key instead.
                    string displayName = !string.IsNullOrEmpty(def.DisplayName) ? def.DisplayName : def.Key;
                    string csvCol = selectedKind.OutputSchemaDefinitions.IndexOf(def) == 0 ? savedOutput : "";
                    int row = configOutputGrid.Rows.Add(displayName, csvCol);
                    configOutputGrid.Rows[row].Tag = def.Key;
                }
            }
            else
            {
                int row = configOutputGrid.Rows.Add("Output", savedOutput);
                configOutputGrid.Rows[row].Tag = "Output";
            }
        }

        /// <summary>
        /// Saves the inputs grid as it is on screen, not the model, as an indented JSON list of
        /// input name and data-source pairs. A row's key comes from its Tag, or from its name cell
        /// when there is no Tag. Rows made without a schema have a blank name and no Tag, so they
        /// are skipped and can leave nothing to save.
        /// </summary>
        private void BtnSaveInputMappings_Click(object? sender, EventArgs e)
        {
            var mappings = new List<MLModelInputMapping>();
            foreach (DataGridViewRow row in configInputMappingGrid.Rows)
            {
                if (row.IsNewRow) continue;
                string key = row.Tag as string ?? row.Cells[0].Value?.ToString() ?? "";
                if (string.IsNullOrEmpty(key)) continue;
                string csvCol = row.Cells[1].Value?.ToString()?.Trim() ?? "";
                mappings.Add(new MLModelInputMapping { InputName = key, DataSourceName = csvCol });
            }

            if (mappings.Count == 0)
            {
                MessageBox.Show(this, "No input mappings to save. Add inputs first.", "Save mappings", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using var dlg = new SaveFileDialog
            {
                Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*",
                DefaultExt = "json",
                FileName = "input_mappings.json"
            };
            if (dlg.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(dlg.FileName))
                return;
            try
            {
                var json = System.Text.Json.JsonSerializer.Serialize(mappings, new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(dlg.FileName, json);
                MessageBox.Show(this, $"Saved {mappings.Count} mapping(s) to:\n{dlg.FileName}", "Save mappings", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Could not save: " + ex.Message, "Save mappings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Applies a saved mappings file to the inputs grid, matching entries by row Tag and
        /// ignoring case. Rows without a Tag are never touched, and the model changes only when the
        /// grid is next collected. A duplicate or null InputName makes ToDictionary throw, which is
        /// reported as "Could not load". A null DataSourceName is applied as an empty string.
        /// </summary>
        private void BtnLoadInputMappings_Click(object? sender, EventArgs e)
        {
            using var dlg = new OpenFileDialog
            {
                Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*",
                DefaultExt = "json"
            };
            if (dlg.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(dlg.FileName))
                return;
            try
            {
                var json = File.ReadAllText(dlg.FileName);
                var mappings = System.Text.Json.JsonSerializer.Deserialize<List<MLModelInputMapping>>(json);
                if (mappings == null || mappings.Count == 0)
                {
                    MessageBox.Show(this, "File contains no mappings or invalid format.", "Load mappings", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                var byName = mappings.ToDictionary(m => m.InputName, m => m.DataSourceName ?? "", StringComparer.OrdinalIgnoreCase);

                int applied = 0;
                foreach (DataGridViewRow row in configInputMappingGrid.Rows)
                {
                    if (row.IsNewRow) continue;
                    string? key = row.Tag as string;
                    if (string.IsNullOrEmpty(key) || !byName.TryGetValue(key, out var csvCol)) continue;

                    if (row.Cells.Count > 1)
                        row.Cells[1].Value = csvCol;

                    applied++;
                }

                // The two counts differ when the file names inputs that the current kind does not
                // have.
                MessageBox.Show(this, $"Loaded {mappings.Count} mapping(s); applied {applied} to current inputs.", "Load mappings", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Could not load: " + ex.Message, "Load mappings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Rewrites the model's input mapping, data sources and output from the grids. With a
        /// schema, every tagged row becomes a mapping even when its column is blank, but only
        /// non-blank columns join InputDataSources, in grid order. For example, rows Temp→"T1" and
        /// Load→"" give two mappings and InputDataSources ["T1"]. Without a schema, only
        /// InputDataSources is filled.
        /// </summary>
        private void CollectConfigTabInputs()
        {
            var model = GetConfiguratorModel();
            if (model == null) return;
            model.InputMapping.Clear();
            model.InputDataSources.Clear();
            var selectedKind = GetSelectedConfiguredKind();
            if (selectedKind?.InputSchemaDefinitions != null && selectedKind.InputSchemaDefinitions.Count > 0)
            {
                foreach (DataGridViewRow row in configInputMappingGrid.Rows)
                {
                    if (row.IsNewRow) continue;
                    if (row.Tag is not string key || string.IsNullOrEmpty(key)) continue;
                    string csvCol = row.Cells[1].Value?.ToString()?.Trim() ?? "";
                    model.InputMapping.Add(new MLModelInputMapping { InputName = key, DataSourceName = csvCol });
                    if (!string.IsNullOrEmpty(csvCol))
                        model.InputDataSources.Add(csvCol);
                }
            }
            else
            {
                foreach (DataGridViewRow row in configInputMappingGrid.Rows)
                {
                    if (row.IsNewRow) continue;
                    string csvCol = row.Cells[1].Value?.ToString()?.Trim() ?? "";
                    if (!string.IsNullOrWhiteSpace(csvCol))
                        model.InputDataSources.Add(csvCol);
                }
            }
            // Only the first output row is read, matching the single OutputDataSource the model
            // stores.
            model.OutputDataSource = configOutputGrid.Rows.Count > 0 ? configOutputGrid.Rows[0].Cells[1].Value?.ToString()?.Trim() ?? "" : "";
        }

        /// <summary>
        /// Same collection as for parameters, applied to HyperParameterSchema and HyperParameters:
        /// keys outside the schema are dropped, and blank or unparsable values fall back to the
        /// default.
        /// </summary>
        private void CollectConfigHyperParametersFromGrid()
        {
            var model = GetConfiguratorModel();
            if (model == null || configHyperParametersGrid?.Rows == null) return;
            var kind = GetSelectedConfiguredKind();
            var defByKey = kind?.HyperParameterSchema?.ToDictionary(d => d.Key, d => d, StringComparer.OrdinalIgnoreCase)
                ?? new Dictionary<string, ModelKindParameterDef>(StringComparer.OrdinalIgnoreCase);
            model.HyperParameters.Clear();
            foreach (DataGridViewRow row in configHyperParametersGrid.Rows)
            {
                if (row.IsNewRow) continue;
                if (row.Tag is not string key || !defByKey.TryGetValue(key, out var def)) continue;
                string valueStr = row.Cells[2].Value?.ToString()?.Trim() ?? "";
                object? typed = ParseConfigParameterValue(valueStr, def);
                model.HyperParameters[key] = typed ?? def.Default ?? "";
            }
        }

        /// <summary>
        /// Pulls every Configure-tab value into _configuratorModel, creating it if needed. A
        /// selected kind overwrites the model's kind, type and name, so any other name is replaced
        /// by the kind's display name. Inputs, parameters and hyperparameters are then collected,
        /// each read from its own grid.
        /// </summary>
        private bool ValidateAndCollectConfig()
        {
            var model = EnsureConfiguratorModel();
            var selectedKind = GetSelectedConfiguredKind();
            if (selectedKind != null)
            {
                model.ModelKindId = selectedKind.Id;
                model.ModelType = selectedKind.ModelType;
                model.Name = selectedKind.DisplayName;
            }
            else if (string.IsNullOrWhiteSpace(model.Name))
            {
                model.Name = "NewModel";
            }
            // The box usually holds just a file name. A rooted entry is stored as typed. A bare
            // name that matches the file name of the model's existing rooted path keeps that full
            // path, so a file chosen from a subfolder survives. For example, "D:\data\sub\a.csv"
            // with box text "a.csv" is kept, while "b.csv" becomes "<data folder>\b.csv".
            string csvNameOrPath = configTrainedDataPathTextBox.Text?.Trim() ?? "";
            if (string.IsNullOrEmpty(csvNameOrPath))
            {
                model.TrainedDataPath = "";
            }
            else if (Path.IsPathRooted(csvNameOrPath))
            {
                model.TrainedDataPath = csvNameOrPath;
            }
            else if (string.IsNullOrEmpty(model.TrainedDataPath) || !Path.IsPathRooted(model.TrainedDataPath) ||
                     !string.Equals(Path.GetFileName(model.TrainedDataPath), csvNameOrPath, StringComparison.OrdinalIgnoreCase))
            {
                model.TrainedDataPath = Path.Combine(_configuratorTrainedDataFolder, csvNameOrPath);
            }
            CollectConfigTabInputs();
            CollectConfigParametersFromGrid();
            CollectConfigHyperParametersFromGrid();
            return true;
        }

        /// <summary>
        /// Appends a timestamped line such as "[14:03:22] [App] message" to the log box. Calls from
        /// other threads are re-posted with Invoke, which waits until the UI thread has written the
        /// line.
        /// </summary>
        private void Log(string source, string message, LogLevel level)
        {
            if (txtLog.InvokeRequired)
            {
                txtLog.Invoke(new Action(() => Log(source, message, level)));
                return;
            }
            string line = $"[{DateTime.Now:HH:mm:ss}] [{source}] {message}";
            txtLog.AppendText(line + Environment.NewLine);
            txtLog.ScrollToCaret();
        }

        /// <summary>
        /// Flattens a config into the dictionary handed to the trainer. Parameters come first, then
        /// HyperParameters, which win on a clashing key. Then path, folder, output and column keys
        /// are added; being written last, they override same-named user parameters.
        /// </summary>
        private IReadOnlyDictionary<string, object>? BuildTrainingParameters(MLModelConfig cfg)
        {
            var dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var kv in cfg.Parameters)
                dict[kv.Key] = kv.Value;
            foreach (var kv in cfg.HyperParameters)
                dict[kv.Key] = kv.Value;

            // The data path is taken from the first non-blank of the config's TrainedDataPath, the
            // Configure box text and the config's TrainingDataPath.
            string? trainedDataPath = cfg.TrainedDataPath;
            if (string.IsNullOrWhiteSpace(trainedDataPath))
                trainedDataPath = configTrainedDataPathTextBox?.Text?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(trainedDataPath))
                trainedDataPath = cfg.TrainingDataPath;
            if (!string.IsNullOrWhiteSpace(trainedDataPath))
            {
                string trainedPath = trainedDataPath;
                // A relative path keeps only its file name, so "sub\x.csv" becomes
                // "<TrainedDataFolder>\x.csv".
                if (!Path.IsPathRooted(trainedPath))
                    trainedPath = Path.Combine(MLPaths.TrainedDataFolder, Path.GetFileName(trainedPath));
                // Both path keys carry the same resolved file, and the folder key is that file's
                // directory.
                dict["TrainedDataPath"] = trainedPath;
                dict["TrainingDataPath"] = trainedPath;
                dict["TrainedDataFolder"] = Path.GetDirectoryName(trainedPath) ?? MLPaths.TrainedDataFolder;
            }
            else if (!string.IsNullOrEmpty(_configuratorTrainedDataFolder))
            {
                dict["TrainedDataFolder"] = _configuratorTrainedDataFolder;
            }

            dict["TrainedModelSaveFolder"] = MLPaths.TrainedModelSaveFolder;

            if (!string.IsNullOrEmpty(cfg.OutputDataSource))
                dict["OutputDataSource"] = cfg.OutputDataSource;

            // Each mapped input becomes "Column_" plus its name; for example, Temp mapped to "T1"
            // yields "Column_Temp" = "T1". Inputs with a blank column are left out.
            foreach (var mapping in cfg.InputMapping ?? new List<MLModelInputMapping>())
            {
                if (!string.IsNullOrEmpty(mapping.InputName) && !string.IsNullOrEmpty(mapping.DataSourceName))
                    dict["Column_" + mapping.InputName] = mapping.DataSourceName;
            }
            return dict;
        }

        /// <summary>
        /// Starts a training run for the first model it can resolve and streams progress into the
        /// log box. Being async void, it catches run exceptions itself and logs them, and the
        /// finally block restores the Run and Stop buttons.
        /// </summary>
        private async void BtnRun_Click(object? sender, EventArgs e)
        {
            if (_trainingRunning) return;
            IModel? model = null;
            IReadOnlyDictionary<string, object>? parameters = null;
            // Collects the Configure tab first, and creates the working copy if none exists. As a
            // result the configurator branch is taken whenever its kind is loaded, even if Apply
            // was never clicked.
            ValidateAndCollectConfig();
            if (_configuratorModel != null && _modelInstances.TryGetValue(_configuratorModel.ModelKindId, out var configuredModel))
            {
                model = configuredModel;
                parameters = BuildTrainingParameters(_configuratorModel);
            }
            // Falls back to the selected row's stored config when the configurator's kind is not
            // among the loaded plugins.
            if (model == null && dgvModels.SelectedRows.Count > 0 &&
                dgvModels.SelectedRows[0].Tag is MLModelConfig cfg &&
                _modelInstances.TryGetValue(cfg.ModelKindId, out var selectedModel))
            {
                model = selectedModel;
                parameters = BuildTrainingParameters(cfg);
            }
            if (model == null)
            {
                if (cmbModel.SelectedItem == null)
                {
                    MessageBox.Show("Configure or select a model first.", "No model", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                string? name = cmbModel.SelectedItem.ToString();
                if (!string.IsNullOrEmpty(name) && _modelInstances.TryGetValue(name, out var legacyModel))
                {
                    model = legacyModel;
                    // Last fallback: the cmbModel plugin with the Training tab grid values, where
                    // only the data path comes from the Configure box.
                    var fallbackParams = new Dictionary<string, object>(GetParametersFromGrid() ?? new Dictionary<string, object>(), StringComparer.OrdinalIgnoreCase);
                    string? trainedDataPath = configTrainedDataPathTextBox?.Text?.Trim();
                    if (!string.IsNullOrWhiteSpace(trainedDataPath))
                    {
                        string resolvedPath = Path.IsPathRooted(trainedDataPath) ? trainedDataPath : Path.Combine(MLPaths.TrainedDataFolder, Path.GetFileName(trainedDataPath));
                        fallbackParams["TrainedDataPath"] = resolvedPath;
                        fallbackParams["TrainingDataPath"] = resolvedPath;
                    }
                    parameters = fallbackParams;
                }
            }
            if (model == null)
            {
                MessageBox.Show("No model selected.", "No model", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _trainingRunning = true;
            btnRun.Enabled = false;
            btnStop.Enabled = true;
            // The log is cleared only after a model has resolved, so a failed Run click keeps the
            // previous run's log.
            txtLog.Clear();
            _trainer.SelectModel(model);
            try
            {
                // Log is passed as the trainer's progress callback; because Log marshals to the UI
                // thread, the trainer can report from any thread.
                await _trainer.RunTrainingAsync(
                    parameters ?? new Dictionary<string, object>(),
                    Log);
            }
            catch (Exception ex)
            {
                Log("App", ex.Message, LogLevel.Error);
            }
            finally
            {
                _trainingRunning = false;
                btnRun.Enabled = true;
                btnStop.Enabled = false;
            }
        }

        private void BtnStop_Click(object? sender, EventArgs e)
        {
            // Only requests a stop; the buttons are reset by BtnRun_Click's finally block once
            // RunTrainingAsync returns.
            _trainer.StopTraining();
        }
    }
}
