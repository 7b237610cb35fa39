using System.Collections.Generic;
using System.Linq;
using GraphProcessor;
using UnityEngine;

namespace AudioGame.Extensions.GraphProcessor
{
    /// <summary>
    /// Extension methods to handle some features over <see cref="NodePort"/>
    /// </summary>
    public static class NodePortExtensions
    {
        /// <summary>
        /// Extension method to collect the first port edge (connection)
        /// </summary>
        /// <param name="port"></param>
        public static SerializableEdge GetConnection(this NodePort port)
        {
            List<SerializableEdge> edges = port.GetEdges();
            // Returns the first edge, or null when the port has none.
            if (edges.Count > 0) return edges.FirstOrDefault();
            return null;
        }
    }
}
