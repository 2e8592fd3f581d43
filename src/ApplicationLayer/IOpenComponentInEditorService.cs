/*
 * Opens a program, function or function block by component id. The OpenedDocumentData comes
 * wrapped in a Result, so callers must handle the failure case.
 */
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.ApplicationLayer;

public interface IOpenComponentInEditorService
{
    Task<Result<OpenedDocumentData>> ShowProgramBy(Guid componentUId);
    Task<Result<OpenedDocumentData>> ShowFunctionBy(Guid componentUId);
    Task<Result<OpenedDocumentData>> ShowFunctionBlockBy(Guid componentUId);
}
