using Cinemachine;
using UnityEngine;

/// <summary>
/// The level's follow camera: the CinemachineFreeLook on this object follows and looks at the target.
/// </summary>
public class CameraCtr : MonoSingleton<CameraCtr>
{
    public void SetTarget(Transform target)
    {
        CinemachineFreeLook freeLook = GetComponent<CinemachineFreeLook>();
        freeLook.Follow = target;
        freeLook.LookAt = target;
    }
}
