/*
 * Defines the same Training and Live mode strings within the Models namespace.
 */
namespace Designer.Modules.MachineLearning.Models
{
    /// <summary>Module operation mode: training vs live.</summary>
    public static class MLMode
    {
        public const string Training = "Training";
        public const string Live = "Live";
    }
}
