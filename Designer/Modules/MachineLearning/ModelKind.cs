namespace Designer.Modules.MachineLearning
{
    /// <summary>
    /// A kind of model the designer can configure, with the schemas of its parameters,
    /// hyperparameters, inputs and outputs. ModelKindCatalog derives one from each loaded plug-in.
    /// </summary>
    public class ModelKind
    {
        public string Id { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string ModelType { get; set; } = string.Empty;
        public string Source { get; set; } = string.Empty;
        public string OutputSchema { get; set; } = string.Empty;
        public string TrainedDataFormat { get; set; } = string.Empty;
        public List<ModelKindParameterDef> ParameterSchema { get; set; } = new();
        public List<ModelKindParameterDef> HyperParameterSchema { get; set; } = new();
        public List<ModelKindInputDef> InputSchemaDefinitions { get; set; } = new();
        public List<ModelKindOutputDef> OutputSchemaDefinitions { get; set; } = new();
    }
}
