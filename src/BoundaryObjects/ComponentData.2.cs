/*
 * An immutable input describing one component by type, instance name and content text, checked
 * when it is constructed.
 */
using StEditor.Application.Properties;

namespace StEditor.Application.BoundaryObjects
{
    public class ComponentData
    {
        public string ComponentType { get; }

        public string InstanceName { get; }

        public string Content { get; }

        /// <summary>
        /// A null, empty or whitespace-only type or instance name throws ArgumentException naming
        /// that parameter. Content is not checked, so it may be null or empty.
        /// </summary>
        public ComponentData(string componentType, string instanceName, string content)
        {
            if (string.IsNullOrWhiteSpace(componentType))
                throw new ArgumentException(Resources.ComponentTypeCouldNoBeEmpty, nameof(componentType));

            if (string.IsNullOrWhiteSpace(instanceName))
                throw new ArgumentException(Resources.ComponentInstanceNameCouldNotBeEmpty, nameof(instanceName));

            this.ComponentType = componentType;
            this.InstanceName = instanceName;
            this.Content = content;
        }
    }
}
