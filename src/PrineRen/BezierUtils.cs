/*
 * Samples evenly spaced parameter values along a quadratic Bezier curve given by a start point, a
 * control point and an end point.
 */
using FistVR;
using HarmonyLib;
using UnityEngine;

using BepInEx;
using BepInEx.Configuration;

namespace PrineRen
{
    public class BezierUtils
    {
        //贝塞尔环计算
        private static Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            // Evaluates (1-t)^2 p0 + 2(1-t)t p1 + t^2 p2; at t = 0.5 the weights are 0.25, 0.5 and
            // 0.25.
            var u = 1 - t;
            float tt = t * t;
            var uu = u * u;

            var p = uu * p0;
            p += 2 * u * t * p1;
            p += tt * p2;
            return p;
        }
        //返回环绕值
        public static Vector3[] GetBeizerList(Vector3 startPoint, Vector3 controlPoint, Vector3 endPoint, int segmentNum)
        {
            var paths = new Vector3[segmentNum];

            // Because i starts at 1, the start point is left out and the last entry equals the end
            // point; with segmentNum 4, t runs 0.25, 0.5, 0.75, 1. A segmentNum of zero yields an
            // empty array.
            for (int i = 1; i <= segmentNum; i++)
            {

                float t = i / (float)segmentNum;
                paths[i - 1] = CalculateQuadraticBezierPoint(t, startPoint, controlPoint, endPoint);
                Debug.Log(paths[i - 1]);
            }

            return paths;
        }
    }
}
