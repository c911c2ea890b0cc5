using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Runs in the editor too, so the obstacle follows box collider edits without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class NaviMeshSizeFilter : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<NavMeshObstacle>().size = GetComponent<BoxCollider>().size;
        GetComponent<NavMeshObstacle>().center = GetComponent<BoxCollider>().center;
    }
}
