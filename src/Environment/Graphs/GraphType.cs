/*
 * Lifetime category for environment graphs, either persistent or temporary.
 */
namespace AudioGame.Environment.Graphs
{
    public enum GraphType { PERSISTENT, TEMPORARY }
}
