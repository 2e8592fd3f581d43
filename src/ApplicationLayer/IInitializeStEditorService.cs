/*
 * Initializes the editor from a project file and a list of token type names.
 */
using System.Collections.Immutable;

namespace StEditor.Application.ApplicationLayer;

public interface IInitializeStEditorService
{
    Task Initialize(string projectFileName, ImmutableArray<string> tokenTypes);
}
