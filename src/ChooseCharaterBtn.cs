using UnityEngine;

public class ChooseCharaterBtn : MonoBehaviour {
	// Start is called before the first frame update
	void Start()
    {
		GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
			// The button object's name must be an integer; Convert.ToInt32 throws FormatException
			// otherwise.
			GetComponentInParent<SelectPlayer>().characterIndex = System.Convert.ToInt32( gameObject.name);
			GetComponentInParent<SelectPlayer>().UpdateProfile();
		});
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
