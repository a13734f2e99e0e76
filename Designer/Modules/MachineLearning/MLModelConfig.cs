using System.IO;
using Newtonsoft.Json;

namespace Designer.Modules.MachineLearning
{
    /// <summary>One configured model: its kind, training data, input and output mapping, and values.</summary>
    public class MLModelConfig
    {
        public string Id { get; set; } = Guid.NewGuid().ToString("N");
        public string Name { get; set; } = string.Empty;
        public string ModelKindId { get; set; } = string.Empty;
        public string ModelType { get; set; } = string.Empty;
        public string TrainedDataPath { get; set; } = string.Empty;
        public string TrainingDataPath { get; set; } = string.Empty;
        public string OutputDataSource { get; set; } = string.Empty;
        public bool Enabled { get; set; }
        public List<string> InputDataSources { get; set; } = new();
        public List<MLModelInputMapping> InputMapping { get; set; } = new();
        public Dictionary<string, object> Parameters { get; set; } = new();
        public Dictionary<string, object> HyperParameters { get; set; } = new();
    }

    /// <summary>Maps one model input to the data source (CSV column) that feeds it.</summary>
    public class MLModelInputMapping
    {
        public string InputName { get; set; } = string.Empty;
        public string DataSourceName { get; set; } = string.Empty;
    }

    public static class ModelConfigurationSerializer
    {
        public static void SaveToFile(MLModelConfig config, string path) =>
            File.WriteAllText(path, JsonConvert.SerializeObject(config, Formatting.Indented));

        /// <summary>Returns null for an empty file.</summary>
        public static MLModelConfig? LoadFromFile(string path)
        {
            string json = File.ReadAllText(path);
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<MLModelConfig>(json);
        }
    }
}
