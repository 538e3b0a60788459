using FistVR;
using HarmonyLib;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;

namespace PrineRen
{
    /// <summary>
    /// On enable, destroys this object if another active FVRPhysicalObject has the same GameObject
    /// name, so the copy already present stays.
    /// </summary>
    public class OnlyOne : MonoBehaviour
    {
        private void OnEnable()
        {
            var num = 0;
            foreach (FVRPhysicalObject u in FindObjectsOfType(typeof(FVRPhysicalObject)))
            {
                FVRPhysicalObject fvrphysicalObjects = (FVRPhysicalObject)u;
                num += 1;
                // Compares by name only. The object always finds itself in the search and is
                // skipped by the identity check.
                if (fvrphysicalObjects.gameObject.name == base.gameObject.name)
                {
                    if (fvrphysicalObjects.gameObject == base.gameObject)
                    {
                    }
                    else if (fvrphysicalObjects.gameObject != base.gameObject)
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
