/*
 * Bakes the attached NavMeshSurface once, when Start runs.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshSurface))]
public class NavBuildStart : MonoBehaviour {
    private void Start() {
        GetComponent<NavMeshSurface>().BuildNavMesh();
    }
}
