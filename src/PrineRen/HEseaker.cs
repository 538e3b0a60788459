/*
 * Calls Explode on the linked arrow whenever a collider on the AgentBody layer enters this
 * trigger, once per entering collider.
 */
using UnityEngine;
 
namespace PrineRen
{

    public class HEseaker : MonoBehaviour
    {
        public MultipleUseArrow arrow;
        
        void OnTriggerEnter(Collider other)
        {
            
            if (other.gameObject.layer == LayerMask.NameToLayer("AgentBody"))
            {
                arrow.Explode();
            }
        }

        void Update()
        {
            
        }
    }
}
