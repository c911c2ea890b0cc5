using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class ProcessColor : MonoBehaviour
{
    public Gradient color;
    // Start is called before the first frame update
    void Start()
    {

        var data = GameMoneyCtr.getData();
        // Progress 1 maps to 0 on the gradient; this writes the shared material, so every renderer
        // using it changes.
        transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.SetColor("_BaseColor", color.Evaluate((float)(data.gameProcess - 1) / SceneManager.sceneCountInBuildSettings));

    }

    // Update is called once per frame
    void Update()
    {

    }
}
