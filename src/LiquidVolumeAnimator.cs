using UnityEngine;

/// <summary>
/// Drives the liquid shader on its renderer: the fill level, 0 to 1, and a slosh of the surface
/// that a push sets going and that dies away.
/// </summary>
public class LiquidVolumeAnimator : MonoBehaviour
{
    public float level = 1f;

    // The surface swings back like a damped spring: about 1.6 swings a second, settling in a few.
    private const float Stiffness = 100f;
    private const float Damping = 2f;

    private Vector3 slosh;
    private Vector3 sloshVelocity;
    private Renderer rend;

    public void AddForce(Vector3 force)
    {
        sloshVelocity += force;
    }

    private void Start()
    {
        rend = GetComponent<Renderer>();
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        sloshVelocity -= slosh * Stiffness * dt;
        sloshVelocity *= Mathf.Max(0f, 1f - Damping * dt);
        slosh += sloshVelocity * dt;

        if (rend == null)
            return;
        rend.material.SetFloat("_Level", Mathf.Clamp01(level));
        rend.material.SetFloat("_SloshX", slosh.x);
        rend.material.SetFloat("_SloshZ", slosh.z);
    }
}
