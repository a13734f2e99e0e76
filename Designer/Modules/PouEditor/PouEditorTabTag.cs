/*
 * Holds a controller name for an editor tab; null becomes an empty string.
 */
namespace Designer.Modules.PouEditor
{
    public sealed class PouEditorTabTag
    {
        public PouEditorTabTag(string controllerName)
        {
            ControllerName = controllerName ?? string.Empty;
        }

        public string ControllerName { get; }
    }
}
