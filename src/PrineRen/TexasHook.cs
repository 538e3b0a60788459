using FistVR;
using System.Collections.Generic;
using UnityEngine;

namespace PrineRen
{
    /// <summary>
    /// Holds the plate anchor points that TexasSpawn reads by index 0 to 4.
    /// </summary>
    public class TexasHook : MonoBehaviour
    {
        public List<Transform> tars;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
