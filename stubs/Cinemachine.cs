// Stand-in for Cinemachine's CinemachineFreeLook: while enabled with a Follow target it places the
// main camera on an orbit around the target (X axis in degrees, Y axis 0..1 from low to high),
// looking at its LookAt target with the lens' field of view.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings { public float FieldOfView; }
    public struct AxisState { public float Value; }

    public class CinemachineFreeLook : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40 };
        public AxisState m_XAxis;
        public AxisState m_YAxis = new AxisState { Value = 0.5f };
        public Transform Follow;
        public Transform LookAt;
        public float radius = 6;

        void Update()
        {
            var cam = Camera.main;
            if (Follow == null || cam == null) return;
            m_YAxis.Value = Mathf.Clamp01(m_YAxis.Value);
            var offset = Quaternion.Euler(0, m_XAxis.Value, 0) * new Vector3(0, 1 + m_YAxis.Value * 6, -radius);
            cam.transform.position = Follow.position + offset;
            cam.transform.LookAt((LookAt ?? Follow).position);
            cam.fieldOfView = m_Lens.FieldOfView;
        }
    }
}
