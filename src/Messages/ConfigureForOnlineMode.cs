/*
 * Tells the editor identified by the URN to set up the given breakpoint data for online mode.
 */
using StEditor.Application.BoundaryObjects;
using UniformResourceName;

namespace StEditor.Application.Messages
{
    public sealed class ConfigureForOnlineMode
    {
        public BreakpointData Data { get; }
        public Urn EditorUrn { get; }

        public ConfigureForOnlineMode(BreakpointData data, Urn editorUrn)
        {
            Data = data;
            EditorUrn = editorUrn;
        }
    }
}
