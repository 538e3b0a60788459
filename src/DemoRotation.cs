/*
 * Each frame, turns the object toward the direction its BottleSmash reports, at rotSpeed degrees
 * per second, using an up vector that blends the object's up with world up.
 */
using UnityEngine;

public class DemoRotation : MonoBehaviour
{
    private BottleSmash BS;

    public float rotSpeed = 30;

    private void Start()
    {
        BS = GetComponent<BottleSmash>();
    }

    private void Update()
    {
        var direction = BS.GetRandomRotation().normalized;

        if (direction == Vector3.zero) return;

        // Turning stops once that direction is within about 11 degrees of the blended up vector
        // (dot 0.98); a zero direction was already skipped because it cannot serve as a look
        // direction.
        if (Vector3.Dot(BS.GetRandomRotation().normalized, (transform.up + Vector3.up).normalized) < 0.98f)
            transform.rotation = Quaternion.RotateTowards(transform.rotation,
                Quaternion.LookRotation(BS.GetRandomRotation(), (transform.up + Vector3.up).normalized),
                rotSpeed * Time.deltaTime);
    }
}
