using UnityEngine;
using UnityEngine.UI;

public class ToLobby : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Any click loads scene 0 through LevelManager.
        GetComponent<Button>().onClick.AddListener(() => { MonoSingleton<LevelManager>.Instance.changeScene(0); });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
