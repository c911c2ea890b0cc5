using UnityEngine;
using UnityEngine.SceneManagement;

public class NextLevelShowLimit : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Hidden on the second-to-last build scene, which counts as the last level here.
        if(SceneManager.GetActiveScene().buildIndex == SceneManager.sceneCountInBuildSettings - 2)
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
