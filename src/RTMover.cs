/*
 * Moves a RectTransform's anchoredPosition3D in a straight line from its current position to a
 * target over a given time. StartMove records the start position and start time, then enables the
 * component. Update interpolates each frame, and once the time has run out it snaps to the target
 * and disables itself. Restart does not reset startTime, so a paused move resumes at the position
 * its elapsed time dictates.
 */
using UnityEngine;
using UnityEngine.UI;

public class RTMover : MonoBehaviour
{
    RectTransform m_myRectTransform = default;

    public float moveTime { get; private set; } = default;
    public float startTime { get; private set; } = default;
    public Vector3 startPosition { get; private set; } = default;
    public Vector3 targetPosition { get; private set; } = default;
    public bool isMovedToTarget
    {
        get
        {
            // Unity's Vector3 equality tolerates tiny differences. This becomes true once Update
            // snaps to the target.
            if (m_myRectTransform != null) return (m_myRectTransform.anchoredPosition3D == targetPosition);
            else return false;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        // Nothing moves until StartMove has cached the RectTransform.
        if (m_myRectTransform == null) return;

        float t = Time.timeSinceLevelLoad - startTime;

        // A moveTime of zero snaps at once, which also avoids the division below.
        if (t > moveTime || moveTime == 0)
        {
            // もう移動しない.
            m_myRectTransform.anchoredPosition3D = targetPosition;
            this.enabled = false;
            return;
        }

        // For example, with moveTime 0.5 and 0.2 seconds elapsed, the ratio is 0.4 of the way to
        // the target.
        float ratio = t / moveTime;

        m_myRectTransform.anchoredPosition3D = Vector3.Lerp(startPosition, targetPosition, ratio);
    }

    public void StartMove(float time, Vector3 target)
    {
        if (m_myRectTransform == null)
        {
            m_myRectTransform = (RectTransform)this.transform;
        }

        moveTime = time;
        startTime = Time.timeSinceLevelLoad;
        startPosition = m_myRectTransform.anchoredPosition3D;
        targetPosition = target;
        this.enabled = true;
    }

    public void Restart()
    {
        this.enabled = true;
    }

    public void Stop()
    {
        this.enabled = false;
    }
}
