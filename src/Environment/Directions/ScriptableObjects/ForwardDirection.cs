/*
 * Advances the player's listening selection one exit forward around the current area node, wraps
 * to the first exit, and plays that exit's orientation sound. The choices are the connected output
 * ports in orientation order, plus the incoming link that AddReturn adds as "back". The result is
 * stored in player.SelectedDestination and also returned.
 */
namespace AudioGame.Environment.Directions.ScriptableObjects
{

    using AudioGame.Environment.Data;
    using AudioGame.Environment.Graphs.Nodes;
    using AudioGame.Extensions.GraphProcessor;
    using AudioGame.Player;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [CreateAssetMenu(fileName = "ForwardDirection",
        menuName = "AudioGame/ScriptableObjects/Movement/ForwardDirection")]
    public class ForwardDirection : SelectionDirection
    {
        public override bool Condition(Vector2 directionAxis)
        {
            // Any positive horizontal axis selects forward; a zero axis matches neither this nor
            // the backward direction.
            return directionAxis.x > 0;
        }

        public override (string direction, GraphProcessor.BaseNode destination) InformOrientation(AreaNode currentArea, ListenController player, List<OrientationDirection> orientationsOrder = null)
        {
            var outputPorts = currentArea.GetOutputPortsWithConnections(orientationsOrder).ToList();
            GraphProcessor.NodePort nodePort = null;
            AddReturn(ref outputPorts, currentArea, orientationsOrder);
            if (player.SelectedDestination.destination != null)
            {
                // A port matches on its field name or its lower-cased display name. If no port
                // matches, FindIndex gives -1 and the increment lands on the first choice.
                var newRefIndex = outputPorts.FindIndex((port) => port.fieldName == player.SelectedDestination.direction
                    || port.portData.displayName.ToLower() == player.SelectedDestination.direction);
                newRefIndex++;

                // If the index is invalid, should play the first option
                if (newRefIndex >= outputPorts.Count)
                {
                    // Past the last choice, the selection is cleared and the first choice is
                    // taken; for example, with three choices and the third selected, index 3 wraps
                    // to 0.
                    newRefIndex = 0;
                    player.SelectedDestination = (default);
                    nodePort = outputPorts.FirstOrDefault();
                }
                else
                {
                    nodePort = outputPorts.ElementAtOrDefault(newRefIndex);
                }
            }
            else
            {
                nodePort = outputPorts.FirstOrDefault();
            }

            // With no choices, no sound plays and the selection is returned as it is, which after
            // the wrap branch is the cleared default.
            if (nodePort != null)
            {
                player.SelectedDestination = PlayDirection(nodePort, player, orientationsOrder);
            }

            return player.SelectedDestination;
        }
    }
}
