/*
 * Moves the object along a chain of waypoints built from relative offsets, stepping once per
 * rendered frame. Start anchors the chain at the current position and caches the world points.
 * Update steps toward the current target. On arrival it advances or reverses the index and takes
 * the segment speed from the move list. With connect set, reaching the last point shifts the whole
 * chain to begin there, so the path repeats onward instead of reversing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaiDanMove : MonoBehaviour
{
    public List<MoveData> moveTo;
    public float speed;
    public bool connect;
    private Vector3 startPos;
    private Vector3 targetPos;
    private int roadMap;
    private List<Vector3> worldMap;
    private bool editstart;
    private int moveIndex;
	private bool countUp;
	private float needWaitTime;
	private int start;
	private int end;
	void Start() {
		if (moveTo.Count < 1) {
			enabled = false;
			return;
		}
		editstart = true;
		moveIndex = 0;
        startPos = transform.position;
        if(moveTo.Count > 0) {
            targetPos = transform.position + moveTo[0].localMove;
            moveIndex++;
			countUp = true;
			start = 0;
			end = 1;
		}
        roadMap = 0;
        worldMap = new List<Vector3>();
        // Builds Count+1 world points, each one the previous point plus one offset. For example,
        // start (0,0,0) with offsets (2,0,0) and (0,3,0) gives (0,0,0), (2,0,0) and (2,3,0).
        for (int i = 0;i< moveTo.Count + 1; i++) {
            if(i == 0) {
                worldMap.Add(startPos);
            }
            else {
                worldMap.Add(worldMap[i-1] + moveTo[i - 1].localMove);
            }
        }

		speed = moveTo[0].speed;
	}

	// Update is called once per frame
	void Update() {

        if (moveTo.Count < 1) {
            return;
        }

        if (needWaitTime > 0f) {
            needWaitTime -= Time.deltaTime;
            return;
        }

        if (moveTo.Count >= 1) {
			if (Vector3.Distance(transform.position, targetPos) < 0.05f) {
                roadMap = moveIndex;
				start = end;
				transform.position = targetPos;
				if(countUp) {
                    moveIndex++;
                }
				else {
                    moveIndex--;
                }
				if (moveIndex > moveTo.Count) {
					if (connect) {
						// Every waypoint moves along, so the whole path runs again from here.
						var shift = transform.position - worldMap[0];
						for (int i = 0; i < worldMap.Count; i++) worldMap[i] += shift;
						moveIndex = 0;
						targetPos = transform.position + moveTo[0].localMove;
						moveIndex++;
					} else {
						// Without connect, the index drops back to the last point, which is the
						// current position. The next frame therefore arrives at once and turns
						// toward the previous point.
						countUp =false;
						moveIndex--;
					}
				}
				else if(moveIndex<0) {
					// Below zero the walk turns forward again: -1 plus 2 targets point 1.
					countUp = true;
					moveIndex += 2;
				}
				if(moveIndex==0) {
					targetPos = startPos;
					end = 0;
				}
				else {
						targetPos = worldMap[moveIndex];
						end = moveIndex;
				}

                if (start != end) {
                    // The leg from point k to point k+1 uses moveTo[k].speed, so an adjacent step
                    // takes the lower index: 3 to 2 and 2 to 3 both use moveTo[2]. A larger jump
                    // comes from the connect wrap, and 3 to 1 uses moveTo[0].
                    if (Mathf.Abs(start - end) == 1) {
                        if(end < start) {
							speed = moveTo[end].speed;
						}
						else {
							speed = moveTo[start].speed;
						}
						
					}
                    else {

						speed = moveTo[end-1].speed;
					}
                }
			}
			else {
				transform.position += (targetPos - transform.position).normalized * Time.deltaTime * speed;
			}


			Debug.DrawLine(transform.position + Vector3.up, targetPos + Vector3.up, Color.green);
		}
	}

	private void OnDrawGizmos() {
		if (moveTo.Count < 1) {
			return;
		}
		if (!editstart) {
			startPos = transform.position;
		}
		// Until Start anchors startPos, the preview follows the object. Each offset is drawn as a
		// yellow segment 0.2 above the path.
		Debug.DrawLine(startPos + Vector3.up * 0.2f, startPos + moveTo[0].localMove + Vector3.up * 0.2f, Color.yellow);
		var segmentStart = startPos;
		for (int i = 0; i < moveTo.Count-1; i++) {
			segmentStart += moveTo[i].localMove;
			Debug.DrawLine(segmentStart + Vector3.up * 0.2f, segmentStart+ moveTo[i+1].localMove + Vector3.up * 0.2f, Color.yellow);
		}
	}
}
