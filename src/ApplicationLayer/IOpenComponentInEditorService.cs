/*
 * Opens a program, function or function block by component id. The OpenedDocumentData comes
 * wrapped in a Result, so callers must handle the failure case.
 */
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Opens the component in an editor. A failure is returned as a Result rather than thrown.
/// </summary>
public interface IOpenComponentInEditorService
{
    Task<Result<OpenedDocumentData>> ShowProgramBy(Guid componentUId);
    Task<Result<OpenedDocumentData>> ShowFunctionBy(Guid componentUId);
    Task<Result<OpenedDocumentData>> ShowFunctionBlockBy(Guid componentUId);
}
