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
            // With nothing selected yet, the first connected exit is chosen.
            int newRefIndex = 0;

            if (player.SelectedDestination.destination != null)
            {
                // If the current selection is not among the exits the index is -1, and stepping
                // back takes it to the wrap branch.
                newRefIndex = outputPorts.FindIndex((port) => port.fieldName == player.SelectedDestination.direction);
                newRefIndex--;

                // If the index is invalid, should play the las option
                if (newRefIndex < 0)
                {
                    var lastPort = outputPorts.LastOrDefault();
                    if (lastPort != null)
                    {
                        // With no connected exits the selection stays as it was, and its direction
                        // is replayed anyway.
                        player.SelectedDestination = (lastPort.fieldName, lastPort.GetConnection()?.inputNode);
                    }
                    
                    PlayDirection(player.SelectedDestination.direction, player.transform.position, orientationsOrder);
                    return player.SelectedDestination;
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
