/*
 * Tells the editor identified by the URN to set up the given breakpoint data for offline mode.
 */
using StEditor.Application.BoundaryObjects;
using UniformResourceName;

namespace StEditor.Application.Messages
{
    public sealed class ConfigureForOfflineMode
    {
        public BreakpointData Data { get; }
        public Urn EditorUrn { get; }

        public ConfigureForOfflineMode(BreakpointData data, Urn editorUrn)
        {
            Data = data;
            EditorUrn = editorUrn;
        }
    }
}
