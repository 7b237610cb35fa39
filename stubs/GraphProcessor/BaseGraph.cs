// Stand-in for NodeGraphProcessor's BaseGraph (GraphProcessor): a graph asset holding nodes and the
// edges between their ports. The host does the graph editor's part (AddNode, Connect, ...).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GraphProcessor
{
    /// <summary>
    /// What changed in a graph.
    /// </summary>
    public class GraphChanges
    {
        /// <summary>The node removed from the graph, if any.</summary>
        public BaseNode removedNode;
        /// <summary>The node whose fields were edited, if any.</summary>
        public BaseNode nodeChanged;
        /// <summary>The node added to the graph, if any.</summary>
        public BaseNode addedNode;
    }

    /// <summary>
    /// A graph asset of nodes joined by edges from output ports to input ports.
    /// </summary>
    public class BaseGraph : ScriptableObject
    {
        /// <summary>The graph's nodes.</summary>
        [SerializeReference]
        public List<BaseNode> nodes = new List<BaseNode>();

        /// <summary>The graph's edges.</summary>
        [SerializeReference]
        public List<SerializableEdge> edges = new List<SerializableEdge>();

        /// <summary>Raised when a node is added, removed or edited.</summary>
        public event Action<GraphChanges> onGraphChanges;

        private Scene linkedScene;

        /// <summary>Called when the asset is enabled.</summary>
        protected virtual void OnEnable()
        {
        }

        /// <summary>Called when the asset is disabled.</summary>
        protected virtual void OnDisable()
        {
        }

        /// <summary>Links the graph to the scene whose objects it refers to.</summary>
        public void LinkToScene(Scene scene)
        {
            linkedScene = scene;
        }

        /// <summary>Whether the graph is linked to a valid scene.</summary>
        public bool IsLinkedToScene()
        {
            return linkedScene.IsValid();
        }

        /// <summary>Host-side: adds <paramref name="node"/> (its ports are built) and raises addedNode.</summary>
        public void AddNode(BaseNode node)
        {
            _ = node.inputPorts;
            nodes.Add(node);
            onGraphChanges?.Invoke(new GraphChanges { addedNode = node });
        }

        /// <summary>Host-side: removes <paramref name="node"/> with its edges and raises removedNode.</summary>
        public void RemoveNode(BaseNode node)
        {
            edges.FindAll(edge => edge.inputNode == node || edge.outputNode == node).ForEach(Disconnect);
            nodes.Remove(node);
            onGraphChanges?.Invoke(new GraphChanges { removedNode = node });
        }

        /// <summary>Host-side: raises nodeChanged, as the editor does when a node's field is edited.</summary>
        public void NotifyNodeChanged(BaseNode node)
        {
            onGraphChanges?.Invoke(new GraphChanges { nodeChanged = node });
        }

        /// <summary>
        /// Host-side: connects <paramref name="output"/> to <paramref name="input"/> and returns the edge.
        /// A port that does not allow multiple edges loses its previous one.
        /// </summary>
        public SerializableEdge Connect(NodePort output, NodePort input)
        {
            foreach (NodePort port in new[] { output, input })
            {
                if (!port.allowMultiple)
                {
                    new List<SerializableEdge>(port.GetEdges()).ForEach(Disconnect);
                }
            }

            var edge = new SerializableEdge
            {
                outputNode = output.owner,
                outputPort = output,
                inputNode = input.owner,
                inputPort = input
            };
            output.GetEdges().Add(edge);
            input.GetEdges().Add(edge);
            edges.Add(edge);
            return edge;
        }

        private void Disconnect(SerializableEdge edge)
        {
            edge.outputPort.GetEdges().Remove(edge);
            edge.inputPort.GetEdges().Remove(edge);
            edges.Remove(edge);
        }
    }
}
