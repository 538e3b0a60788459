/*
 * When enabled, destroys its own game object if another physical object in the scene has the same
 * name, so a later-enabled duplicate removes itself.
 */
using FistVR;
using HarmonyLib;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;

namespace PrineRen
{
    public class OnlyOne : MonoBehaviour
    {
        private void OnEnable()
        {
            var num = 0;
            foreach (FVRPhysicalObject obj in FindObjectsOfType(typeof(FVRPhysicalObject)))
            {
                num += 1;
                if (obj.gameObject.name == base.gameObject.name)
                {
                    // A name match with itself is ignored. Only a different object with the same
                    // name triggers destruction, and Destroy takes effect at the end of the frame.
                    if (obj.gameObject == base.gameObject)
                    {
                    }
                    else if (obj.gameObject != base.gameObject)
                    {
                        Destroy(base.gameObject);
                    }                  
                }
            }
        }

    private void Update()
        {

        }

    }
}
