/*
 * A notice that carries the token type names and token modifier names, each as an FList of
 * strings, stored as passed.
 */
using FunctionalProgramming;

namespace StEditor.Application.Messages.PresenterManager
{
    public sealed class LanguageServerInitialized
    {
        public FList<string> TokenTypes { get; }
        public FList<string> TokenModifiers { get; }

        public LanguageServerInitialized(FList<string> tokenTypes, FList<string> tokenModifiers)
        {
            this.TokenTypes = tokenTypes;
            this.TokenModifiers = tokenModifiers;
        }
    }
}
