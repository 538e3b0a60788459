/*
 * Gives the attached Rigidbody a one-time push in Start: a world-space force plus one along its
 * own local axes.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ForceOnStart : MonoBehaviour
{
    [SerializeField]
    private Vector3 force = default;

    [SerializeField]
    private Vector3 relativeForce = default;

    private void Start()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        rb.AddForce(force);
        rb.AddRelativeForce(relativeForce);
    }
}
