/*
 * Awake activates exactly one randomly chosen entry of all and deactivates the rest.
 */
using UnityEngine;

public class RandomMap : MonoBehaviour
{
    public GameObject[] all;
    private void Awake()
    {
        int rIndex = UnityEngine.Random.Range(0, all.Length);
        for (int i = 0; i < all.Length; i++)
        {
            all[i].SetActive(rIndex == i);
        }
    }
    void Update()
    {
        
    }
}
