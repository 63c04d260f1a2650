/*
 * Moves the camera vertically toward a target's height plus an offset, easing with SmoothDamp in
 * LateUpdate so it follows the target's movement from the same frame. X and Z never change. Small
 * gaps inside the dead zone are ignored, and optional limits clamp the result.
 */
using UnityEngine;

public class CameraFollowY : MonoBehaviour
{
    [Header("Target")]
    public Transform target;

    [Header("Follow Settings")]
    public float smoothTime = 0.25f;
    public float verticalOffset = 1.5f;
    public float deadZone = 0.5f;

    [Header("Limits (Optional)")]
    public bool useLimits = false;
    public float minY;
    public float maxY;

    private float velocityY;

    void LateUpdate()
    {
        if (!target)
            return;

        float targetY = target.position.y + verticalOffset;
        float currentY = transform.position.y;

        // Dead zone check
        if (Mathf.Abs(targetY - currentY) < deadZone)
            return;

        // Smooth vertical movement
        float newY = Mathf.SmoothDamp(
            currentY,
            targetY,
            ref velocityY,
            smoothTime
        );

        // Optional limits
        if (useLimits)
            newY = Mathf.Clamp(newY, minY, maxY);

        // Apply position (X stays fixed)
        transform.position = new Vector3(
            transform.position.x,
            newY,
            transform.position.z
        );
    }
}
