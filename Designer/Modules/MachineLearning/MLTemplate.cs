namespace Designer.Modules.MachineLearning
{
    /// <summary>
    /// Holds an ML model template definition.
    /// </summary>
    public class MLTemplate
    {
        /// <summary>Unique identifier for this template.</summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>Display name of the template.</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// ModelKind identifier associated with this template.
        /// </summary>
        public string ModelKindId { get; set; } = string.Empty;

        /// <summary>Complete set of parameter values of the template.</summary>
        public Dictionary<string, object> Parameters { get; set; } = new();
    }

    /// <summary>
    /// Defines a single configurable parameter exposed by a model kind.
    /// </summary>
    public class ModelKindParameterDef
    {
        /// <summary>Dictionary key used to store / retrieve this parameter.</summary>
        public string Key { get; set; } = string.Empty;

        /// <summary>Friendly label of the parameter.</summary>
        public string DisplayName { get; set; } = string.Empty;

        /// <summary>Parameter type, "string" by default.</summary>
        public string Type { get; set; } = "string";

        /// <summary>Options available for the parameter.</summary>
        public List<string> Options { get; set; } = new();

        /// <summary>Default value of the parameter.</summary>
        public object? Default { get; set; }

        /// <summary>Minimum value of the parameter.</summary>
        public double? Min { get; set; }

        /// <summary>Maximum value of the parameter.</summary>
        public double? Max { get; set; }
    }

    /// <summary>
    /// Defines an input slot on a model kind node.
    /// </summary>
    public class ModelKindInputDef
    {
        /// <summary>Unique key identifying this input.</summary>
        public string Key { get; set; } = string.Empty;

        /// <summary>Display name of the input.</summary>
        public string DisplayName { get; set; } = string.Empty;
    }

    /// <summary>
    /// Defines an output slot on a model kind node.
    /// </summary>
    public class ModelKindOutputDef
    {
        /// <summary>Unique key identifying this output.</summary>
        public string Key { get; set; } = string.Empty;

        /// <summary>Display name of the output.</summary>
        public string DisplayName { get; set; } = string.Empty;
    }
}
