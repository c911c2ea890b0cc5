/*
 * Pushes a Player in this trigger along -transform.right, unless its characterIndex is 10. The
 * push applies only when a ray from 0.1 above this object reaches that collider first. Strength
 * falls with distance and is then shaped by windMulti.
 */
using UnityEngine;

public class TrapWind : MonoBehaviour
{
	public float Power;
	public float maxDistance;
	public AnimationCurve windMulti;
	private RaycastHit info;

	// Start is called before the first frame update
	void Start()
    {
        
    }

    void OnTriggerStay(Collider other)
    {
		Debug.DrawRay(transform.position + Vector3.up * 0.1f, other.transform.position - transform.position,Color.yellow);
		if (Physics.Raycast(transform.position + Vector3.up * 0.1f, other.transform.position - transform.position, out info) && info.transform.name == other.name) {
			// Trigger callbacks also reach disabled components, so enabled is checked here.
			if (enabled && other.tag == "Player") {
				if (other.GetComponentInParent<CharacterCtr>().characterIndex != 10) {
					var dis = Vector3.Distance(other.transform.position, transform.position);
					if (dis < maxDistance) {
						float multi = 1;
						if(dis > 0f) {
							// For example, maxDistance 10 at distance 4 gives 0.6. The force is
							// then windMulti(0.6) times Power times 0.5.
							multi = 1f - (dis / maxDistance);
						}

						multi = windMulti.Evaluate(multi);

						other.GetComponentInParent<CharacterCtr>().ExtraForce(-transform.right * multi * Power*0.5f);

					}
				}
			}
		}
	}
}
