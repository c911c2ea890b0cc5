/*
 * Casts a ray each frame from the main camera toward the player, stopping 1 unit short, against
 * the masked layers. It places this transform at the nearest hit and finalPos at the farthest.
 * Both points and their midpoint are written to two materials. With no hits, the two points ease
 * back toward the camera.
 */
using UnityEngine;

public class TransTrack : MonoBehaviour
{
    public Material sm;
    public Material sm2;
    public LayerMask mask;
    RaycastHit[] info;
    Vector3 finalPos;
    // Start is called before the first frame update
    void Start()
    {
    }
    private void Update()
    {
        // The direction vector is not normalized, but the ray length is set by the distance
        // argument: camera-to-player distance minus 1.
        info = Physics.RaycastAll(Camera.main.transform.position,
            MonoSingleton<LevelManager>.Instance.player.transform.position - Camera.main.transform.position
            , Vector3.Distance(MonoSingleton<LevelManager>.Instance.player.transform.position, Camera.main.transform.position) - 1
            , mask);
        Debug.Log(info.Length);
        

        if(info.Length>0)
        {
            // RaycastAll does not sort its hits by distance, so the first hit seeds both extremes
            // and the loop scans the rest.
            RaycastHit far = info[0];
            RaycastHit close = info[0];
            float closenumber = Vector3.Distance(info[0].point, Camera.main.transform.position);
            float farnumber = Vector3.Distance(info[0].point, Camera.main.transform.position);

            if(info.Length>1)
            {
                for (int i = 1; i < info.Length; i++)
                {
                    float tmpnumber = Vector3.Distance(info[i].point, Camera.main.transform.position);
                    if (tmpnumber > farnumber)
                    {
                        farnumber = tmpnumber;
                        far = info[i];
                    }


                    if (tmpnumber < closenumber)
                    {
                        closenumber = tmpnumber;
                        close = info[i];
                    }
                }
            }

            Debug.DrawLine(far.point,close.point,Color.red);



            // With a single hit, both points are the same, so the segment passed to the shaders
            // has zero length.
            transform.position = close.point;
            finalPos = far.point;

        }
        else
        {
            // With no hit, both ease toward the camera at 5×deltaTime per frame, each from where it was.
            transform.position = Vector3.Lerp(transform.position, Camera.main.transform.position, Time.deltaTime*5);
            finalPos = Vector3.Lerp(finalPos, Camera.main.transform.position, Time.deltaTime * 5);
        }

        // Both materials get the same three vectors: the near point, the far point and their
        // midpoint.
        sm.SetVector("Vector3_3639EF89", transform.position);
        sm.SetVector("Vector3_C4FC241C", finalPos);
        sm.SetVector("Vector3_AED2B519", (transform.position + finalPos) * 0.5f);
        sm2.SetVector("Vector3_3639EF89", transform.position);
        sm2.SetVector("Vector3_C4FC241C", finalPos);
        sm2.SetVector("Vector3_AED2B519", (transform.position + finalPos) * 0.5f);
    }
}
