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

    [CreateAssetMenu(fileName = "BackwardDirection",
        menuName = "AudioGame/ScriptableObjects/Movement/BackwardDirection")]
    public class BackwardDirection : SelectionDirection
    {
        public override bool Condition(Vector2 directionAxis)
        {
            // Negative horizontal input selects this direction.
            return directionAxis.x < 0;
        }

        public override (string direction, BaseNode destination) InformOrientation(AreaNode currentArea, ListenController player, List<OrientationDirection> orientationsOrder = null)
        {
            var outputPorts = currentArea.GetOutputPortsWithConnections(orientationsOrder).ToList();
            // Adds the incoming link as a "back" choice, as the forward direction does.
            AddReturn(ref outputPorts, currentArea, orientationsOrder);
            // With nothing selected yet, the first choice is chosen.
            int newRefIndex = 0;

            if (player.SelectedDestination.destination != null)
            {
                // If the current selection is not among the choices the index is -1, and stepping
                // back takes it to the wrap branch.
                newRefIndex = outputPorts.FindIndex((port) => port.fieldName == player.SelectedDestination.direction);
                newRefIndex--;

                // If the index is invalid, should play the last option; with no choices nothing is
                // played.
                if (newRefIndex < 0)
                {
                    newRefIndex = outputPorts.Count - 1;
                }
            }

            var nodePort = outputPorts.ElementAtOrDefault(newRefIndex);
            if (nodePort != null)
            {
                player.SelectedDestination = PlayDirection(nodePort, player, orientationsOrder);
            }

            return player.SelectedDestination;
        }
    }
}
