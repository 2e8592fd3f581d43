/*
 * Contract for rolling back unsaved changes of each component kind.
 */
namespace StEditor.Application.ApplicationLayer;

public interface IRollbackComponentChangesService
{
    Task RollbackProgramBy(Guid componentUId);
    Task RollbackFunctionBy(Guid componentUId);
    Task RollbackFunctionBlockBy(Guid componentUId);
}
