/*
 * Makes a NavMeshAgent wander. Whenever it reaches its destination, it picks a random point within
 * range of centrePoint, snapped to the nav mesh, and heads there.
 */
using UnityEngine;
using UnityEngine.AI;

public class RandomMovement : MonoBehaviour
{

    public NavMeshAgent agent;
    public float range;
    public Transform centrePoint;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();

    }

    // Update is called once per frame
    void Update()
    {
        if (agent.remainingDistance <= agent.stoppingDistance)
        {
            Vector3 point;
            if (RandomPoint(centrePoint.position, range, out point))
            {
                Debug.DrawRay(point, Vector3.up, Color.blue, 1.0f);
                agent.SetDestination(point);
            }
        }
    }

    /// <summary>
    /// Samples within 1 unit of a random point in the sphere. On failure, result is zero and Update
    /// simply tries again next frame.
    /// </summary>
    bool RandomPoint(Vector3 center, float range, out Vector3 result)
    {
        Vector3 randomPoint = center + Random.insideUnitSphere * range;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(randomPoint, out hit, 1.0f, NavMesh.AllAreas))
        {
            result = hit.position;
            return true;
        }

        result = Vector3.zero;
        return false;

    }
}
