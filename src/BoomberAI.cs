/*
 * A BaseAI subtype that declares an empty per-frame Update.
 */
using UnityEngine;

public class BoomberAI : BaseAI
{
    private void Update()
    {
        
    }
}
