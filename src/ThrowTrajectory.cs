/*
 * Previews a throw arc with a LineRenderer while the left mouse button is held. It keeps its own
 * charge, separate from Player's, and aims from throwOrigin toward the mouse. It plots points
 * along the parabola for that velocity under Physics2D gravity, then hides the line on release.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class ThrowTrajectory : MonoBehaviour
{
    public Transform throwOrigin;
    public float maxForce = 15f;
    public int steps = 25;
    public float timeStep = 0.1f;

    private LineRenderer line;
    private Camera cam;
    private float currentForce;

    void Awake()
    {
        line = GetComponent<LineRenderer>();
        cam = Camera.main;
        line.enabled = false;
    }
    

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            currentForce = 0f;
            line.enabled = true;
        }

        if (Input.GetMouseButton(0))
        {
            // Charge grows by maxForce per second, so it reaches the cap after one second of
            // holding.
            currentForce += Time.deltaTime * maxForce;
            currentForce = Mathf.Clamp(currentForce, 0f, maxForce);

            Vector2 direction = GetAimDirection();
            DrawTrajectory(throwOrigin.position, direction * currentForce);
        }

        if (Input.GetMouseButtonUp(0))
        {
            line.enabled = false;
        }
    }

    Vector2 GetAimDirection()
    {
        Vector3 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        return ((Vector2)mousePos - (Vector2)throwOrigin.position).normalized;
    }
    
    void DrawTrajectory(Vector2 startPos, Vector2 velocity)
    {
        // The charged vector is treated as the start velocity; 25 points at 0.1 s span 2.4 s of
        // flight.
        line.positionCount = steps;

        Vector2 gravity = Physics2D.gravity;

        for (int i = 0; i < steps; i++)
        {
            float t = i * timeStep;
            // Constant-gravity motion: with velocity (10, 0) and gravity (0, -9.81), the point at
            // t = 1 is offset by (10, -4.905).
            Vector2 position = startPos + velocity * t + 0.5f * gravity * t * t;
            line.SetPosition(i, position);
        }
    }
}
