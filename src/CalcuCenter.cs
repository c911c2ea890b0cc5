using UnityEngine;
using UnityEngine.UI;

public class CalcuCenter : MonoBehaviour
{
	public RectTransform[] upper;
	public RectTransform[] downner;
	private float unit;
	// Start is called before the first frame update
	void Start()
	{
		// Spacing example: height 1080 with 4 items gives (540-100)/4 = 110, so upper items sit at
		// 540, 650, 760… and downner items mirror them downward.
		unit = (Screen.height*0.5f-100f) / upper.Length;
		for(int i=0;i<upper.Length;i++) {
			upper[i].position = new Vector3(upper[i].position.x, (Screen.height * 0.5f) + i * unit, upper[i].position.z);
		}
		for (int i = 0; i < downner.Length; i++) {
			downner[i].position = new Vector3(downner[i].position.x, (Screen.height * 0.5f) - i * unit, downner[i].position.z);
		}
	}

	// Update is called once per frame
	void Update()
    {
        
    }
}
