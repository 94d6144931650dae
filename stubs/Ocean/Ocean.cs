// Stand-in for the ocean asset's Ocean class (global namespace; asset not rebuilt): no water is
// drawn; the singleton always exists and only keeps the transform the water should follow.
using UnityEngine;

public class Ocean
{
    public static Ocean Singleton { get; } = new Ocean();

    public Transform FollowTarget { get; private set; }

    public void AssignFolowTarget(Transform target) { FollowTarget = target; }
}
