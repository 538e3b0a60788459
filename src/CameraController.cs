/*
 * Makes the attached camera look at mTarget and ease toward the target's position plus the
 * mDistance offset, once per frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameObject mTarget;
    public Vector3 mDistance;
    public float mSpeed = 5.0f;

    void Update()
    {
        GetComponent<Camera>().transform.LookAt(mTarget.transform.position);
        // Each frame it covers mSpeed times deltaTime of the remaining gap, so with speed 5 at 60
        // fps it closes about 8% of the distance per frame.
        GetComponent<Camera>().transform.position = GetComponent<Camera>().transform.position + mSpeed * (Time.deltaTime) * (mTarget.transform.position + mDistance - GetComponent<Camera>().transform.position);
    }
}
