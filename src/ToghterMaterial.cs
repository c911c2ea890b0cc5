using UnityEngine;

/// <summary>
/// Also runs in the editor, copying child 0's shared material onto every child. Each child needs a
/// MeshRenderer.
/// </summary>
[ExecuteInEditMode]
public class ToghterMaterial : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Material _mat = transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
        for(int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = _mat;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
