// Stand-in for UnityEngine.AI.NavMeshObstacle (Unity engine): only its enabled state; it carves nothing.
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
    }
}
