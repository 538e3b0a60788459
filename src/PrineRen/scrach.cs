/*
 * While Fire is active, shows Detonate and schedules KillMe to destroy Cracker after DieTime
 * seconds; otherwise it hides Detonate.
 */
using FistVR;
using HarmonyLib;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;

namespace PrineRen
{
    public class scrach : MonoBehaviour
    {

        public GameObject Fire;
        public GameObject Detonate;
        public GameObject Cracker;
        public float DieTime;

        void Start()
        {

        }

        public void KillMe()
        {
            Destroy(Cracker);
        }
        void Update()
        {
            if (Fire.activeInHierarchy == true)
            {
                Detonate.SetActive(true);
                // A new Invoke is queued on every frame that Fire stays active, so KillMe is
                // scheduled once per such frame, each DieTime seconds after it.
                Invoke("KillMe", DieTime);
            }
            else
            {
                Detonate.SetActive(false);
}
        }
    }
}
