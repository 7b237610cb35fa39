/*
 * Holds a graph asset and its scene object, and derives the graph's name and asset path when none
 * have been set. The name falls back to the asset's name, or else to the BaseGraph type name. The
 * path falls back to FullPath plus that name.
 */
namespace AudioGame.Environment.Graphs.Configurations
{
    using GraphProcessor;
    using UnityEngine;

    [CreateAssetMenu(fileName = "NodeGraphConfig",
        menuName = "AudioGame/ScriptableObjects/Graphs/Configurations/NodeGraphConfig")]
    public class NodeGraphConfig : ScriptableObject
    {
        public BaseGraph graphAsset;
        public SceneGraphBehaviour SceneObject { get; set; }

        protected string basePath = string.Empty;
        protected string graphPath = string.Empty;
        protected string graphName = string.Empty;

        public static string BasePath => "Assets/Resources/ScriptableObjects";
        public static string GraphsPath => "Graphs";
        public static string FullPath => BasePath + "/" + GraphsPath;

        public string GraphName
        {
            get
            {
                if (!string.IsNullOrEmpty(graphName))
                {
                    return graphName;
                }

                return graphAsset != null ? graphAsset.name : typeof(BaseGraph).Name;
            }
            set => graphName = value;
        }

        public string GraphPath 
        {
            get
            {
                // For example, with no path set and a graph asset named Forest, this gives
                // Assets/Resources/ScriptableObjects/Graphs/Forest.asset.
                return string.IsNullOrEmpty(graphPath) ? FullPath + "/" + GraphName + ".asset" : graphPath;
            }
            set => graphPath = value;
        }
    }
}
