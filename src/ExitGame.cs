using UnityEngine;

public class ExitGame : MonoBehaviour {
	// Start is called before the first frame update
	void Start()
    {
		GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
			// Application.Quit has no effect inside the editor.
			Application.Quit();
		});
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
