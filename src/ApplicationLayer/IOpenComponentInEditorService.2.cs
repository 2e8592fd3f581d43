using FunctionalProgramming;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Opens the component in an editor. A failure is returned as a Result rather than thrown.
/// </summary>
public interface IOpenComponentInEditorService
{
    Task<Result<Unit>> ShowProgramBy(Guid componentUId);
    Task<Result<Unit>> ShowFunctionBy(Guid componentUId);
    Task<Result<Unit>> ShowFunctionBlockBy(Guid componentUId);
}
