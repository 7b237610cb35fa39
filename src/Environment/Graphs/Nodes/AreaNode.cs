/*
 * Defines a renamable graph node for one game area. It has an initial flag, an input port for its
 * Area object, a single-link Source input, and four single-link exits named front, right, back and
 * left. Its methods return the output ports sorted by a given orientation order, optionally
 * filtered, and GetOutputPortsWithConnections keeps only the connected exits.
 */
using AudioGame.Environment.Data;
using AudioGame.Extensions.GraphProcessor;
using GraphProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AudioGame.Environment.Graphs.Nodes
{
    [Serializable, NodeMenuItem("AudioGame/Area")]
    public class AreaNode : BaseNode
    {
        public override string name => "Area";

        public override bool isRenamable => true;
        public string LastName { get; set; }

        [SerializeField]
        protected bool initial = false;

        [SerializeField, Input(name = "Area scene"), ShowAsDrawer]
        protected Area areaObject;

        /// <summary>
        /// Only one incoming link is allowed; the selection directions use this connected input,
        /// renamed to "back", as the way back.
        /// </summary>
        [SerializeField, Input(name = "Source", allowMultiple = false)]
        protected AreaNode source;

        [SerializeField, Output(allowMultiple = false)]
        protected AreaNode front;

        [SerializeField, Output(allowMultiple = false)]
        protected AreaNode right;

        [SerializeField, Output(allowMultiple = false)]
        protected AreaNode back;

        [SerializeField, Output(allowMultiple = false)]
        protected AreaNode left;

        public Area AreaObject
        {
            get => areaObject;
            set => areaObject = value;
        }

        public bool IsInitial => initial;

        public IEnumerable<NodePort> GetOutputPortsInOrder(List<string> orderList)
        {
            // IndexOf gives -1 for a port that is not in the list, so unlisted ports sort before
            // listed ones; orderby is stable, so ties keep their port order.
            return from port in outputPorts
                   orderby orderList.IndexOf(port.fieldName)
                   select port;
        }

        public IEnumerable<NodePort> GetOutputPortsInOrder(List<OrientationDirection> orderList, Func<NodePort, bool> condition = null)
        {
            // Orientations are matched on their direction field against the port field names
            // front, right, back and left, and unmatched ports sort first.
            var queriedOutputs =  from port in outputPorts
                                  orderby orderList.FindIndex((orientation) => orientation.direction == port.fieldName)
                                  select port;
            if (condition != null)
            {
                return queriedOutputs.Where(condition);
            }

            return queriedOutputs;
        }

        public IEnumerable<NodePort> GetOutputPortsWithConnections(List<OrientationDirection> orderList)
        {
            return GetOutputPortsInOrder(orderList, (port) => port.GetConnection() != null);
        }
    }
}
