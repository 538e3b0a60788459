/*
 * Spins its object a fixed angle each physics step about each enabled local axis, applied in Up,
 * Forward, Right order.
 */
using FistVR;
using UnityEngine;
using UnityEngine.UI;
using BepInEx;
using Random = UnityEngine.Random;
using BepInEx.Configuration;
using HarmonyLib;
using System.Reflection.Emit;

public class Rotate : MonoBehaviour
{
    public bool Up = false;
    public bool Forward = true;
    public bool Right = false;
    /// <summary>
    /// Degrees per FixedUpdate, so the rate depends on the fixed timestep.
    /// </summary>
    public float Speed = .025f;
    void FixedUpdate()
    {
        if (Up)
            transform.Rotate(Vector3.up, Speed);
        if (Forward)
            transform.Rotate(Vector3.forward, Speed);
        if (Right)
            transform.Rotate(Vector3.right, Speed);
    }
}
