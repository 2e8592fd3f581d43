/*
 * Contract for switching the editor into online mode, asynchronously.
 */
namespace StEditor.Application.ApplicationLayer;

public interface IEnableOnlineModeService
{
    Task EnableOnlineMode();
}
