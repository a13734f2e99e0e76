/*
 * Tests the machine-learning part of the designer against the one model plug-in found in the
 * Models folder under the test's base directory, and against a model defined here. One test drives
 * the Trainer control through adding models, configuring, training, predicting and removing. Other
 * tests call ModelTrainer directly to check stopping and refusal of overlapping runs. Further
 * tests cover the schemas ModelKindCatalog builds from the plug-in, a save and load through
 * ModelConfigurationSerializer, and per-kind templates in MLTemplateStorage. Each test gets a new
 * temp folder that Dispose deletes. The UI test writes to the MLPaths folders instead.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Designer.Modules.MachineLearning;
using Designer.Modules.MachineLearning.Models;
using ML.SDK.Models;
using Xunit;

namespace Designer.Tests
{
    public class MachineLearningTests : IDisposable
    {
        /// <summary>
        /// Two tests call Assert.Single on the models loaded from here, so exactly one plug-in must
        /// be in this folder.
        /// </summary>
        private static readonly string ModelsFolder = Path.Combine(AppContext.BaseDirectory, "Models");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "designer-ml-" + Guid.NewGuid().ToString("N"));

        public MachineLearningTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>Rows of y = 2a - 3b + 7 over a small grid of a and b.</summary>
        private static string LineCsv() =>
            "a,b,y\n" + string.Join("\n", Enumerable.Range(0, 25).Select(i => (A: i % 5, B: i / 5))
                .Select(p => $"{p.A},{p.B},{2 * p.A - 3 * p.B + 7}"));

        [Fact]
        public void TrainerButtonsConfigureTrainPredictAndRemoveModels() => UiHelpers.OnUiThread(() =>
        {
            Directory.CreateDirectory(MLPaths.TrainedDataFolder);
            // The data dialog is expected to list files from MLPaths.TrainedDataFolder, and the
            // test picks "line.csv" from it.
            File.WriteAllText(Path.Combine(MLPaths.TrainedDataFolder, "line.csv"), LineCsv());
            using var form = new Form { Size = new Size(900, 700) };
            var trainer = new Trainer();
            form.Controls.Add(trainer);
            form.Show();
            Application.DoEvents();
            T Named<T>(string name) where T : Control => UiHelpers.Find<T>(trainer, c => c.Name == name);
            var tabs = Named<TabControl>("mainTabControl");
            var models = Named<DataGridView>("dgvModels");
            // Layout check: the folder text box must end to the left of its browse button.
            Assert.True(Named<TextBox>("txtModelFolder").Right < Named<Button>("btnBrowseModelFolder").Left);

            UiHelpers.ClickButton(trainer, "Add");
            tabs.SelectedTab = Named<TabPage>("tabModels");
            UiHelpers.ClickButton(trainer, "Add");
            Assert.Equal(2, models.Rows.Count);
            // After Add, the trainer is expected to switch to the Configure tab and show two model
            // rows.
            Assert.Same(Named<TabPage>("tabConfigure"), tabs.SelectedTab);

            UiHelpers.DriveDialog<SelectTrainingDataDialog>(() => UiHelpers.ClickButton(trainer, "Select..."), dialog =>
            {
                UiHelpers.Find<ListBox>(dialog).SelectedItem = "line.csv";
                UiHelpers.ClickButton(dialog, "OK");
            });
            var inputs = Named<DataGridView>("configInputMappingGrid");
            inputs.Rows[0].Cells[1].Value = "a";
            inputs.Rows[1].Cells[1].Value = "b";
            Named<DataGridView>("configOutputGrid").Rows[0].Cells[1].Value = "y";
            // Cell 2 of the first hyperparameter row is set to 3000. In the plug-in's order, that
            // first row is Epochs.
            Named<DataGridView>("configHyperParametersGrid").Rows[0].Cells[2].Value = "3000";
            UiHelpers.ClickButton(trainer, "Apply");
            // Row 1 is the second model added. Cell 3 is expected to list its mapped columns and
            // cell 4 its output.
            Assert.Equal("a, b", models.Rows[1].Cells[3].Value);
            Assert.Equal("y", models.Rows[1].Cells[4].Value);

            tabs.SelectedTab = Named<TabPage>("tabTraining");
            UiHelpers.ClickButton(trainer, "Run training");
            var log = Named<TextBox>("txtLog");
            // btnRun becomes enabled again when the run has ended.
            UiHelpers.WaitUntil(() => Named<Button>("btnRun").Enabled);
            Assert.Contains("3000 epochs", log.Text);
            // The file name is the plug-in's default ModelFileName, "linear_regression", with
            // ".zip" added.
            string modelPath = Path.Combine(MLPaths.TrainedModelSaveFolder, "linear_regression.zip");
            Assert.Contains("Model saved to " + modelPath, log.Text);

            tabs.SelectedTab = Named<TabPage>("tabValidation");
            var values = Named<DataGridView>("dgvValidationInputs");
            // The validation rows are named after the plug-in's inputs, not the data columns
            // mapped to them.
            Assert.Equal(new[] { "x1", "x2" }, values.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
            // With a = 4.5 and b = 1, y = 2*4.5 - 3*1 + 7 = 13, the value checked to two decimal
            // places below. The data is exactly linear, so a close fit also holds beyond the grid,
            // where a is at most 4.
            values.Rows[0].Cells[1].Value = 4.5.ToString(CultureInfo.CurrentCulture);
            values.Rows[1].Cells[1].Value = "1";
            // The row's training data is no trained model, so none is offered until one is picked.
            var modelBox = Named<TextBox>("txtValidationTrainedModelPath");
            Assert.Equal("", modelBox.Text);
            UiHelpers.ClickButton(trainer, "Run prediction");
            var output = Named<TextBox>("txtValidationOutput");
            Assert.StartsWith("No trained model selected.", output.Text);
            modelBox.Text = modelPath;
            // The output is cleared so that the wait below only ends on the new prediction.
            output.Clear();
            UiHelpers.ClickButton(trainer, "Run prediction");
            UiHelpers.WaitUntil(() => output.Text.Length > 0);
            Assert.Equal(13.0, double.Parse(output.Text), 2);

            tabs.SelectedTab = Named<TabPage>("tabModels");
            models.Rows[1].Selected = false;
            // Row 0 is the only selected row when Remove is clicked.
            models.Rows[0].Selected = true;
            UiHelpers.ClickButton(trainer, "Remove");
            Assert.Equal(1, models.Rows.Count);
            // The configurator follows the remaining row, whose mapping it shows.
            Assert.Equal("a", inputs.Rows[0].Cells[1].Value);
        });

        [Fact]
        public async Task StopTrainingEndsALongRunAndBlocksNoOtherRun()
        {
            File.WriteAllText(Path.Combine(_folder, "line.csv"), LineCsv());
            var trainer = new ModelTrainer();
            // With no model selected, the run only reports "No model selected." through the log
            // callback.
            await trainer.RunTrainingAsync(new Dictionary<string, object?>(), (_, message, _) => Assert.Equal("No model selected.", message));
            trainer.SelectModel(Assert.Single(trainer.LoadModelsFromDirectory(ModelsFolder)));
            var log = new List<string>();
            var progressed = new ManualResetEventSlim();
            // Epochs is int.MaxValue, so this run ends only when it is stopped. LogEvery 1000
            // produces the Epoch lines the test waits for. Only x1 is mapped, to column a.
            var parameters = new Dictionary<string, object?>
            {
                ["TrainingDataPath"] = Path.Combine(_folder, "line.csv"),
                ["TrainedModelSaveFolder"] = _folder,
                ["OutputDataSource"] = "y",
                ["Column_x1"] = "a",
                ["Epochs"] = int.MaxValue,
                ["LogEvery"] = 1000
            };
            void Log(string source, string message, LogLevel level)
            {
                lock (log) log.Add(message);
                if (message.StartsWith("Epoch"))
                    progressed.Set();
            }

            var run = trainer.RunTrainingAsync(parameters, Log);
            Assert.True(progressed.Wait(TimeSpan.FromSeconds(30)));
            // This call is made while the first run is still training, so it is expected to log
            // "Training already in progress." and return.
            await trainer.RunTrainingAsync(parameters, Log);
            // The plug-in checks the cancellation token at the start of each epoch. It then logs
            // that training stopped and returns without saving.
            trainer.StopTraining();
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(30))));

            lock (log)
            {
                Assert.Contains("Training already in progress.", log);
                Assert.StartsWith("Training stopped at epoch", log.Last());
            }
            // No .zip was written, which shows the stopped run saved nothing.
            Assert.Empty(Directory.GetFiles(_folder, "*.zip"));
            // A model path with no file behind it gives a null prediction.
            Assert.Null(await trainer.RunPredictionAsync(new Dictionary<string, object?> { ["x1"] = 1.0 }, Path.Combine(_folder, "none.zip")));

            // A run is in progress from the start of its model's initialization.
            var slow = new SlowToInitializeModel();
            trainer.SelectModel(slow);
            var messages = new List<string>();
            var first = trainer.RunTrainingAsync(parameters, (_, message, _) => messages.Add(message));
            // The second call comes while the first run's Initialize is still pending, so it must
            // be refused. Initialize and Train each run only once.
            var second = trainer.RunTrainingAsync(parameters, (_, message, _) => messages.Add(message));
            // Completing the task Initialize returned lets the first run go on to Train.
            slow.Initialized.SetResult(true);
            await Task.WhenAll(first, second);
            Assert.Equal((1, 1), (slow.Initializations, slow.Trainings));
            Assert.Equal("Training already in progress.", Assert.Single(messages));
        }

        /// <summary>A model whose initialization lasts until the test ends it.</summary>
        private sealed class SlowToInitializeModel : IModel
        {
            /// <summary>
            /// Initialize returns this task, so initialization lasts until the test completes it.
            /// </summary>
            public readonly TaskCompletionSource<bool> Initialized = new();
            public int Initializations, Trainings;
            public string Name => "Slow";
            public string? Description => null;
            public IReadOnlyList<ModelParameter>? Parameters => null;
            public IReadOnlyList<ModelParameter>? HyperParameters => null;
            public IReadOnlyList<InputMapping>? InputMappings => null;
            public IReadOnlyList<OutputMapping>? OutputMappings => null;

            public Task Initialize(IModelContext context, IReadOnlyDictionary<string, object?> parameters)
            {
                Initializations++;
                return Initialized.Task;
            }

            public Task Train()
            {
                Trainings++;
                return Task.CompletedTask;
            }

            public Task<object?> PredictAsync(IReadOnlyDictionary<string, object?> inputs, string? savedModelPath) => Task.FromResult<object?>(null);
        }

        [Fact]
        public void CatalogKindsCarryTheLoadedModelsSchemasAndNormalizedTypes()
        {
            var kinds = ModelKindCatalog.GetKindsFromLoadedModels(new ModelTrainer().LoadModelsFromDirectory(ModelsFolder));

            var kind = Assert.Single(kinds);
            // The lookup by id ignores case: "linearregression" finds the plug-in named
            // "LinearRegression".
            Assert.Same(kind, ModelKindCatalog.GetById(kinds, "linearregression"));
            Assert.Equal(("Tabular", "Regression"), (kind.Category, kind.ModelType));
            // Type names are normalized: Int32 becomes "integer" and Double becomes "number",
            // while "String" stays as declared.
            Assert.Equal(new[] { "ModelFileName:String", "LogEvery:integer" }, kind.ParameterSchema.Select(p => $"{p.Key}:{p.Type}"));
            Assert.Equal(new[] { "Epochs:integer", "LearningRate:number" }, kind.HyperParameterSchema.Select(p => $"{p.Key}:{p.Type}"));
            // The default is the value the plug-in declares for Epochs.
            Assert.Equal(1000, kind.HyperParameterSchema[0].Default);
            Assert.Equal(new[] { "x1:Input 1", "x2:Input 2" }, kind.InputSchemaDefinitions.Select(d => $"{d.Key}:{d.DisplayName}"));
            Assert.Equal("y:Prediction", kind.OutputSchemaDefinitions.Select(d => $"{d.Key}:{d.DisplayName}").Single());
            Assert.Equal(new[] { "Tabular" }, ModelKindCatalog.GetCategories(kinds));
            // The category lookup also ignores case, and an unknown category gives an empty
            // result.
            Assert.Same(kind, ModelKindCatalog.GetKindsByCategory(kinds, "tabular").Single());
            Assert.Empty(ModelKindCatalog.GetKindsByCategory(kinds, "Vision"));
        }

        [Fact]
        public void SavedConfigurationLoadsBackWithMappingsAndParameters()
        {
            string path = Path.Combine(_folder, "config.json");
            var config = new MLModelConfig
            {
                Name = "Power",
                ModelKindId = "LinearRegression",
                OutputDataSource = "y",
                InputMapping = { new MLModelInputMapping { InputName = "x1", DataSourceName = "a" } },
                Parameters = { ["LogEvery"] = 50, ["ModelFileName"] = "power" },
                HyperParameters = { ["LearningRate"] = 0.05 }
            };

            ModelConfigurationSerializer.SaveToFile(config, path);
            var loaded = ModelConfigurationSerializer.LoadFromFile(path)!;

            // The Id set when the config was created must come back unchanged after the save and
            // load.
            Assert.Equal((config.Id, "Power", "LinearRegression", "y"), (loaded.Id, loaded.Name, loaded.ModelKindId, loaded.OutputDataSource));
            Assert.Equal("x1=a", loaded.InputMapping.Select(m => $"{m.InputName}={m.DataSourceName}").Single());
            // Convert.ToInt32 keeps the check independent of the numeric type the loader returns.
            Assert.Equal(50, Convert.ToInt32(loaded.Parameters["LogEvery"]));
            Assert.Equal("power", loaded.Parameters["ModelFileName"]);
            Assert.Equal(0.05, loaded.HyperParameters["LearningRate"]);

            File.WriteAllText(path, "");
            // An empty file is expected to load as null instead of throwing.
            Assert.Null(ModelConfigurationSerializer.LoadFromFile(path));
        }

        [Fact]
        public void TemplateIsOfferedForItsKindOnly()
        {
            // A new kind id for each run keeps templates saved by earlier runs out of the lookups.
            string kind = "Kind" + Guid.NewGuid().ToString("N");
            Assert.True(MLTemplateStorage.SaveTemplate("Fast", kind, new Dictionary<string, object> { ["Epochs"] = 10 }));
            // "fast" is expected to replace "Fast" for the same kind, because the names match
            // without regard to case. The single template left holds Epochs 20.
            Assert.True(MLTemplateStorage.SaveTemplate("fast", kind, new Dictionary<string, object> { ["Epochs"] = 20 }));
            Assert.True(MLTemplateStorage.SaveTemplate("Fast", "Other" + kind, new Dictionary<string, object>()));

            // The kind is looked up upper-cased, so matching of kinds ignores case. The template
            // saved for the other kind under the same name is not returned.
            var template = Assert.Single(MLTemplateStorage.LoadTemplatesForKind(kind.ToUpperInvariant()));
            Assert.Equal(20, Convert.ToInt32(template.Parameters["Epochs"]));
            Assert.Empty(MLTemplateStorage.LoadTemplatesForKind("Missing" + kind));
        }
    }
}
