namespace AudioGame.Environment.Directions.ScriptableObjects
{
    using AudioGame.Environment.Data;
    using AudioGame.Environment.Graphs.Nodes;
    using AudioGame.Extensions.GraphProcessor;
    using AudioGame.Player;
    using GraphProcessor;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public abstract class SelectionDirection : ScriptableObject
    {
        /// <summary>
        /// Create a concrete class of selection direction based on a <paramref name="axis"/> value
        /// </summary>
        public static SelectionDirection CreateFrom(Vector2 axis, List<SelectionDirection> availableDirections = null)
        {
            if (availableDirections?.Count > 0)
            {
                // The first direction whose condition accepts the axis; null when none does or the
                // list is null or empty.
                return availableDirections.Find((direction) => direction.Condition(axis));
            }

            return null;
        }
        /// <summary>
        /// Condition to verify if the direction is valid to choose
        /// </summary>
        public abstract bool Condition(Vector2 directionAxis);

        /// <summary>
        /// Interpret the input of player (left and right) move, to select a new available direction for listeting
        /// </summary>
        public abstract (string direction, BaseNode destination) InformOrientation(AreaNode currentArea, ListenController player, List<OrientationDirection> orientations = null);

        /// <summary>
        /// Plays the exit's cue and returns the exit name with the node it leads to, or a default
        /// pair when the port has no connection.
        /// </summary>
        protected static (string direction, BaseNode destination) PlayDirection(NodePort port, ListenController player, List<OrientationDirection> orientations)
        {
            var connection = port.GetConnection();
            if (connection == null)
            {
                return (default);
            }

            PlayDirection(port.fieldName, player.transform.position, orientations);
            var nextNode = connection.inputNode;
            if (Debug.isDebugBuild)
            {
                Debug.LogFormat("DESTINATION NODE: {0}", nextNode.GetCustomName());
            }

            // Remembers the node on the other end of a link that does not start at the current
            // area as the way back.
            if (connection.outputNode != null && connection.outputNode != player.CurrentAreaNode)
            {
                player.BackDestination = ("back", connection.outputNode);
                if (Debug.isDebugBuild)
                {
                    Debug.LogFormat("BACK NODE: {0}", player.BackDestination.destination.GetCustomName());
                }
            }

            return (port.fieldName, nextNode);
        }

        /// <summary>
        /// Playing the audio of direction based on a names of direction
        /// </summary>
        /// <param name="directionName"></param>
        protected static void PlayDirection(string directionName, Vector3 referencePosition, List<OrientationDirection> orientations)
        {
            // Find returns a default entry when no orientation matches, so a missing name only
            // skips the sound; a null orientations list throws.
            var options = orientations.Find((orientation) => orientation.direction == directionName);
            if (options.audio != null)
            {
                AudioSource.PlayClipAtPoint(options.audio, referencePosition);
            }
        }

        protected bool AddReturn(ref List<NodePort> outputPorts, AreaNode currentArea, List<OrientationDirection> orientationsOrder)
        {
            var backPortName = "back";
            // The back exit is added only once.
            var hasBackPort = outputPorts.Exists((port) => port.fieldName == backPortName);
            // Add return orientation if not exists
            if (!hasBackPort)
            {
                // Getting the source input
                var sourceNodePort = currentArea.inputPorts.FirstOrDefault((p) => p.GetConnection() != null);
                if (sourceNodePort != null)
                {
                    // If is still using source name, change to back
                    if (sourceNodePort.portData.displayName.ToLower() == "source")
                    {
                        // Renames the port itself, so the change persists on the node and later
                        // lookups see "back".
                        sourceNodePort.fieldName = backPortName;
                        sourceNodePort.portData.displayName = backPortName;
                    }

                    outputPorts.Add(sourceNodePort);

                    // If has more than one option, order the linked exits and the back port by the
                    // orientations
                    if (outputPorts.Count > 1)
                    {
                        outputPorts = outputPorts.OrderBy((port) => orientationsOrder.FindIndex((orientation) => orientation.direction == port.fieldName)).ToList();
                    }

                    // Add back port
                    return true;
                }
            }

            return false;
        }
    }
}
