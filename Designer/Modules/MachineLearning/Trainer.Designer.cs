using System.Drawing;
using System.Windows.Forms;

namespace Designer.Modules.MachineLearning
{
    partial class Trainer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl mainTabControl;
        private System.Windows.Forms.TabPage tabModels;
        private System.Windows.Forms.TabPage tabConfigure;
        private System.Windows.Forms.TabPage tabTraining;
        private System.Windows.Forms.TabPage tabValidation;
        private System.Windows.Forms.Panel panelModelFolder;
        private System.Windows.Forms.Label lblModelFolder;
        private System.Windows.Forms.TextBox txtModelFolder;
        private System.Windows.Forms.Button btnBrowseModelFolder;
        private System.Windows.Forms.Button btnLoadModels;
        private System.Windows.Forms.Panel panelModelButtons;
        private System.Windows.Forms.Button btnAddModel;
        private System.Windows.Forms.Button btnConfigure;
        private System.Windows.Forms.Button btnRemoveModel;
        private System.Windows.Forms.Button btnRefreshModels;
        private System.Windows.Forms.Button btnSaveConfig;
        private System.Windows.Forms.Button btnLoadConfig;
        private System.Windows.Forms.DataGridView dgvModels;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colModelKind;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTrainedData;
        private System.Windows.Forms.DataGridViewTextBoxColumn colInputs;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOutput;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colEnabled;
        private System.Windows.Forms.TabControl configTabControl;
        private System.Windows.Forms.TabPage configTabModel;
        private System.Windows.Forms.TabPage configTabInputs;
        private System.Windows.Forms.TabPage configTabOutputs;
        private System.Windows.Forms.TabPage configTabParameters;
        private System.Windows.Forms.TabPage configTabHyperParameters;
        private System.Windows.Forms.Label configLblName;
        private System.Windows.Forms.Label configLblCategory;
        private System.Windows.Forms.ComboBox configCategoryCombo;
        private System.Windows.Forms.Label configLblModelType;
        private System.Windows.Forms.ComboBox configModelTypeCombo;
        private System.Windows.Forms.Label configLblData;
        private System.Windows.Forms.TextBox configTrainedDataPathTextBox;
        private System.Windows.Forms.Button configSelectTrainedDataButton;
        private System.Windows.Forms.Panel panelInputMappingsButtons;
        private System.Windows.Forms.Button btnSaveInputMappings;
        private System.Windows.Forms.Button btnLoadInputMappings;
        private System.Windows.Forms.DataGridView configInputMappingGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColInputName;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColInputDataSource;
        private System.Windows.Forms.DataGridView configOutputGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColOutputName;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColOutputDataSource;
        private System.Windows.Forms.Panel configParamHeader;
        private System.Windows.Forms.Label configLoadTemplateLabel;
        private System.Windows.Forms.ComboBox configTemplateCombo;
        private System.Windows.Forms.Button configLoadTemplateButton;
        private System.Windows.Forms.Button configSaveAsTemplateButton;
        private System.Windows.Forms.DataGridView configParametersGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColParamName;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColParamType;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColParamValue;
        private System.Windows.Forms.DataGridView configHyperParametersGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColHyperParamName;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColHyperParamType;
        private System.Windows.Forms.DataGridViewTextBoxColumn configColHyperParamValue;
        private System.Windows.Forms.Panel configHyperPanel;
        private System.Windows.Forms.Button configHyperParamLoadButton;
        private System.Windows.Forms.Button configHyperParamSaveButton;
        private System.Windows.Forms.Panel configBottomPanel;
        private System.Windows.Forms.Button configApplyButton;
        private System.Windows.Forms.Button configCancelButton;
        private System.Windows.Forms.Panel panelParams;
        private System.Windows.Forms.Label lblModel;
        private System.Windows.Forms.ComboBox cmbModel;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.DataGridView dgvParameters;
        private System.Windows.Forms.DataGridViewTextBoxColumn colParamName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colParamValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn colParamType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colParamDescription;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Panel panelModelsGrid;
        private System.Windows.Forms.Panel panelLog;
        private System.Windows.Forms.Panel panelValidation;
        private System.Windows.Forms.Button btnValidationSelectTrainedModel;
        private System.Windows.Forms.TextBox txtValidationTrainedModelPath;
        private System.Windows.Forms.Label lblValidationTrainedModel;
        private System.Windows.Forms.Label lblValidationInputs;
        private System.Windows.Forms.DataGridView dgvValidationInputs;
        private System.Windows.Forms.DataGridViewTextBoxColumn colValidationInputName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colValidationInputValue;
        private System.Windows.Forms.Label lblValidationOutput;
        private System.Windows.Forms.TextBox txtValidationOutput;
        private System.Windows.Forms.Button btnRunPrediction;
        private System.Windows.Forms.Button btnClearValidation;
        private System.Windows.Forms.RichTextBox ModelDescriptionRichTextBox;
        private System.Windows.Forms.Label configLblDescription;
        private System.Windows.Forms.ComboBox cmbModelsList;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            mainTabControl = new TabControl();
            tabModels = new TabPage();
            panelModelsGrid = new Panel();
            dgvModels = new DataGridView();
            colName = new DataGridViewTextBoxColumn();
            colModelKind = new DataGridViewTextBoxColumn();
            colTrainedData = new DataGridViewTextBoxColumn();
            colInputs = new DataGridViewTextBoxColumn();
            colOutput = new DataGridViewTextBoxColumn();
            colEnabled = new DataGridViewCheckBoxColumn();
            panelModelFolder = new Panel();
            lblModelFolder = new Label();
            txtModelFolder = new TextBox();
            btnBrowseModelFolder = new Button();
            btnLoadModels = new Button();
            panelModelButtons = new Panel();
            btnAddModel = new Button();
            btnConfigure = new Button();
            btnRemoveModel = new Button();
            btnRefreshModels = new Button();
            btnSaveConfig = new Button();
            btnLoadConfig = new Button();
            tabConfigure = new TabPage();
            configTabControl = new TabControl();
            configTabModel = new TabPage();
            cmbModelsList = new ComboBox();
            ModelDescriptionRichTextBox = new RichTextBox();
            configLblDescription = new Label();
            configLblName = new Label();
            configLblCategory = new Label();
            configCategoryCombo = new ComboBox();
            configLblModelType = new Label();
            configModelTypeCombo = new ComboBox();
            configLblData = new Label();
            configTrainedDataPathTextBox = new TextBox();
            configSelectTrainedDataButton = new Button();
            configTabInputs = new TabPage();
            configInputMappingGrid = new DataGridView();
            configColInputName = new DataGridViewTextBoxColumn();
            configColInputDataSource = new DataGridViewTextBoxColumn();
            panelInputMappingsButtons = new Panel();
            btnSaveInputMappings = new Button();
            btnLoadInputMappings = new Button();
            configTabOutputs = new TabPage();
            configOutputGrid = new DataGridView();
            configColOutputName = new DataGridViewTextBoxColumn();
            configColOutputDataSource = new DataGridViewTextBoxColumn();
            configTabParameters = new TabPage();
            configParametersGrid = new DataGridView();
            configColParamName = new DataGridViewTextBoxColumn();
            configColParamType = new DataGridViewTextBoxColumn();
            configColParamValue = new DataGridViewTextBoxColumn();
            configParamHeader = new Panel();
            configLoadTemplateLabel = new Label();
            configTemplateCombo = new ComboBox();
            configLoadTemplateButton = new Button();
            configSaveAsTemplateButton = new Button();
            configTabHyperParameters = new TabPage();
            configHyperParametersGrid = new DataGridView();
            configColHyperParamName = new DataGridViewTextBoxColumn();
            configColHyperParamType = new DataGridViewTextBoxColumn();
            configColHyperParamValue = new DataGridViewTextBoxColumn();
            configHyperPanel = new Panel();
            configHyperParamLoadButton = new Button();
            configHyperParamSaveButton = new Button();
            configBottomPanel = new Panel();
            configApplyButton = new Button();
            configCancelButton = new Button();
            tabTraining = new TabPage();
            panelLog = new Panel();
            txtLog = new TextBox();
            panelParams = new Panel();
            lblModel = new Label();
            cmbModel = new ComboBox();
            lblDescription = new Label();
            dgvParameters = new DataGridView();
            colParamName = new DataGridViewTextBoxColumn();
            colParamValue = new DataGridViewTextBoxColumn();
            colParamType = new DataGridViewTextBoxColumn();
            colParamDescription = new DataGridViewTextBoxColumn();
            btnRun = new Button();
            btnStop = new Button();
            tabValidation = new TabPage();
            panelValidation = new Panel();
            btnValidationSelectTrainedModel = new Button();
            txtValidationTrainedModelPath = new TextBox();
            lblValidationTrainedModel = new Label();
            lblValidationInputs = new Label();
            dgvValidationInputs = new DataGridView();
            colValidationInputName = new DataGridViewTextBoxColumn();
            colValidationInputValue = new DataGridViewTextBoxColumn();
            lblValidationOutput = new Label();
            txtValidationOutput = new TextBox();
            btnRunPrediction = new Button();
            btnClearValidation = new Button();
            mainTabControl.SuspendLayout();
            tabModels.SuspendLayout();
            panelModelsGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvModels).BeginInit();
            panelModelFolder.SuspendLayout();
            panelModelButtons.SuspendLayout();
            tabConfigure.SuspendLayout();
            configTabControl.SuspendLayout();
            configTabModel.SuspendLayout();
            configTabInputs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)configInputMappingGrid).BeginInit();
            panelInputMappingsButtons.SuspendLayout();
            configTabOutputs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)configOutputGrid).BeginInit();
            configTabParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)configParametersGrid).BeginInit();
            configParamHeader.SuspendLayout();
            configTabHyperParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)configHyperParametersGrid).BeginInit();
            configHyperPanel.SuspendLayout();
            configBottomPanel.SuspendLayout();
            tabTraining.SuspendLayout();
            panelLog.SuspendLayout();
            panelParams.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvParameters).BeginInit();
            tabValidation.SuspendLayout();
            panelValidation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvValidationInputs).BeginInit();
            SuspendLayout();
            // 
            // mainTabControl
            // 
            mainTabControl.Controls.Add(tabModels);
            mainTabControl.Controls.Add(tabConfigure);
            mainTabControl.Controls.Add(tabTraining);
            mainTabControl.Controls.Add(tabValidation);
            mainTabControl.Dock = DockStyle.Fill;
            mainTabControl.Location = new Point(0, 0);
            mainTabControl.Name = "mainTabControl";
            mainTabControl.SelectedIndex = 0;
            mainTabControl.Size = new Size(727, 551);
            mainTabControl.TabIndex = 0;
            // 
            // tabModels
            // 
            tabModels.Controls.Add(panelModelsGrid);
            tabModels.Controls.Add(panelModelButtons);
            tabModels.Controls.Add(panelModelFolder);
            tabModels.Location = new Point(4, 24);
            tabModels.Name = "tabModels";
            tabModels.Padding = new Padding(6);
            tabModels.Size = new Size(719, 523);
            tabModels.TabIndex = 0;
            tabModels.Text = "Models";
            tabModels.UseVisualStyleBackColor = true;
            // 
            // panelModelsGrid
            // 
            panelModelsGrid.Controls.Add(dgvModels);
            panelModelsGrid.Dock = DockStyle.Fill;
            panelModelsGrid.Location = new Point(6, 46);
            panelModelsGrid.Name = "panelModelsGrid";
            panelModelsGrid.Size = new Size(707, 471);
            panelModelsGrid.TabIndex = 2;
            // 
            // dgvModels
            // 
            dgvModels.AllowUserToAddRows = false;
            dgvModels.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvModels.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvModels.Columns.AddRange(new DataGridViewColumn[] { colName, colModelKind, colTrainedData, colInputs, colOutput, colEnabled });
            dgvModels.Dock = DockStyle.Fill;
            dgvModels.Location = new Point(0, 0);
            dgvModels.MultiSelect = false;
            dgvModels.Name = "dgvModels";
            dgvModels.RowHeadersVisible = false;
            dgvModels.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvModels.Size = new Size(707, 471);
            dgvModels.TabIndex = 1;
            dgvModels.SelectionChanged += DgvModels_SelectionChanged;
            dgvModels.DoubleClick += DgvModels_DoubleClick;
            // 
            // colName
            // 
            colName.FillWeight = 15F;
            colName.HeaderText = "Name";
            colName.Name = "colName";
            colName.ReadOnly = true;
            // 
            // colModelKind
            // 
            colModelKind.FillWeight = 15F;
            colModelKind.HeaderText = "Model kind";
            colModelKind.Name = "colModelKind";
            colModelKind.ReadOnly = true;
            // 
            // colTrainedData
            // 
            colTrainedData.FillWeight = 20F;
            colTrainedData.HeaderText = "Trained data";
            colTrainedData.Name = "colTrainedData";
            colTrainedData.ReadOnly = true;
            // 
            // colInputs
            // 
            colInputs.FillWeight = 20F;
            colInputs.HeaderText = "Inputs";
            colInputs.Name = "colInputs";
            colInputs.ReadOnly = true;
            // 
            // colOutput
            // 
            colOutput.FillWeight = 15F;
            colOutput.HeaderText = "Output";
            colOutput.Name = "colOutput";
            colOutput.ReadOnly = true;
            // 
            // colEnabled
            // 
            colEnabled.FillWeight = 8F;
            colEnabled.HeaderText = "Enabled";
            colEnabled.Name = "colEnabled";
            // 
            // panelModelFolder
            // 
            panelModelFolder.Controls.Add(lblModelFolder);
            panelModelFolder.Controls.Add(txtModelFolder);
            panelModelFolder.Controls.Add(btnBrowseModelFolder);
            panelModelFolder.Controls.Add(btnLoadModels);
            panelModelFolder.Dock = DockStyle.Top;
            panelModelFolder.Location = new Point(6, 6);
            panelModelFolder.Name = "panelModelFolder";
            panelModelFolder.Padding = new Padding(8, 4, 8, 4);
            panelModelFolder.Size = new Size(707, 40);
            panelModelFolder.TabIndex = 0;
            // 
            // lblModelFolder
            // 
            lblModelFolder.AutoSize = true;
            lblModelFolder.Location = new Point(14, 11);
            lblModelFolder.Name = "lblModelFolder";
            lblModelFolder.Size = new Size(78, 15);
            lblModelFolder.TabIndex = 0;
            lblModelFolder.Text = "Model folder:";
            // 
            // txtModelFolder
            // 
            txtModelFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtModelFolder.Location = new Point(98, 8);
            txtModelFolder.Name = "txtModelFolder";
            txtModelFolder.ReadOnly = true;
            txtModelFolder.Size = new Size(346, 23);
            txtModelFolder.TabIndex = 1;
            // 
            // btnBrowseModelFolder
            // 
            btnBrowseModelFolder.Location = new Point(465, 7);
            btnBrowseModelFolder.Name = "btnBrowseModelFolder";
            btnBrowseModelFolder.Size = new Size(107, 25);
            btnBrowseModelFolder.TabIndex = 2;
            btnBrowseModelFolder.Text = "Browse...";
            btnBrowseModelFolder.UseVisualStyleBackColor = true;
            btnBrowseModelFolder.Click += BtnBrowseModelFolder_Click;
            // 
            // btnLoadModels
            // 
            btnLoadModels.Location = new Point(578, 6);
            btnLoadModels.Name = "btnLoadModels";
            btnLoadModels.Size = new Size(118, 25);
            btnLoadModels.TabIndex = 3;
            btnLoadModels.Text = "Load models";
            btnLoadModels.UseVisualStyleBackColor = true;
            btnLoadModels.Click += BtnLoadModels_Click;
            // 
            // panelModelButtons
            // 
            panelModelButtons.Controls.Add(btnAddModel);
            panelModelButtons.Controls.Add(btnConfigure);
            panelModelButtons.Controls.Add(btnRemoveModel);
            panelModelButtons.Controls.Add(btnRefreshModels);
            panelModelButtons.Controls.Add(btnSaveConfig);
            panelModelButtons.Controls.Add(btnLoadConfig);
            panelModelButtons.Dock = DockStyle.Bottom;
            panelModelButtons.Location = new Point(6, 477);
            panelModelButtons.Name = "panelModelButtons";
            panelModelButtons.Size = new Size(707, 40);
            panelModelButtons.TabIndex = 3;
            // 
            // btnAddModel
            // 
            btnAddModel.Location = new Point(0, 8);
            btnAddModel.Name = "btnAddModel";
            btnAddModel.Size = new Size(80, 25);
            btnAddModel.TabIndex = 0;
            btnAddModel.Text = "Add";
            btnAddModel.UseVisualStyleBackColor = true;
            btnAddModel.Click += BtnAddModel_Click;
            // 
            // btnConfigure
            // 
            btnConfigure.Location = new Point(86, 8);
            btnConfigure.Name = "btnConfigure";
            btnConfigure.Size = new Size(80, 25);
            btnConfigure.TabIndex = 1;
            btnConfigure.Text = "Configure";
            btnConfigure.UseVisualStyleBackColor = true;
            btnConfigure.Click += BtnConfigure_Click;
            // 
            // btnRemoveModel
            // 
            btnRemoveModel.Location = new Point(172, 8);
            btnRemoveModel.Name = "btnRemoveModel";
            btnRemoveModel.Size = new Size(80, 25);
            btnRemoveModel.TabIndex = 2;
            btnRemoveModel.Text = "Remove";
            btnRemoveModel.UseVisualStyleBackColor = true;
            btnRemoveModel.Click += BtnRemoveModel_Click;
            // 
            // btnRefreshModels
            // 
            btnRefreshModels.Location = new Point(258, 8);
            btnRefreshModels.Name = "btnRefreshModels";
            btnRefreshModels.Size = new Size(80, 25);
            btnRefreshModels.TabIndex = 3;
            btnRefreshModels.Text = "Refresh";
            btnRefreshModels.UseVisualStyleBackColor = true;
            btnRefreshModels.Click += BtnRefreshModels_Click;
            // 
            // btnSaveConfig
            // 
            btnSaveConfig.Location = new Point(344, 8);
            btnSaveConfig.Name = "btnSaveConfig";
            btnSaveConfig.Size = new Size(110, 25);
            btnSaveConfig.TabIndex = 4;
            btnSaveConfig.Text = "Save config...";
            btnSaveConfig.UseVisualStyleBackColor = true;
            btnSaveConfig.Click += BtnSaveConfig_Click;
            // 
            // btnLoadConfig
            // 
            btnLoadConfig.Location = new Point(460, 8);
            btnLoadConfig.Name = "btnLoadConfig";
            btnLoadConfig.Size = new Size(110, 25);
            btnLoadConfig.TabIndex = 5;
            btnLoadConfig.Text = "Load config...";
            btnLoadConfig.UseVisualStyleBackColor = true;
            btnLoadConfig.Click += BtnLoadConfig_Click;
            // 
            // tabConfigure
            // 
            tabConfigure.Controls.Add(configTabControl);
            tabConfigure.Controls.Add(configBottomPanel);
            tabConfigure.Location = new Point(4, 24);
            tabConfigure.Name = "tabConfigure";
            tabConfigure.Padding = new Padding(6);
            tabConfigure.Size = new Size(719, 523);
            tabConfigure.TabIndex = 1;
            tabConfigure.Text = "Configure";
            tabConfigure.UseVisualStyleBackColor = true;
            // 
            // configTabControl
            // 
            configTabControl.Controls.Add(configTabModel);
            configTabControl.Controls.Add(configTabInputs);
            configTabControl.Controls.Add(configTabOutputs);
            configTabControl.Controls.Add(configTabParameters);
            configTabControl.Controls.Add(configTabHyperParameters);
            configTabControl.Dock = DockStyle.Fill;
            configTabControl.Location = new Point(6, 6);
            configTabControl.Name = "configTabControl";
            configTabControl.SelectedIndex = 0;
            configTabControl.Size = new Size(707, 467);
            configTabControl.TabIndex = 0;
            // 
            // configTabModel
            // 
            configTabModel.Controls.Add(cmbModelsList);
            configTabModel.Controls.Add(ModelDescriptionRichTextBox);
            configTabModel.Controls.Add(configLblDescription);
            configTabModel.Controls.Add(configLblName);
            configTabModel.Controls.Add(configLblCategory);
            configTabModel.Controls.Add(configCategoryCombo);
            configTabModel.Controls.Add(configLblModelType);
            configTabModel.Controls.Add(configModelTypeCombo);
            configTabModel.Controls.Add(configLblData);
            configTabModel.Controls.Add(configTrainedDataPathTextBox);
            configTabModel.Controls.Add(configSelectTrainedDataButton);
            configTabModel.Location = new Point(4, 24);
            configTabModel.Name = "configTabModel";
            configTabModel.Padding = new Padding(6);
            configTabModel.Size = new Size(699, 439);
            configTabModel.TabIndex = 0;
            configTabModel.Text = "Model";
            // 
            // cmbModelsList
            // 
            cmbModelsList.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbModelsList.Location = new Point(156, 125);
            cmbModelsList.Name = "cmbModelsList";
            cmbModelsList.Size = new Size(200, 23);
            cmbModelsList.TabIndex = 12;
            // 
            // ModelDescriptionRichTextBox
            // 
            ModelDescriptionRichTextBox.Location = new Point(156, 178);
            ModelDescriptionRichTextBox.Name = "ModelDescriptionRichTextBox";
            ModelDescriptionRichTextBox.ReadOnly = true;
            ModelDescriptionRichTextBox.Size = new Size(330, 66);
            ModelDescriptionRichTextBox.TabIndex = 11;
            ModelDescriptionRichTextBox.Text = "";
            // 
            // configLblDescription
            // 
            configLblDescription.AutoSize = true;
            configLblDescription.Location = new Point(22, 193);
            configLblDescription.Name = "configLblDescription";
            configLblDescription.Size = new Size(67, 15);
            configLblDescription.TabIndex = 10;
            configLblDescription.Text = "Description";
            // 
            // configLblName
            // 
            configLblName.AutoSize = true;
            configLblName.Location = new Point(22, 125);
            configLblName.Name = "configLblName";
            configLblName.Size = new Size(39, 15);
            configLblName.TabIndex = 0;
            configLblName.Text = "Name";
            // 
            // configLblCategory
            // 
            configLblCategory.AutoSize = true;
            configLblCategory.Location = new Point(20, 25);
            configLblCategory.Name = "configLblCategory";
            configLblCategory.Size = new Size(55, 15);
            configLblCategory.TabIndex = 2;
            configLblCategory.Text = "Category";
            // 
            // configCategoryCombo
            // 
            configCategoryCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            configCategoryCombo.Location = new Point(20, 59);
            configCategoryCombo.Name = "configCategoryCombo";
            configCategoryCombo.Size = new Size(200, 23);
            configCategoryCombo.TabIndex = 3;
            // 
            // configLblModelType
            // 
            configLblModelType.AutoSize = true;
            configLblModelType.Location = new Point(293, 25);
            configLblModelType.Name = "configLblModelType";
            configLblModelType.Size = new Size(67, 15);
            configLblModelType.TabIndex = 4;
            configLblModelType.Text = "Model type";
            // 
            // configModelTypeCombo
            // 
            configModelTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            configModelTypeCombo.Location = new Point(293, 59);
            configModelTypeCombo.Name = "configModelTypeCombo";
            configModelTypeCombo.Size = new Size(200, 23);
            configModelTypeCombo.TabIndex = 5;
            // 
            // configLblData
            // 
            configLblData.AutoSize = true;
            configLblData.Location = new Point(22, 294);
            configLblData.Name = "configLblData";
            configLblData.Size = new Size(77, 15);
            configLblData.TabIndex = 6;
            configLblData.Text = "Training Data";
            // 
            // configTrainedDataPathTextBox
            // 
            configTrainedDataPathTextBox.Location = new Point(156, 294);
            configTrainedDataPathTextBox.Name = "configTrainedDataPathTextBox";
            configTrainedDataPathTextBox.ReadOnly = true;
            configTrainedDataPathTextBox.Size = new Size(200, 23);
            configTrainedDataPathTextBox.TabIndex = 7;
            // 
            // configSelectTrainedDataButton
            // 
            configSelectTrainedDataButton.Location = new Point(384, 294);
            configSelectTrainedDataButton.Name = "configSelectTrainedDataButton";
            configSelectTrainedDataButton.Size = new Size(80, 25);
            configSelectTrainedDataButton.TabIndex = 8;
            configSelectTrainedDataButton.Text = "Select...";
            configSelectTrainedDataButton.UseVisualStyleBackColor = true;
            // 
            // configTabInputs
            // 
            configTabInputs.Controls.Add(configInputMappingGrid);
            configTabInputs.Controls.Add(panelInputMappingsButtons);
            configTabInputs.Location = new Point(4, 24);
            configTabInputs.Name = "configTabInputs";
            configTabInputs.Padding = new Padding(6);
            configTabInputs.Size = new Size(699, 439);
            configTabInputs.TabIndex = 1;
            configTabInputs.Text = "Inputs";
            // 
            // configInputMappingGrid
            // 
            configInputMappingGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            configInputMappingGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            configInputMappingGrid.Columns.AddRange(new DataGridViewColumn[] { configColInputName, configColInputDataSource });
            configInputMappingGrid.Dock = DockStyle.Fill;
            configInputMappingGrid.Location = new Point(6, 6);
            configInputMappingGrid.Name = "configInputMappingGrid";
            configInputMappingGrid.RowHeadersVisible = false;
            configInputMappingGrid.Size = new Size(687, 387);
            configInputMappingGrid.TabIndex = 0;
            // 
            // configColInputName
            // 
            configColInputName.FillWeight = 40F;
            configColInputName.HeaderText = "ML Input";
            configColInputName.Name = "configColInputName";
            configColInputName.ReadOnly = true;
            // 
            // configColInputDataSource
            // 
            configColInputDataSource.FillWeight = 60F;
            configColInputDataSource.HeaderText = "Data source";
            configColInputDataSource.Name = "configColInputDataSource";
            // 
            // panelInputMappingsButtons
            // 
            panelInputMappingsButtons.Controls.Add(btnSaveInputMappings);
            panelInputMappingsButtons.Controls.Add(btnLoadInputMappings);
            panelInputMappingsButtons.Dock = DockStyle.Bottom;
            panelInputMappingsButtons.Location = new Point(6, 393);
            panelInputMappingsButtons.Name = "panelInputMappingsButtons";
            panelInputMappingsButtons.Size = new Size(687, 40);
            panelInputMappingsButtons.TabIndex = 1;
            // 
            // btnSaveInputMappings
            // 
            btnSaveInputMappings.Location = new Point(0, 8);
            btnSaveInputMappings.Name = "btnSaveInputMappings";
            btnSaveInputMappings.Size = new Size(110, 25);
            btnSaveInputMappings.TabIndex = 0;
            btnSaveInputMappings.Text = "Save mappings...";
            btnSaveInputMappings.UseVisualStyleBackColor = true;
            btnSaveInputMappings.Click += BtnSaveInputMappings_Click;
            // 
            // btnLoadInputMappings
            // 
            btnLoadInputMappings.Location = new Point(118, 8);
            btnLoadInputMappings.Name = "btnLoadInputMappings";
            btnLoadInputMappings.Size = new Size(110, 25);
            btnLoadInputMappings.TabIndex = 1;
            btnLoadInputMappings.Text = "Load mappings...";
            btnLoadInputMappings.UseVisualStyleBackColor = true;
            btnLoadInputMappings.Click += BtnLoadInputMappings_Click;
            // 
            // configTabOutputs
            // 
            configTabOutputs.Controls.Add(configOutputGrid);
            configTabOutputs.Location = new Point(4, 24);
            configTabOutputs.Name = "configTabOutputs";
            configTabOutputs.Padding = new Padding(6);
            configTabOutputs.Size = new Size(699, 439);
            configTabOutputs.TabIndex = 2;
            configTabOutputs.Text = "Outputs";
            // 
            // configOutputGrid
            // 
            configOutputGrid.AllowUserToAddRows = false;
            configOutputGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            configOutputGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            configOutputGrid.Columns.AddRange(new DataGridViewColumn[] { configColOutputName, configColOutputDataSource });
            configOutputGrid.Dock = DockStyle.Fill;
            configOutputGrid.Location = new Point(6, 6);
            configOutputGrid.Name = "configOutputGrid";
            configOutputGrid.RowHeadersVisible = false;
            configOutputGrid.Size = new Size(687, 427);
            configOutputGrid.TabIndex = 0;
            // 
            // configColOutputName
            // 
            configColOutputName.FillWeight = 30F;
            configColOutputName.HeaderText = "Output";
            configColOutputName.Name = "configColOutputName";
            configColOutputName.ReadOnly = true;
            // 
            // configColOutputDataSource
            // 
            configColOutputDataSource.FillWeight = 70F;
            configColOutputDataSource.HeaderText = "Data source";
            configColOutputDataSource.Name = "configColOutputDataSource";
            // 
            // configTabParameters
            // 
            configTabParameters.Controls.Add(configParametersGrid);
            configTabParameters.Controls.Add(configParamHeader);
            configTabParameters.Location = new Point(4, 24);
            configTabParameters.Name = "configTabParameters";
            configTabParameters.Padding = new Padding(6);
            configTabParameters.Size = new Size(699, 439);
            configTabParameters.TabIndex = 3;
            configTabParameters.Text = "Parameters";
            // 
            // configParametersGrid
            // 
            configParametersGrid.AllowUserToAddRows = false;
            configParametersGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            configParametersGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            configParametersGrid.Columns.AddRange(new DataGridViewColumn[] { configColParamName, configColParamType, configColParamValue });
            configParametersGrid.Dock = DockStyle.Fill;
            configParametersGrid.Location = new Point(6, 56);
            configParametersGrid.Name = "configParametersGrid";
            configParametersGrid.RowHeadersVisible = false;
            configParametersGrid.Size = new Size(687, 377);
            configParametersGrid.TabIndex = 0;
            // 
            // configColParamName
            // 
            configColParamName.FillWeight = 40F;
            configColParamName.HeaderText = "Parameter";
            configColParamName.Name = "configColParamName";
            configColParamName.ReadOnly = true;
            // 
            // configColParamType
            // 
            configColParamType.FillWeight = 20F;
            configColParamType.HeaderText = "Type";
            configColParamType.Name = "configColParamType";
            configColParamType.ReadOnly = true;
            // 
            // configColParamValue
            // 
            configColParamValue.FillWeight = 40F;
            configColParamValue.HeaderText = "Value";
            configColParamValue.Name = "configColParamValue";
            // 
            // configParamHeader
            // 
            configParamHeader.Controls.Add(configLoadTemplateLabel);
            configParamHeader.Controls.Add(configTemplateCombo);
            configParamHeader.Controls.Add(configLoadTemplateButton);
            configParamHeader.Controls.Add(configSaveAsTemplateButton);
            configParamHeader.Dock = DockStyle.Top;
            configParamHeader.Location = new Point(6, 6);
            configParamHeader.Name = "configParamHeader";
            configParamHeader.Size = new Size(687, 50);
            configParamHeader.TabIndex = 1;
            // 
            // configLoadTemplateLabel
            // 
            configLoadTemplateLabel.AutoSize = true;
            configLoadTemplateLabel.Location = new Point(10, 15);
            configLoadTemplateLabel.Name = "configLoadTemplateLabel";
            configLoadTemplateLabel.Size = new Size(86, 15);
            configLoadTemplateLabel.TabIndex = 0;
            configLoadTemplateLabel.Text = "Load template:";
            // 
            // configTemplateCombo
            // 
            configTemplateCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            configTemplateCombo.Location = new Point(115, 12);
            configTemplateCombo.Name = "configTemplateCombo";
            configTemplateCombo.Size = new Size(200, 23);
            configTemplateCombo.TabIndex = 1;
            // 
            // configLoadTemplateButton
            // 
            configLoadTemplateButton.Location = new Point(465, 10);
            configLoadTemplateButton.Name = "configLoadTemplateButton";
            configLoadTemplateButton.Size = new Size(70, 25);
            configLoadTemplateButton.TabIndex = 2;
            configLoadTemplateButton.Text = "Load";
            configLoadTemplateButton.UseVisualStyleBackColor = true;
            // 
            // configSaveAsTemplateButton
            // 
            configSaveAsTemplateButton.Location = new Point(554, 10);
            configSaveAsTemplateButton.Name = "configSaveAsTemplateButton";
            configSaveAsTemplateButton.Size = new Size(120, 25);
            configSaveAsTemplateButton.TabIndex = 3;
            configSaveAsTemplateButton.Text = "Save as template...";
            configSaveAsTemplateButton.UseVisualStyleBackColor = true;
            // 
            // configTabHyperParameters
            // 
            configTabHyperParameters.Controls.Add(configHyperParametersGrid);
            configTabHyperParameters.Controls.Add(configHyperPanel);
            configTabHyperParameters.Location = new Point(4, 24);
            configTabHyperParameters.Name = "configTabHyperParameters";
            configTabHyperParameters.Padding = new Padding(6);
            configTabHyperParameters.Size = new Size(699, 439);
            configTabHyperParameters.TabIndex = 4;
            configTabHyperParameters.Text = "Model configurations";
            // 
            // configHyperParametersGrid
            // 
            configHyperParametersGrid.AllowUserToAddRows = false;
            configHyperParametersGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            configHyperParametersGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            configHyperParametersGrid.Columns.AddRange(new DataGridViewColumn[] { configColHyperParamName, configColHyperParamType, configColHyperParamValue });
            configHyperParametersGrid.Dock = DockStyle.Fill;
            configHyperParametersGrid.Location = new Point(6, 6);
            configHyperParametersGrid.Name = "configHyperParametersGrid";
            configHyperParametersGrid.RowHeadersVisible = false;
            configHyperParametersGrid.Size = new Size(687, 383);
            configHyperParametersGrid.TabIndex = 0;
            // 
            // configColHyperParamName
            // 
            configColHyperParamName.FillWeight = 40F;
            configColHyperParamName.HeaderText = "Hyperparameter";
            configColHyperParamName.Name = "configColHyperParamName";
            configColHyperParamName.ReadOnly = true;
            // 
            // configColHyperParamType
            // 
            configColHyperParamType.FillWeight = 20F;
            configColHyperParamType.HeaderText = "Type";
            configColHyperParamType.Name = "configColHyperParamType";
            configColHyperParamType.ReadOnly = true;
            // 
            // configColHyperParamValue
            // 
            configColHyperParamValue.FillWeight = 40F;
            configColHyperParamValue.HeaderText = "Value";
            configColHyperParamValue.Name = "configColHyperParamValue";
            // 
            // configHyperPanel
            // 
            configHyperPanel.Controls.Add(configHyperParamLoadButton);
            configHyperPanel.Controls.Add(configHyperParamSaveButton);
            configHyperPanel.Dock = DockStyle.Bottom;
            configHyperPanel.Location = new Point(6, 389);
            configHyperPanel.Name = "configHyperPanel";
            configHyperPanel.Size = new Size(687, 44);
            configHyperPanel.TabIndex = 1;
            // 
            // configHyperParamLoadButton
            // 
            configHyperParamLoadButton.Location = new Point(10, 10);
            configHyperParamLoadButton.Name = "configHyperParamLoadButton";
            configHyperParamLoadButton.Size = new Size(100, 25);
            configHyperParamLoadButton.TabIndex = 0;
            configHyperParamLoadButton.Text = "Load template";
            configHyperParamLoadButton.UseVisualStyleBackColor = true;
            // 
            // configHyperParamSaveButton
            // 
            configHyperParamSaveButton.Location = new Point(120, 10);
            configHyperParamSaveButton.Name = "configHyperParamSaveButton";
            configHyperParamSaveButton.Size = new Size(120, 25);
            configHyperParamSaveButton.TabIndex = 1;
            configHyperParamSaveButton.Text = "Save as template";
            configHyperParamSaveButton.UseVisualStyleBackColor = true;
            // 
            // configBottomPanel
            // 
            configBottomPanel.Controls.Add(configApplyButton);
            configBottomPanel.Controls.Add(configCancelButton);
            configBottomPanel.Dock = DockStyle.Bottom;
            configBottomPanel.Location = new Point(6, 473);
            configBottomPanel.Name = "configBottomPanel";
            configBottomPanel.Size = new Size(707, 44);
            configBottomPanel.TabIndex = 1;
            // 
            // configApplyButton
            // 
            configApplyButton.Location = new Point(12, 8);
            configApplyButton.Name = "configApplyButton";
            configApplyButton.Size = new Size(80, 28);
            configApplyButton.TabIndex = 0;
            configApplyButton.Text = "Apply";
            configApplyButton.UseVisualStyleBackColor = true;
            configApplyButton.Click += Configurator_ApplyClicked;
            // 
            // configCancelButton
            // 
            configCancelButton.Location = new Point(98, 8);
            configCancelButton.Name = "configCancelButton";
            configCancelButton.Size = new Size(80, 28);
            configCancelButton.TabIndex = 1;
            configCancelButton.Text = "Cancel";
            configCancelButton.UseVisualStyleBackColor = true;
            configCancelButton.Visible = false;
            // 
            // tabTraining
            // 
            tabTraining.Controls.Add(panelLog);
            tabTraining.Controls.Add(panelParams);
            tabTraining.Location = new Point(4, 24);
            tabTraining.Name = "tabTraining";
            tabTraining.Padding = new Padding(6);
            tabTraining.Size = new Size(719, 523);
            tabTraining.TabIndex = 2;
            tabTraining.Text = "Training";
            tabTraining.UseVisualStyleBackColor = true;
            // 
            // panelLog
            // 
            panelLog.Controls.Add(txtLog);
            panelLog.Dock = DockStyle.Fill;
            panelLog.Location = new Point(6, 292);
            panelLog.Name = "panelLog";
            panelLog.Size = new Size(707, 225);
            panelLog.TabIndex = 1;
            // 
            // txtLog
            // 
            txtLog.Dock = DockStyle.Fill;
            txtLog.Location = new Point(0, 0);
            txtLog.Multiline = true;
            txtLog.Name = "txtLog";
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;
            txtLog.Size = new Size(707, 225);
            txtLog.TabIndex = 0;
            txtLog.WordWrap = false;
            // 
            // panelParams
            // 
            panelParams.Controls.Add(lblModel);
            panelParams.Controls.Add(cmbModel);
            panelParams.Controls.Add(lblDescription);
            panelParams.Controls.Add(dgvParameters);
            panelParams.Controls.Add(btnRun);
            panelParams.Controls.Add(btnStop);
            panelParams.Dock = DockStyle.Top;
            panelParams.Location = new Point(6, 6);
            panelParams.Name = "panelParams";
            panelParams.Padding = new Padding(8);
            panelParams.Size = new Size(707, 286);
            panelParams.TabIndex = 0;
            // 
            // lblModel
            // 
            lblModel.AutoSize = true;
            lblModel.Location = new Point(11, 14);
            lblModel.Name = "lblModel";
            lblModel.Size = new Size(140, 15);
            lblModel.TabIndex = 0;
            lblModel.Text = "Selected Trainned model:";
            // 
            // cmbModel
            // 
            cmbModel.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbModel.Location = new Point(201, 11);
            cmbModel.Name = "cmbModel";
            cmbModel.Size = new Size(220, 23);
            cmbModel.TabIndex = 1;
            cmbModel.SelectedIndexChanged += CmbModel_SelectedIndexChanged;
            // 
            // lblDescription
            // 
            lblDescription.AutoSize = true;
            lblDescription.Location = new Point(11, 42);
            lblDescription.MaximumSize = new Size(500, 0);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(0, 15);
            lblDescription.TabIndex = 2;
            // 
            // dgvParameters
            // 
            dgvParameters.AllowUserToAddRows = false;
            dgvParameters.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvParameters.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvParameters.Columns.AddRange(new DataGridViewColumn[] { colParamName, colParamValue, colParamType, colParamDescription });
            dgvParameters.Location = new Point(11, 60);
            dgvParameters.Name = "dgvParameters";
            dgvParameters.RowHeadersVisible = false;
            dgvParameters.Size = new Size(685, 173);
            dgvParameters.TabIndex = 3;
            // 
            // colParamName
            // 
            colParamName.HeaderText = "Name";
            colParamName.Name = "colParamName";
            colParamName.ReadOnly = true;
            // 
            // colParamValue
            // 
            colParamValue.HeaderText = "Value";
            colParamValue.Name = "colParamValue";
            // 
            // colParamType
            // 
            colParamType.HeaderText = "Type";
            colParamType.Name = "colParamType";
            colParamType.ReadOnly = true;
            // 
            // colParamDescription
            // 
            colParamDescription.HeaderText = "Description";
            colParamDescription.Name = "colParamDescription";
            colParamDescription.ReadOnly = true;
            // 
            // btnRun
            // 
            btnRun.Location = new Point(11, 247);
            btnRun.Name = "btnRun";
            btnRun.Size = new Size(100, 28);
            btnRun.TabIndex = 4;
            btnRun.Text = "Run training";
            btnRun.UseVisualStyleBackColor = true;
            btnRun.Click += BtnRun_Click;
            // 
            // btnStop
            // 
            btnStop.Enabled = false;
            btnStop.Location = new Point(596, 247);
            btnStop.Name = "btnStop";
            btnStop.Size = new Size(100, 28);
            btnStop.TabIndex = 5;
            btnStop.Text = "Stop";
            btnStop.UseVisualStyleBackColor = true;
            btnStop.Click += BtnStop_Click;
            // 
            // tabValidation
            // 
            tabValidation.Controls.Add(panelValidation);
            tabValidation.Location = new Point(4, 24);
            tabValidation.Name = "tabValidation";
            tabValidation.Padding = new Padding(6);
            tabValidation.Size = new Size(719, 523);
            tabValidation.TabIndex = 3;
            tabValidation.Text = "Validation";
            tabValidation.UseVisualStyleBackColor = true;
            // 
            // panelValidation
            // 
            panelValidation.Controls.Add(btnValidationSelectTrainedModel);
            panelValidation.Controls.Add(txtValidationTrainedModelPath);
            panelValidation.Controls.Add(lblValidationTrainedModel);
            panelValidation.Controls.Add(lblValidationInputs);
            panelValidation.Controls.Add(dgvValidationInputs);
            panelValidation.Controls.Add(lblValidationOutput);
            panelValidation.Controls.Add(txtValidationOutput);
            panelValidation.Controls.Add(btnRunPrediction);
            panelValidation.Controls.Add(btnClearValidation);
            panelValidation.Dock = DockStyle.Fill;
            panelValidation.Location = new Point(6, 6);
            panelValidation.Name = "panelValidation";
            panelValidation.Padding = new Padding(8);
            panelValidation.Size = new Size(707, 511);
            panelValidation.TabIndex = 0;
            // 
            // btnValidationSelectTrainedModel
            // 
            btnValidationSelectTrainedModel.Location = new Point(616, 10);
            btnValidationSelectTrainedModel.Name = "btnValidationSelectTrainedModel";
            btnValidationSelectTrainedModel.Size = new Size(80, 25);
            btnValidationSelectTrainedModel.TabIndex = 0;
            btnValidationSelectTrainedModel.Text = "Select...";
            btnValidationSelectTrainedModel.UseVisualStyleBackColor = true;
            // 
            // txtValidationTrainedModelPath
            // 
            txtValidationTrainedModelPath.Location = new Point(145, 11);
            txtValidationTrainedModelPath.Name = "txtValidationTrainedModelPath";
            txtValidationTrainedModelPath.ReadOnly = true;
            txtValidationTrainedModelPath.Size = new Size(465, 23);
            txtValidationTrainedModelPath.TabIndex = 1;
            // 
            // lblValidationTrainedModel
            // 
            lblValidationTrainedModel.AutoSize = true;
            lblValidationTrainedModel.Location = new Point(11, 14);
            lblValidationTrainedModel.Name = "lblValidationTrainedModel";
            lblValidationTrainedModel.Size = new Size(118, 15);
            lblValidationTrainedModel.TabIndex = 2;
            lblValidationTrainedModel.Text = "Select trained model:";
            // 
            // lblValidationInputs
            // 
            lblValidationInputs.AutoSize = true;
            lblValidationInputs.Location = new Point(11, 48);
            lblValidationInputs.Name = "lblValidationInputs";
            lblValidationInputs.Size = new Size(208, 15);
            lblValidationInputs.TabIndex = 3;
            lblValidationInputs.Text = "Model inputs (enter values to predict):";
            // 
            // dgvValidationInputs
            // 
            dgvValidationInputs.AllowUserToAddRows = false;
            dgvValidationInputs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvValidationInputs.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvValidationInputs.Columns.AddRange(new DataGridViewColumn[] { colValidationInputName, colValidationInputValue });
            dgvValidationInputs.Location = new Point(11, 72);
            dgvValidationInputs.Name = "dgvValidationInputs";
            dgvValidationInputs.RowHeadersVisible = false;
            dgvValidationInputs.Size = new Size(685, 186);
            dgvValidationInputs.TabIndex = 4;
            // 
            // colValidationInputName
            // 
            colValidationInputName.FillWeight = 40F;
            colValidationInputName.HeaderText = "Input";
            colValidationInputName.Name = "colValidationInputName";
            colValidationInputName.ReadOnly = true;
            // 
            // colValidationInputValue
            // 
            colValidationInputValue.FillWeight = 60F;
            colValidationInputValue.HeaderText = "Value";
            colValidationInputValue.Name = "colValidationInputValue";
            // 
            // lblValidationOutput
            // 
            lblValidationOutput.AutoSize = true;
            lblValidationOutput.Location = new Point(11, 271);
            lblValidationOutput.Name = "lblValidationOutput";
            lblValidationOutput.Size = new Size(48, 15);
            lblValidationOutput.TabIndex = 5;
            lblValidationOutput.Text = "Output:";
            // 
            // txtValidationOutput
            // 
            txtValidationOutput.Location = new Point(11, 291);
            txtValidationOutput.Multiline = true;
            txtValidationOutput.Name = "txtValidationOutput";
            txtValidationOutput.ReadOnly = true;
            txtValidationOutput.Size = new Size(685, 163);
            txtValidationOutput.TabIndex = 6;
            // 
            // btnRunPrediction
            // 
            btnRunPrediction.Location = new Point(11, 472);
            btnRunPrediction.Name = "btnRunPrediction";
            btnRunPrediction.Size = new Size(120, 28);
            btnRunPrediction.TabIndex = 7;
            btnRunPrediction.Text = "Run prediction";
            btnRunPrediction.UseVisualStyleBackColor = true;
            btnRunPrediction.Click += BtnRunPrediction_Click;
            // 
            // btnClearValidation
            // 
            btnClearValidation.Location = new Point(616, 472);
            btnClearValidation.Name = "btnClearValidation";
            btnClearValidation.Size = new Size(80, 28);
            btnClearValidation.TabIndex = 8;
            btnClearValidation.Text = "Clear";
            btnClearValidation.UseVisualStyleBackColor = true;
            btnClearValidation.Click += BtnClearValidation_Click;
            // 
            // Trainer
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mainTabControl);
            Dock = DockStyle.Fill;
            MinimumSize = new Size(600, 450);
            Name = "Trainer";
            Load += Trainer_Load;
            mainTabControl.ResumeLayout(false);
            tabModels.ResumeLayout(false);
            panelModelsGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dgvModels).EndInit();
            panelModelFolder.ResumeLayout(false);
            panelModelFolder.PerformLayout();
            panelModelButtons.ResumeLayout(false);
            tabConfigure.ResumeLayout(false);
            configTabControl.ResumeLayout(false);
            configTabModel.ResumeLayout(false);
            configTabModel.PerformLayout();
            configTabInputs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)configInputMappingGrid).EndInit();
            panelInputMappingsButtons.ResumeLayout(false);
            configTabOutputs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)configOutputGrid).EndInit();
            configTabParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)configParametersGrid).EndInit();
            configParamHeader.ResumeLayout(false);
            configParamHeader.PerformLayout();
            configTabHyperParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)configHyperParametersGrid).EndInit();
            configHyperPanel.ResumeLayout(false);
            configBottomPanel.ResumeLayout(false);
            tabTraining.ResumeLayout(false);
            panelLog.ResumeLayout(false);
            panelLog.PerformLayout();
            panelParams.ResumeLayout(false);
            panelParams.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvParameters).EndInit();
            tabValidation.ResumeLayout(false);
            panelValidation.ResumeLayout(false);
            panelValidation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvValidationInputs).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
