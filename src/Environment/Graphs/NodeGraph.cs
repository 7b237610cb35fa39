/*
 * Keeps a graph's list of scene references in step with its nodes and resolves the graph's
 * starting node. HandleGraphChanges is subscribed between OnEnable and OnDisable. It drops
 * references to removed nodes and creates or updates a reference for each changed node, reading
 * the node's object through a reflected property or field. LookupReferences later walks that list
 * and writes each stored object back into the node whose custom name matches, through
 * SceneReference.UpdateRefOnNode.
 */
using GraphProcessor;
using System.Linq;
using UnityEngine;

namespace AudioGame.Environment.Graphs
{
    using AudioGame.Environment.Graphs.Nodes;
    using AudioGame.UnityExtensions;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    [CreateAssetMenu(fileName = "NodeGraph", 
        menuName = "AudioGame/ScriptableObjects/Graphs/NodeGraph")]
    public class NodeGraph : BaseGraph
    {
        /// <summary>
        /// Entries are serialized as managed references, so null entries and subclasses of
        /// SceneReference keep their form.
        /// </summary>
        [SerializeReference]
        public List<SceneReference> sceneObjectRefs = new List<SceneReference>();

        /// <summary>
        /// Get the initial node of the graph
        /// </summary>
        public virtual BaseNode InitialNode
        {
            get 
            {
                // Prefers an area node that is marked initial and has an area object; otherwise it
                // takes the first node, or null for an empty graph.
                var initialNode = nodes.Find((node) => node is AreaNode areaNode && areaNode.IsInitial && areaNode.AreaObject != null);
                return initialNode ?? nodes.FirstOrDefault();
            }
        }

        /// <summary>
        /// OnEnable virtual method implementation
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // The matching unsubscribe in OnDisable means a later re-enable does not attach the
            // handler a second time.
            onGraphChanges += HandleGraphChanges;
        }

        /// <summary>
        /// OnDisable implementation
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            onGraphChanges -= HandleGraphChanges;
        }

        /// <summary>
        /// Update the nodes from sceneObjectRefs by matching names with nodes
        /// </summary>
        public virtual void LookupReferences()
        {
            if (sceneObjectRefs.Count == 0)
            {
                return;
            }

            sceneObjectRefs.ForEach((sceneRef) =>
            {
                // Only entries with a live object can match, and the first node whose custom name
                // equals the entry name wins. Entries that match no node are skipped.
                var nodeMatch = nodes.FirstOrDefault((node) => sceneRef?.gameObject != null && sceneRef?.name == node.GetCustomName());
                if (nodeMatch != null)
                {
                    sceneRef.UpdateRefOnNode(nodeMatch);
                }
            });
        }

        protected virtual void HandleGraphChanges(GraphChanges changes)
        {
            // remove lookup if removed node
            if (changes.removedNode != null)
            {
                // Entries pointing at a removed node are dropped before the changed-node check, so
                // a change that only removes a node still cleans up.
                sceneObjectRefs.RemoveAll((sceneRef) => sceneRef.node == changes.removedNode);
            }

            if (changes.nodeChanged == null)
            {
                return;
            }

            Type nodeType = changes.nodeChanged.GetType();
            // A reflected property that holds the object is preferred, and the field lookup runs
            // only when no such property exists. If neither exists, gameObjectNode stays null.
            PropertyInfo gameObjectProp = nodeType.GetGameObjectProperty();
            UnityEngine.Object gameObjectNode = null;
            if (gameObjectProp != null)
            {
                gameObjectNode = (UnityEngine.Object)gameObjectProp.GetValue(changes.nodeChanged);
            }
            else
            {
                FieldInfo gameObjectField = nodeType.GetGameObjectField();
                if (gameObjectField != null)
                {
                    gameObjectNode = (UnityEngine.Object)gameObjectField.GetValue(changes.nodeChanged);
                }
            }

            if (sceneObjectRefs == null)
            {
                sceneObjectRefs = new List<SceneReference>();
            }

            var nodeCustomName = changes.nodeChanged.GetCustomName();
            // An entry matches on an area node's LastName, on the node's name property, or on its
            // current custom name, and the first such entry is used.
            var matchingRef = sceneObjectRefs.FirstOrDefault((sceneRef) =>
            {
                var matchesLastName = false;
                if (changes.nodeChanged is AreaNode areaNode)
                {
                    matchesLastName = areaNode.LastName == sceneRef.name;
                }

                return matchesLastName || sceneRef.name == changes.nodeChanged.name || sceneRef.name == nodeCustomName;
            });

            if (matchingRef == null)
            {
                // A node seen for the first time gets a new entry, whose object is null if no
                // property or field was found.
                sceneObjectRefs.Add(new SceneReference()
                {
                    name = nodeCustomName,
                    gameObject = gameObjectNode,
                    node = changes.nodeChanged
                });
                return;
            }

            // An existing entry is renamed to the current custom name and pointed at the changed
            // node and its object, so the next LookupReferences matches by the new name.
            matchingRef.name = nodeCustomName;
            matchingRef.gameObject = gameObjectNode;
            matchingRef.node = changes.nodeChanged;
        }
    }

    /// <summary>
    /// Pairs a node's custom name with a scene object and the node it belongs to, in a serializable
    /// form stored in the graph.
    /// </summary>
    [System.Serializable]
    public class SceneReference
    {
        public string name = string.Empty;
        public UnityEngine.Object gameObject;
        public BaseNode node;

        /// <summary>
        /// Try to set the referenced object into the <paramref name="node"/> property or field that holds a game object
        /// </summary>
        public virtual bool UpdateRefOnNode(BaseNode node)
        {
            // With no stored object, nothing is set and the method returns false.
            if (gameObject == null)
            {
                return false;
            }
            var nodeUpdated = false;
            var nodeType = node.GetType();
            PropertyInfo gameObjectProp = nodeType.GetGameObjectProperty();
            // The stored object is resolved through FindPrefabInstance; when that gives null, the
            // node is left unchanged.
            UnityEngine.GameObject refInstance = gameObject.FindPrefabInstance();
            if (gameObjectProp != null)
            {
                if (refInstance != null)
                {
                    // The member receives the component of its declared type from that instance,
                    // which is null when the instance lacks one, and the method still reports
                    // true.
                    gameObjectProp.SetValue(node, refInstance.GetComponent(gameObjectProp.PropertyType));
                    nodeUpdated = true;
                }
            }
            else
            {
                // As in HandleGraphChanges, the field is used only when no matching property
                // exists.
                FieldInfo gameObjectField = nodeType.GetGameObjectField();
                if (gameObjectField != null)
                {
                    if (refInstance != null) 
                    { 
                        gameObjectField.SetValue(node, refInstance.GetComponent(gameObjectField.FieldType));
                        nodeUpdated = true;
                    }
                }
            }

            return nodeUpdated;
        }
    }
}
