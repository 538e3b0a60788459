/*
 * Each frame both renderers get one of four materials, chosen by the bead's local X position.
 */
using UnityEngine;
 
namespace PrineRen
{

    public class ChangeLiveries : MonoBehaviour
    {
        public MeshRenderer rend;
        public MeshRenderer rend2;
        public GameObject bead;
        public Material m1;
        public Material m2;
        public Material m3;
        public Material m4;

        void Start()
        {
            // Only rend is set here, and rend2 gets its material on the first Update.
            rend.material = m1;
        }
        void Update()
        {
            // Bands are below 0.5 for m1, 0.5–1.5 for m2, 1.5–2.5 for m3 and 2.5–3.5 for m4, so x
            // = 1.2 picks m2. Exactly 0.5, 1.5 or 2.5, or 3.5 and above, match no band and leave
            // the materials unchanged.
            if (bead.transform.localPosition.x < 0.5f)
            {
                rend.material = m1;
                rend2.material = m1;
                
            }
            if (bead.transform.localPosition.x > 0.5f && bead.transform.localPosition.x< 1.5f)
            {
                rend.material = m2;
                rend2.material = m2;
                
            }
            if (bead.transform.localPosition.x > 1.5f && bead.transform.localPosition.x< 2.5f)
            {
                rend.material = m3;
                rend2.material = m3;
                
            }
            if (bead.transform.localPosition.x > 2.5f && bead.transform.localPosition.x < 3.5F)
            {
                rend.material = m4;
                rend2.material = m4;
                
            }
        }
    }
}
