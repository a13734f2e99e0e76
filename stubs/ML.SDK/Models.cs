/*
 * Stand-in for the ML model plug-in SDK (ML.SDK.Models), which no package registry serves. It
 * holds only what the designer and the model plug-ins call: the model interface, the context a
 * model logs and checks cancellation through, the parameter and mapping records, and the loader
 * that finds model plug-ins in a folder.
 */
using System.IO;
using System.Reflection;

namespace ML.SDK.Models
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }

    /// <summary>What the host hands a model: a log sink and the token that stops a run.</summary>
    public interface IModelContext
    {
        void Log(string source, string message, LogLevel level);
        CancellationToken CancellationToken { get; }
    }

    /// <summary>A named setting of a model; Type is a CLR type name such as "Int32" or "Double".</summary>
    public class ModelParameter
    {
        public string Name { get; set; } = string.Empty;
        public string? Description { get; set; }
        public string? Type { get; set; }
        public object? Value { get; set; }
    }

    public class InputMapping
    {
        public string InputName { get; set; } = string.Empty;
        public string? DataSourceName { get; set; }
    }

    public class OutputMapping
    {
        public string OutputName { get; set; } = string.Empty;
        public string? DataSourceName { get; set; }
    }

    public interface IModel
    {
        string Name { get; }
        string? Description { get; }
        IReadOnlyList<ModelParameter>? Parameters { get; }
        IReadOnlyList<ModelParameter>? HyperParameters { get; }
        IReadOnlyList<InputMapping>? InputMappings { get; }
        IReadOnlyList<OutputMapping>? OutputMappings { get; }

        /// <summary>Takes the context and the run's parameter values before Train.</summary>
        Task Initialize(IModelContext context, IReadOnlyDictionary<string, object?> parameters);

        Task Train();

        /// <summary>Predicts from the inputs with the trained model saved at the path; null when it can't.</summary>
        Task<object?> PredictAsync(IReadOnlyDictionary<string, object?> inputs, string? savedModelPath);
    }

    public static class ModelLoader
    {
        /// <summary>
        /// Loads each ML.Models.*.dll in the folder and creates one instance of every public,
        /// concrete IModel type with a parameterless constructor in it.
        /// </summary>
        public static IEnumerable<IModel> LoadModelsFromDirectory(string folder)
        {
            if (!Directory.Exists(folder))
                yield break;
            foreach (string file in Directory.GetFiles(folder, "ML.Models.*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                {
                    if (typeof(IModel).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface &&
                        type.GetConstructor(Type.EmptyTypes) != null)
                        yield return (IModel)Activator.CreateInstance(type);
                }
            }
        }
    }
}
