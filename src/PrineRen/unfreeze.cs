using UnityEngine;

namespace PrineRen
{
    /// <summary>
    /// Clears isKinematic on rig on every frame, which undoes any kinematic setting made elsewhere.
    /// </summary>
    public class unfreeze : MonoBehaviour
    {
        public Rigidbody rig;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            rig.isKinematic = false;
        }
    }
}
