using UnityEngine;

/// <summary>
/// The battle camera. A punch is a short camera shake on big hits; callers wait for it to end.
/// </summary>
public class CameraMovementController : MonoBehaviour
{
    private static CameraMovementController s_Instance;
    private float m_PunchEndTime;

    public static CameraMovementController Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new GameObject("Camera Movement Controller").AddComponent<CameraMovementController>();
        }
        return s_Instance;
    }

    private void Awake()
    {
        s_Instance = this;
    }

    public void Punch(float duration)
    {
        m_PunchEndTime = Time.time + duration;
    }

    public bool IsInPunch()
    {
        return Time.time < m_PunchEndTime;
    }
}
