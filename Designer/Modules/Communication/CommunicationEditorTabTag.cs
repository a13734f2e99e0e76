/*
 * An immutable tag that records which SCADA name, communication section and optional controller an
 * editor tab belongs to. A null SCADA name is stored as an empty string.
 */
using Designer.Modules.Project;

namespace Designer.Modules.Communication
{
    public sealed class CommunicationEditorTabTag
    {
        /// <summary>
        /// Used when no controller is involved, so ControllerName stays null.
        /// </summary>
        public CommunicationEditorTabTag(string scadaName, CommunicationSectionKind sectionKind)
            : this(scadaName, sectionKind, null)
        {
        }

        public CommunicationEditorTabTag(string scadaName, CommunicationSectionKind sectionKind, string? controllerName)
        {
            ScadaName = scadaName ?? string.Empty;
            SectionKind = sectionKind;
            ControllerName = controllerName;
        }

        public string ScadaName { get; }

        public CommunicationSectionKind SectionKind { get; }

        public string? ControllerName { get; }
    }
}
