/*
 * Makes sure this component has a graph linked to its scene, in edit and play mode. Awake loads
 * the NodeGraph resource when no graph or an unnamed one is set; OnEnable creates an empty graph
 * if it is still null, then links it.
 */
using GraphProcessor;
using AudioGame.Environment.Graphs;
using UnityEngine;

[ExecuteAlways]
public class SceneGraphBehaviour : MonoBehaviour
{
    public BaseGraph graph;

    protected virtual void Awake()
    {
        // For standalone default Graph
        if (graph == null || (graph != null && string.IsNullOrWhiteSpace(graph.name)))
        {
            graph = Resources.Load<NodeGraph>("NodeGraph");
        }
    }

    protected virtual void OnEnable()
    {
        if (graph == null)
            graph = ScriptableObject.CreateInstance<BaseGraph>();

        if (!graph.IsLinkedToScene())
        {
            graph.LinkToScene(gameObject.scene);
        }
    }
}
