/*
 * Declares a component whose `Start` and `Update` are empty, so attaching it has no effect of its
 * own.
 */
using System;
using UnityEngine;
using FistVR;
using UnityEngine.UI;
using OtherLoader;
using BepInEx;
using Sodalite.Api;
using Sodalite.ModPanel;
using Sodalite.Utilities;
using Random = System.Random;
using Sodalite.Extensions;
using Sodalite.UiWidgets;
using HarmonyLib;

public class QBslotSpawn : MonoBehaviour
{
    void Start()
    {                
    }

    // Update is called once per frame
    void Update()
    {
    }
    
}
