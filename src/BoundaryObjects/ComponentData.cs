/*
 * Immutable description of a component for the user interface. Type and instance name must contain
 * non-whitespace text or the constructor throws, while content may be empty or null.
 */
using System;

namespace StEditor.Application.BoundaryObjects
{
    public class ComponentData
    {
        public string ComponentType { get; }
        public string InstanceName { get; }
        public string Content { get; }

        public ComponentData(string componentType, string instanceName, string content)
        {
            if (string.IsNullOrWhiteSpace(componentType))
                throw new ArgumentException(null, nameof(componentType));
            if (string.IsNullOrWhiteSpace(instanceName))
                throw new ArgumentException(null, nameof(instanceName));

            ComponentType = componentType;
            InstanceName = instanceName;
            Content = content;
        }
    }
}
