/*
 * Names the two module operation modes as plain string constants.
 */
namespace Designer.Modules.MachineLearning
{
    /// <summary>Module operation mode: training vs live.</summary>
    public static class MLMode
    {
        public const string Training = "Training";
        public const string Live = "Live";
    }
}
