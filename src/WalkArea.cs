/*
 * Box, given by world center and size, where wandering units pick random destinations.
 */
using UnityEngine;
public class WalkArea : MonoBehaviour {
    public Vector3 center;

    public Vector3 area;

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(center, area);
    }
}
