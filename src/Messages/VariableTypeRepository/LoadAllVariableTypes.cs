/*
 * A marker message with no data, where the type alone says what is asked; only this assembly can
 * create it.
 */
namespace StEditor.Application.Messages.VariableTypeRepository
{
    internal sealed class LoadAllVariableTypes
    {
        internal LoadAllVariableTypes()
        {
        }
    }
}
