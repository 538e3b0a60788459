using UnityEngine;

namespace PrineRen
{
    public class control_component : MonoBehaviour
    {
        public GameObject Comp;

        public GameObject Comp2;

        public GameObject Rot;

        private void Start()
        {
        }

        private void Update()
        {
            // localEulerAngles reports angles from 0 to 360, so a small negative tilt such as -10°
            // reads as 350 and also passes this check.
            if(Rot.transform.localEulerAngles.x >= 45f)
            {
                Comp.SetActive(false);
                Comp2.SetActive(true);
            }
            else
            {
                Comp.SetActive(true);
                Comp2.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets Comp's visibility from Rot's local Y angle, which Unity reports in the 0 to 360 range:
    /// Comp hides once Rot turns more than 10 degrees either way (-10 reads as 350).
    /// </summary>
    public class controll_component : MonoBehaviour
    {
        public GameObject Comp;

        public GameObject Rot;

        private void Start()
        {
        }

        private void Update()
        {
            if (Rot.transform.localEulerAngles.y > 10f)
            {
                if (Rot.transform.localEulerAngles.y < 350f)
                {
                    Comp.SetActive(false);
                }
                else
                {
                    Comp.SetActive(true);
                }
            }
            else
            {
                Comp.SetActive(true);
            }
        }
    }
}
