// Stand-in for NodeGraphProcessor's NodePort, PortData and SerializableEdge (GraphProcessor).
using System;
using System.Collections.Generic;

namespace GraphProcessor
{
    /// <summary>
    /// What a port shows in the editor.
    /// </summary>
    public class PortData
    {
        /// <summary>The port's label: the attribute's name, else the field name.</summary>
        public string displayName;
    }

    /// <summary>
    /// A node's port, made from one [Input] or [Output] field.
    /// </summary>
    public class NodePort
    {
        /// <summary>The name of the field the port was made from.</summary>
        public string fieldName;

        /// <summary>The node owning the port.</summary>
        public BaseNode owner;

        /// <summary>The port's editor data.</summary>
        public PortData portData;

        internal readonly bool allowMultiple;

        private readonly List<SerializableEdge> edges = new List<SerializableEdge>();

        internal NodePort(BaseNode owner, string fieldName, string displayName, bool allowMultiple)
        {
            this.owner = owner;
            this.fieldName = fieldName;
            this.allowMultiple = allowMultiple;
            portData = new PortData { displayName = string.IsNullOrEmpty(displayName) ? fieldName : displayName };
        }

        /// <summary>The edges connected to this port.</summary>
        public List<SerializableEdge> GetEdges()
        {
            return edges;
        }
    }

    /// <summary>
    /// A link from an output port to an input port.
    /// </summary>
    [Serializable]
    public class SerializableEdge
    {
        /// <summary>The node of the input port.</summary>
        public BaseNode inputNode { get; internal set; }

        /// <summary>The node of the output port.</summary>
        public BaseNode outputNode { get; internal set; }

        /// <summary>The input end.</summary>
        public NodePort inputPort { get; internal set; }

        /// <summary>The output end.</summary>
        public NodePort outputPort { get; internal set; }
    }
}
