/*
 * Message class with no members; only its type carries meaning.
 */
namespace StEditor.Application.Messages.ProgramCodeRepository;

internal sealed class LoadAllPrograms { }
