/*
 * Lists every file under the training data folder and its subfolders, relative to the folder,
 * with the current file selected. OK gives the chosen file's full path and file name.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Designer.Modules.MachineLearning
{
    public sealed class SelectTrainingDataDialog : Form
    {
        private readonly ListBox _fileList;
        private string _dataFolder = string.Empty;
        private string? _selectedPath;

        public string? SelectedFilePath { get; private set; }
        public string? SelectedFileName { get; private set; }

        public SelectTrainingDataDialog()
        {
            Text = "Select Training Data";
            Size = new Size(480, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            _fileList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            _fileList.DoubleClick += (_, _) => OnOkClick(this, EventArgs.Empty);

            var buttonPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Height = 40,
                Padding = new Padding(0, 6, 12, 0)
            };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80 };
            var okButton = new Button { Text = "OK", Width = 80 };
            okButton.Click += OnOkClick;
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(okButton);

            Controls.Add(_fileList);
            Controls.Add(buttonPanel);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Load += (_, _) => FillFileList();
        }

        public void SetDataFolder(string folder) => _dataFolder = folder ?? string.Empty;

        public void SetSelectedPath(string? path) => _selectedPath = path;

        private void FillFileList()
        {
            _fileList.Items.Clear();
            if (!Directory.Exists(_dataFolder))
                return;
            string root = Path.GetFullPath(_dataFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                _fileList.Items.Add(file.Substring(root.Length));
            if (!string.IsNullOrEmpty(_selectedPath))
            {
                string selected = Path.GetFullPath(Path.Combine(root, _selectedPath));
                if (selected.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    _fileList.SelectedItem = selected.Substring(root.Length);
            }
        }

        private void OnOkClick(object? sender, EventArgs e)
        {
            if (_fileList.SelectedItem is not string relative)
                return;
            SelectedFilePath = Path.Combine(_dataFolder, relative);
            SelectedFileName = Path.GetFileName(relative);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
