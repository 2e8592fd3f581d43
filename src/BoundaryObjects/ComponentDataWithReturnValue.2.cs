/*
 * Extends ComponentData with a required return type.
 */
using StEditor.Application.Properties;

namespace StEditor.Application.BoundaryObjects
{
    public sealed class ComponentDataWithReturnValue : ComponentData
    {
        public string ReturnType { get; }

        /// <summary>
        /// The base constructor runs first, so a blank type or instance name fails before
        /// returnType is checked. A blank returnType throws ArgumentException.
        /// </summary>
        public ComponentDataWithReturnValue(string componentType, string instanceName, string returnType, string content) : base(componentType, instanceName, content)
        {
            if (string.IsNullOrWhiteSpace(returnType))
                throw new ArgumentException(Resources.ReturnTypeCouldNotBeEmpty, nameof(returnType));

            this.ReturnType = returnType;
        }
    }
}
