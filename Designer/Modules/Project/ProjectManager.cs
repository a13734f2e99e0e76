/*
 * A project is a folder on disk. project.json names its stations and each station's controllers;
 * every other setting is a JSON file of its own in the folder: stations/<station>/ and
 * controllers/<controller>/ hold the per-station and per-controller files, and the project's
 * historian settings sit at the top. A missing file reads as a new default object, and a failed
 * write returns false.
 */
using System.IO;
using Designer.Modules.TagEngine;
using Newtonsoft.Json;
using HistorianSettings = Designer.Modules.Historian.ClassIO.Historian;

namespace Designer.Modules.Project
{
    public class ProjectManager
    {
        private sealed class ProjectFile
        {
            public List<StationEntry> Stations { get; set; } = new();
        }

        private sealed class StationEntry
        {
            public string Name { get; set; } = string.Empty;
            public List<string> Controllers { get; set; } = new();
        }

        public ProjectManager(string projectFolder)
        {
            ProjectFolder = projectFolder;
        }

        public string ProjectFolder { get; }

        public IReadOnlyList<string> GetStationNames() =>
            Read<ProjectFile>("project.json").Stations.Select(s => s.Name).ToList();

        public IReadOnlyList<string> GetControllerNames(string stationName) =>
            Read<ProjectFile>("project.json").Stations.FirstOrDefault(s => s.Name == stationName)?.Controllers
            ?? new List<string>();

        public ApiGatewayConfig GetApiGatewayConfig(string scadaName) =>
            Read<ApiGatewayConfig>(StationFile(scadaName, "api_gateway.json"));

        public bool SaveApiGatewayConfig(string scadaName, ApiGatewayConfig config) =>
            Write(StationFile(scadaName, "api_gateway.json"), JsonConvert.SerializeObject(config, Formatting.Indented));

        public ApiGatewayConfig GetControllerApiGatewayConfig(string controllerName) =>
            Read<ApiGatewayConfig>(ControllerFile(controllerName, "api_gateway.json"));

        public bool SaveControllerApiGatewayConfig(string controllerName, ApiGatewayConfig config) =>
            Write(ControllerFile(controllerName, "api_gateway.json"), JsonConvert.SerializeObject(config, Formatting.Indented));

        public string GetControllerPouJsonText(string controllerName)
        {
            string path = Path.Combine(ProjectFolder, ControllerFile(controllerName, "pou.json"));
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        public bool SaveControllerPouJsonText(string controllerName, string json) =>
            Write(ControllerFile(controllerName, "pou.json"), json);

        public List<TagTable> GetControllerTagTables(string controllerName) =>
            Read<List<TagTable>>(ControllerFile(controllerName, "tag_tables.json"));

        public HistorianSettings GetHistorian() => Read<HistorianSettings>("historian.json");

        public bool SaveHistorian(HistorianSettings historian) =>
            Write("historian.json", JsonConvert.SerializeObject(historian, Formatting.Indented));

        public ProjectHistorianConfig GetSharedHistorianConfig() => Read<ProjectHistorianConfig>("shared_historian.json");

        public bool SaveSharedHistorianConfig(ProjectHistorianConfig config) =>
            Write("shared_historian.json", JsonConvert.SerializeObject(config, Formatting.Indented));

        private static string StationFile(string stationName, string fileName) => Path.Combine("stations", stationName, fileName);

        private static string ControllerFile(string controllerName, string fileName) => Path.Combine("controllers", controllerName, fileName);

        private T Read<T>(string relativePath) where T : new()
        {
            string path = Path.Combine(ProjectFolder, relativePath);
            if (!File.Exists(path))
                return new T();
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T();
        }

        private bool Write(string relativePath, string text)
        {
            try
            {
                string path = Path.Combine(ProjectFolder, relativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.WriteAllText(path, text);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
