/*
 * Reports a die's rolled face: speed comes from frame-to-frame movement, and once the die is slow
 * it takes the face marker touching the reference point, leaving it in num and stay for the tower.
 */
using FistVR;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BepInEx;
using Random = UnityEngine.Random;
using BepInEx.Configuration;
using HarmonyLib;
using System.Reflection.Emit;

namespace PrineRen
{
	public class DiceD20 : MonoBehaviour
	{
		private void Start()
		{
		}

		private void Update()
		{
			this.curpos = base.gameObject.transform.position;
			this.speed = Vector3.Magnitude(this.curpos - this.lastpos) / Time.deltaTime;
			this.lastpos = this.curpos;
			this.Down.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			if (this.speed > 0.1f)
			{
				this.num = 0;
				this.stay = false;
				return;
			}
			if (this.speed < 0.1f && !this.stay)
			{
				for (int i = 0; i < this.Points.Count; i++)
				{
					// Points are scanned in order, so if two lie within 0.0035 the later one wins;
					// with none in range stay remains false and the scan repeats next frame.
					if (Vector3.Distance(this.PointBase.transform.position, this.Points[i].transform.position) <= 0.0035f)
					{
						this.num = i + 1;
						this.stay = true;
					}
				}
			}
		}

		public List<GameObject> Points;

		public GameObject Down;

		public GameObject PointBase;

		public Vector3 curpos;

		public Vector3 lastpos;

		public int num = 0;

		public bool stay = true;

		public bool counted = false;

		public float speed = 0f;
	}
}
