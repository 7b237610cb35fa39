// Stand-in for NodeGraphProcessor's BaseNode (GraphProcessor): a node whose ports come from its
// fields marked [Input] and [Output].
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GraphProcessor
{
    /// <summary>
    /// A graph node. Its ports are built from its [Input]/[Output] fields in declaration order.
    /// </summary>
    [Serializable]
    public abstract class BaseNode
    {
        [SerializeField]
        private string customName;

        [NonSerialized]
        private List<NodePort> inputs;

        [NonSerialized]
        private List<NodePort> outputs;

        /// <summary>The node's name; the type name unless overridden.</summary>
        public virtual string name => GetType().Name;

        /// <summary>Whether the editor lets the node be renamed.</summary>
        public virtual bool isRenamable => false;

        /// <summary>The node's input ports.</summary>
        public List<NodePort> inputPorts
        {
            get
            {
                BuildPorts();
                return inputs;
            }
        }

        /// <summary>The node's output ports.</summary>
        public List<NodePort> outputPorts
        {
            get
            {
                BuildPorts();
                return outputs;
            }
        }

        /// <summary>The custom name if one is set, else <see cref="name"/>.</summary>
        public string GetCustomName()
        {
            return string.IsNullOrEmpty(customName) ? name : customName;
        }

        /// <summary>Host-side: renames the node, as the editor does.</summary>
        public void SetCustomName(string newName)
        {
            customName = newName;
        }

        private void BuildPorts()
        {
            if (inputs != null)
            {
                return;
            }
            inputs = new List<NodePort>();
            outputs = new List<NodePort>();

            var chain = new List<Type>();
            for (Type type = GetType(); type != typeof(BaseNode); type = type.BaseType)
            {
                chain.Insert(0, type);
            }
            foreach (Type type in chain)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetCustomAttribute<InputAttribute>() is InputAttribute input)
                    {
                        inputs.Add(new NodePort(this, field.Name, input.name, input.allowMultiple));
                    }
                    else if (field.GetCustomAttribute<OutputAttribute>() is OutputAttribute output)
                    {
                        outputs.Add(new NodePort(this, field.Name, output.name, output.allowMultiple));
                    }
                }
            }
        }
    }
}
