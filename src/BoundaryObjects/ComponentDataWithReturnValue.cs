/*
 * Component data that also carries a return type. The base constructor checks type and instance
 * name first, and then the return type must also contain non-whitespace text.
 */
using System;

namespace StEditor.Application.BoundaryObjects
{
    public sealed class ComponentDataWithReturnValue : ComponentData
    {
        public string ReturnType { get; }

        public ComponentDataWithReturnValue(string componentType, string instanceName, string returnType, string content)
            : base(componentType, instanceName, content)
        {
            if (string.IsNullOrWhiteSpace(returnType))
                throw new ArgumentException(null, nameof(returnType));

            ReturnType = returnType;
        }
    }
}
