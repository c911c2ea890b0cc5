using UnityEngine;
using UnityEngine.UI;

public class SpecialStart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            // 81 is a build scene index passed to LevelManager; it must match the scene list.
            LevelManager.Instance.changeScene(81);
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
