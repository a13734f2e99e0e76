/*
 * Finds model plug-ins in a set of likely folders, keeps one model per name, and drives the chosen
 * model through training, stopping and prediction. LoadModelsFromDirectory expands the user's
 * folder into candidate folders through GetCandidateModelDirectories and keeps the first model it
 * sees for each name. SelectModel must run before training or prediction does anything.
 * RunTrainingAsync creates a new context for each run, and StopTraining calls Cancel on it; the
 * stored train task blocks a second run while the first is still unfinished.
 */
using System.IO;
using System.Linq;
using ML.SDK.Models;

namespace Designer.Modules.MachineLearning
{
    /// <summary>
    /// Manages the lifecycle of a model: loading from directories, initializing with a context,
    /// and running Train / Predict / Stop commands.
    /// </summary>
    public class ModelTrainer
    {
        private IModel? _selectedModel;
        /// <summary>
        /// Null until the first training run, so StopTraining before any run does nothing.
        /// </summary>
        private AppModelContext? _context;
        /// <summary>
        /// Kept after the run ends; only an unfinished task blocks a new run.
        /// </summary>
        private Task? _trainTask;

        /// <summary>
        /// Loads all models from directories and returns a unique collection.
        /// </summary>
        /// <param name="directory">The path to the directory containing DLL files.</param>
        /// <returns>A collection of models.</returns>
        public IReadOnlyList<IModel> LoadModelsFromDirectory(string directory)
        {
            List<IModel> models = new();
            // Names are compared ignoring case, so "Net" and "net" count as one model; the
            // candidate-folder order decides which copy is kept.
            HashSet<string> modelNames = new(StringComparer.OrdinalIgnoreCase);

            foreach (string candidateDirectory in GetCandidateModelDirectories(directory))
            {
                foreach (IModel model in ModelLoader.LoadModelsFromDirectory(candidateDirectory))
                {
                    // Models with a blank name are always dropped.
                    if (string.IsNullOrWhiteSpace(model.Name) || modelNames.Contains(model.Name))
                    {
                        continue;
                    }

                    modelNames.Add(model.Name);
                    models.Add(model);
                }
            }

            return models;
        }

        /// <summary>
        /// Selects the model to be used.
        /// </summary>
        /// <param name="model">Model selected.</param>
        public void SelectModel(IModel model)
        {
            _selectedModel = model;
        }

        /// <summary>
        /// Starts training on the selected model with the supplied parameter values.
        /// </summary>
        public async Task RunTrainingAsync(
            IReadOnlyDictionary<string, object?> parameters,
            Action<string, string, LogLevel> log)
        {
            if (_selectedModel == null)
            {
                // Returns without starting anything, so the caller learns of this only through the
                // log.
                log("Trainer", "No model selected.", LogLevel.Warning);
                return;
            }

            if (_trainTask is { IsCompleted: false })
            {
                log("Trainer", "Training already in progress.", LogLevel.Warning);
                return;
            }

            // A new context for every run means StopTraining reaches only the most recent run.
            _context = new AppModelContext(log);
            // The stored task starts with Initialize, so a second run is refused while the first
            // is still initializing.
            _trainTask = InitializeAndTrain(_selectedModel, _context);
            await _trainTask.ConfigureAwait(true);

            // Initialize must finish before Train is called; ConfigureAwait(true) resumes on the
            // captured synchronization context.
            async Task InitializeAndTrain(IModel model, AppModelContext context)
            {
                await model.Initialize(context, parameters).ConfigureAwait(true);
                await model.Train().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Requests cancellation of an ongoing training run.
        /// </summary>
        public void StopTraining()
        {
            _context?.Cancel();
        }

        /// <summary>
        /// Runs a single inference prediction with the given input values.
        /// </summary>
        public async Task<object?> RunPredictionAsync(IReadOnlyDictionary<string, object?> inputValues, string? savedModelPath = null)
        {
            if (_selectedModel == null)
            {
                // Without a selected model, the result is null and nothing is logged.
                return null;
            }

            return await _selectedModel.PredictAsync(inputValues, savedModelPath).ConfigureAwait(true);
        }

        /// <summary>
        /// Returns folders in precedence order: the selected folder, its Models and bin subfolders,
        /// sibling bin folders, then the application's own Models folder.
        /// </summary>
        private static IEnumerable<string> GetCandidateModelDirectories(string selectedDirectory)
        {
            List<string> directories = new();

            if (!string.IsNullOrWhiteSpace(selectedDirectory))
            {
                directories.Add(selectedDirectory);
            }

            if (!string.IsNullOrWhiteSpace(selectedDirectory))
            {
                directories.Add(Path.Combine(selectedDirectory, "Models"));
                directories.Add(Path.Combine(selectedDirectory, "bin", "Debug", "Models"));
                directories.Add(Path.Combine(selectedDirectory, "bin", "Release", "Models"));
            }

            // Example: selecting C:\Work\Models also adds C:\Work\bin\Debug\Models and
            // C:\Work\bin\Release\Models; trimming separators first lets a trailing slash still
            // match "Models" and still give C:\Work as the parent.
            string trimmedDirectory = selectedDirectory?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(selectedDirectory) &&
                string.Equals(Path.GetFileName(trimmedDirectory), "Models", StringComparison.OrdinalIgnoreCase))
            {
                string? parent = Path.GetDirectoryName(trimmedDirectory);
                if (!string.IsNullOrWhiteSpace(parent))
                {
                    directories.Add(Path.Combine(parent, "bin", "Debug", "Models"));
                    directories.Add(Path.Combine(parent, "bin", "Release", "Models"));
                }
            }

            // Always added, so models next to the application load even when no folder is
            // selected.
            directories.Add(Path.Combine(AppContext.BaseDirectory, "Models"));

            // Only existing folders survive; they are made absolute and deduplicated ignoring
            // case, so the same folder reached by two paths is scanned once.
            return directories
                .Where(Directory.Exists)
                .Select(Path.GetFullPath)
                .Distinct(StringComparer.OrdinalIgnoreCase);
        }
    }
}
