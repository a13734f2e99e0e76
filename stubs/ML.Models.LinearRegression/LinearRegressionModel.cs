/*
 * Stand-in for a model plug-in (an ML.Models.*.dll that the designer loads from its Models
 * folder). It is a real linear regression: Train reads the CSV at TrainingDataPath, takes each
 * input from the column that Column_<input> names and the target from OutputDataSource, fits the
 * weights by batch gradient descent on standardized inputs on a background thread, and writes the
 * fitted model as a .zip into TrainedModelSaveFolder. PredictAsync loads such a .zip and applies it.
 */
using System.Globalization;
using System.IO;
using System.IO.Compression;
using ML.SDK.Models;

namespace ML.Models.LinearRegression
{
    public class LinearRegressionModel : IModel
    {
        private const string ModelEntryName = "model.txt";
        private IModelContext? _context;
        private IReadOnlyDictionary<string, object?> _parameters = new Dictionary<string, object?>();

        public string Name => "LinearRegression";
        public string Description => "Linear regression of one numeric output on the mapped inputs, fitted by gradient descent.";
        public string Category => "Tabular";
        public string ModelType => "Regression";

        public IReadOnlyList<ModelParameter> Parameters { get; } = new[]
        {
            new ModelParameter { Name = "ModelFileName", Description = "Trained model file name", Type = "String", Value = "linear_regression" },
            new ModelParameter { Name = "LogEvery", Description = "Log progress every N epochs", Type = "Int32", Value = 100 }
        };

        public IReadOnlyList<ModelParameter> HyperParameters { get; } = new[]
        {
            new ModelParameter { Name = "Epochs", Description = "Epochs", Type = "Int32", Value = 1000 },
            new ModelParameter { Name = "LearningRate", Description = "Learning rate", Type = "Double", Value = 0.1 }
        };

        public IReadOnlyList<InputMapping> InputMappings { get; } = new[]
        {
            new InputMapping { InputName = "x1", DataSourceName = "Input 1" },
            new InputMapping { InputName = "x2", DataSourceName = "Input 2" }
        };

        public IReadOnlyList<OutputMapping> OutputMappings { get; } = new[]
        {
            new OutputMapping { OutputName = "y", DataSourceName = "Prediction" }
        };

        public Task Initialize(IModelContext context, IReadOnlyDictionary<string, object?> parameters)
        {
            _context = context;
            _parameters = parameters.ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
            return Task.CompletedTask;
        }

        public Task Train()
        {
            var context = _context ?? throw new InvalidOperationException("Initialize the model before training.");
            return Task.Run(() => Fit(context));
        }

        private void Fit(IModelContext context)
        {
            string dataPath = GetText("TrainingDataPath") ?? GetText("TrainedDataPath")
                ?? throw new InvalidOperationException("No training data file is set.");
            string target = GetText("OutputDataSource") ?? throw new InvalidOperationException("No output column is mapped.");
            var inputs = InputMappings.Where(m => GetText("Column_" + m.InputName) != null)
                .Select(m => (Name: m.InputName, Column: GetText("Column_" + m.InputName)!)).ToList();
            if (inputs.Count == 0)
                throw new InvalidOperationException("No input column is mapped.");

            var lines = File.ReadAllLines(dataPath).Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
            var header = lines[0].Split(',').Select(h => h.Trim()).ToList();
            int ColumnIndex(string name) => header.FindIndex(h => string.Equals(h, name, StringComparison.OrdinalIgnoreCase)) is int i and >= 0
                ? i : throw new InvalidOperationException($"Column '{name}' is not in {Path.GetFileName(dataPath)}.");
            int[] inputColumns = inputs.Select(i => ColumnIndex(i.Column)).ToArray();
            int targetColumn = ColumnIndex(target);
            var rows = lines.Skip(1).Select(l => l.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
            if (rows.Count == 0)
                throw new InvalidOperationException("The training data has no rows.");

            int n = inputs.Count;
            double[] means = inputColumns.Select(c => rows.Average(r => r[c])).ToArray();
            double[] scales = inputColumns.Select((c, k) => Math.Sqrt(rows.Average(r => Math.Pow(r[c] - means[k], 2))) is double s and > 0 ? s : 1).ToArray();
            double[][] x = rows.Select(r => inputColumns.Select((c, k) => (r[c] - means[k]) / scales[k]).ToArray()).ToArray();
            double[] y = rows.Select(r => r[targetColumn]).ToArray();

            int epochs = Convert.ToInt32(GetValue("Epochs"), CultureInfo.InvariantCulture);
            double rate = Convert.ToDouble(GetValue("LearningRate"), CultureInfo.InvariantCulture);
            int logEvery = Math.Max(1, Convert.ToInt32(GetValue("LogEvery"), CultureInfo.InvariantCulture));
            context.Log(Name, $"Training on {rows.Count} rows: {string.Join(", ", inputs.Select(i => $"{i.Name}={i.Column}"))} -> {target}, {epochs} epochs.", LogLevel.Info);

            var weights = new double[n];
            double bias = 0;
            for (int epoch = 1; epoch <= epochs; epoch++)
            {
                if (context.CancellationToken.IsCancellationRequested)
                {
                    context.Log(Name, $"Training stopped at epoch {epoch - 1}; no model was saved.", LogLevel.Warning);
                    return;
                }
                var gradient = new double[n];
                double biasGradient = 0, squaredError = 0;
                for (int r = 0; r < x.Length; r++)
                {
                    double error = bias + Dot(weights, x[r]) - y[r];
                    squaredError += error * error;
                    biasGradient += error;
                    for (int k = 0; k < n; k++)
                        gradient[k] += error * x[r][k];
                }
                bias -= rate * biasGradient / x.Length;
                for (int k = 0; k < n; k++)
                    weights[k] -= rate * gradient[k] / x.Length;
                if (epoch % logEvery == 0 || epoch == epochs)
                    context.Log(Name, $"Epoch {epoch}/{epochs}: MSE {squaredError / x.Length:G6}", LogLevel.Info);
            }

            string folder = GetText("TrainedModelSaveFolder") ?? Path.GetDirectoryName(dataPath)!;
            Directory.CreateDirectory(folder);
            string modelPath = Path.Combine(folder, (GetText("ModelFileName") ?? "linear_regression") + ".zip");
            using (var archive = new ZipArchive(File.Create(modelPath), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry(ModelEntryName).Open()))
            {
                writer.WriteLine(string.Join(",", "bias", bias.ToString("R", CultureInfo.InvariantCulture)));
                for (int k = 0; k < n; k++)
                    writer.WriteLine(string.Join(",", inputs[k].Name, means[k].ToString("R", CultureInfo.InvariantCulture),
                        scales[k].ToString("R", CultureInfo.InvariantCulture), weights[k].ToString("R", CultureInfo.InvariantCulture)));
            }
            context.Log(Name, "Model saved to " + modelPath, LogLevel.Info);
        }

        public Task<object?> PredictAsync(IReadOnlyDictionary<string, object?> inputs, string? savedModelPath)
        {
            if (string.IsNullOrEmpty(savedModelPath) || !File.Exists(savedModelPath))
                return Task.FromResult<object?>(null);
            using var archive = new ZipArchive(File.OpenRead(savedModelPath), ZipArchiveMode.Read);
            var entry = archive.GetEntry(ModelEntryName) ?? throw new InvalidDataException("Not a linear regression model file.");
            using var reader = new StreamReader(entry.Open());
            double prediction = 0;
            string? line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split(',');
                double[] numbers = parts.Skip(1).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                if (parts[0] == "bias")
                {
                    prediction += numbers[0];
                    continue;
                }
                var value = inputs.FirstOrDefault(i => string.Equals(i.Key, parts[0], StringComparison.OrdinalIgnoreCase)).Value
                    ?? throw new ArgumentException($"Input '{parts[0]}' is missing.");
                prediction += numbers[2] * (Convert.ToDouble(value, CultureInfo.InvariantCulture) - numbers[0]) / numbers[1];
            }
            return Task.FromResult<object?>(prediction);
        }

        private static double Dot(double[] a, double[] b)
        {
            double sum = 0;
            for (int i = 0; i < a.Length; i++)
                sum += a[i] * b[i];
            return sum;
        }

        /// <summary>The run's value of a parameter, or its declared default when the run gives none.</summary>
        private object? GetValue(string key) =>
            _parameters.TryGetValue(key, out var value) && value is not null and not ""
                ? value
                : Parameters.Concat(HyperParameters).First(p => p.Name == key).Value;

        private string? GetText(string key) =>
            _parameters.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value?.ToString()) ? value!.ToString() : null;
    }
}
