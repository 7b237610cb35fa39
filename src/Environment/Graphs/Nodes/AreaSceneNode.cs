/*
 * A graph node that exposes an Area through its output port. InitializeNodeFromObject, which
 * ICreateNodeFrom<Area> requires, stores the given area and always reports success.
 */
using GraphProcessor;
using System;
using UnityEngine;

namespace AudioGame.Environment.Graphs.Nodes
{
    [Serializable, NodeMenuItem("AudioGame/AreaScene")]
    public class AreaSceneNode : BaseNode, ICreateNodeFrom<Area>
    {
        public override string name => "Area Scene";

        [Output(name = "Area")]
        [SerializeField]
        public Area area;

        public bool InitializeNodeFromObject(Area value)
        {
            area = value;

            return true;
        }
     }
}
