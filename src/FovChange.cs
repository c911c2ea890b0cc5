/*
 * Keeps a field-of-view slider, its saved value and the virtual camera lens in step. Awake
 * restores the slider from PlayerPrefs. Update slides a marker between DOWNPos and UpperPos in
 * proportion to the value. fovChange applies the value to the lens, stamps holdingBar and saves
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FovChange : MonoBehaviour
{
	public float minFov;
	public float maxFov;
	private Slider sd;
	public RectTransform fakeShowPos;
	public RectTransform UpperPos;
	public RectTransform DOWNPos;
	private float rate;
	private Vector3 DErate;
	// Start is called before the first frame update
	void Awake()
    {
		sd = GetComponent<Slider>();
		sd.value = PlayerPrefs.GetFloat("FOV",sd.minValue);
	}

	// Update is called once per frame
	void Update() {
		// For example, a slider range of 30 to 90 at value 60 gives rate 0.5, which puts the
		// marker halfway.
		rate=(sd.value-sd.minValue)/(sd.maxValue-sd.minValue);
		fakeShowPos.position = new Vector3(fakeShowPos.position.x, rate * (UpperPos.position.y - DOWNPos.position.y) + DOWNPos.position.y, fakeShowPos.position.z);
		DErate = fakeShowPos.position;
	}

	public void fovChange(float val) {
		MonoSingleton<UserInput>.Instance.Vcam.m_Lens.FieldOfView = sd.value;
		MonoSingleton<UserInput>.Instance.holdingBar = Time.unscaledTime;
		PlayerPrefs.SetFloat("FOV", sd.value);
	}
}
