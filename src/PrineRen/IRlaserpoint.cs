using UnityEngine;
using FistVR;

namespace PrineRen
{
    /// <summary>
    /// One-shot: places an IR dot where a ray hits, then removes itself.
    /// </summary>
    public class IRlaserpoint : MonoBehaviour
    {

        public GameObject IRpoint;

        public LayerMask lm;

        // Start is called before the first frame update
        void Start()
        {
            RaycastHit hit;
            Physics.Raycast(transform.localPosition, transform.forward, out hit, Mathf.Infinity, lm);
            if (hit.collider != null && Vector3.Distance(GM.CurrentPlayerBody.Head.transform.position, hit.point) <= 5000)
            {
                // The dot is spawned only when the ray hits something within 5000 of the head.
                Instantiate(IRpoint, hit.point, Quaternion.identity);
                Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
