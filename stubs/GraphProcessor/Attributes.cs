// Stand-in for NodeGraphProcessor's node attributes and ICreateNodeFrom (GraphProcessor).
using System;

namespace GraphProcessor
{
    /// <summary>
    /// Places a node type in the editor's create menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class NodeMenuItemAttribute : Attribute
    {
        /// <summary>The menu path.</summary>
        public string menuTitle;

        /// <summary>Places the node at <paramref name="menuTitle"/>.</summary>
        public NodeMenuItemAttribute(string menuTitle)
        {
            this.menuTitle = menuTitle;
        }
    }

    /// <summary>
    /// Makes a field an input port.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InputAttribute : Attribute
    {
        /// <summary>The port's label; the field name when empty.</summary>
        public string name;

        /// <summary>Whether the port accepts more than one edge.</summary>
        public bool allowMultiple = false;
    }

    /// <summary>
    /// Makes a field an output port.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class OutputAttribute : Attribute
    {
        /// <summary>The port's label; the field name when empty.</summary>
        public string name;

        /// <summary>Whether the port accepts more than one edge.</summary>
        public bool allowMultiple = true;
    }

    /// <summary>
    /// Shows a port's field value in the node body.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShowAsDrawerAttribute : Attribute
    {
    }

    /// <summary>
    /// A node the editor can create from a dropped object.
    /// </summary>
    public interface ICreateNodeFrom<T>
    {
        /// <summary>Fills the node from <paramref name="value"/>; false rejects it.</summary>
        bool InitializeNodeFromObject(T value);
    }
}
