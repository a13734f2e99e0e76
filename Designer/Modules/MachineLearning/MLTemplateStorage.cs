/*
 * Keeps the parameter templates of all model kinds in one JSON file beside MLPaths' own files in
 * the user's local app data "ML" folder. Saving a name that the kind already has replaces that
 * template.
 */
using System.IO;
using Newtonsoft.Json;

namespace Designer.Modules.MachineLearning
{
    public static class MLTemplateStorage
    {
        private static readonly string TemplatesFilePath = Path.Combine(MLPaths.AppDataFolder, "templates.json");

        public static bool SaveTemplate(string name, string kindId, Dictionary<string, object> parameters)
        {
            try
            {
                var templates = LoadAll();
                templates.RemoveAll(t => IsKind(t, kindId) && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
                templates.Add(new MLTemplate { Id = Guid.NewGuid().ToString("N"), Name = name, ModelKindId = kindId, Parameters = parameters });
                Directory.CreateDirectory(MLPaths.AppDataFolder);
                File.WriteAllText(TemplatesFilePath, JsonConvert.SerializeObject(templates, Formatting.Indented));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static IEnumerable<MLTemplate> LoadTemplatesForKind(string? kindId) =>
            string.IsNullOrEmpty(kindId) ? Enumerable.Empty<MLTemplate>() : LoadAll().Where(t => IsKind(t, kindId!));

        private static bool IsKind(MLTemplate template, string kindId) =>
            string.Equals(template.ModelKindId, kindId, StringComparison.OrdinalIgnoreCase);

        private static List<MLTemplate> LoadAll() =>
            File.Exists(TemplatesFilePath)
                ? JsonConvert.DeserializeObject<List<MLTemplate>>(File.ReadAllText(TemplatesFilePath)) ?? new List<MLTemplate>()
                : new List<MLTemplate>();
    }
}
