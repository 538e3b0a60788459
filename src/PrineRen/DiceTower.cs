/*
 * Scores dice dropped into a tower and sets off an explosion when the total reaches a target.
 * Trigger entry queues dice and restarts a settle countdown; once it runs out, Update adds each
 * settled, unscored die's face to score. Three flip switches raise or lower the target or clear
 * the score, and dice that leave the plate are dropped from the list.
 */
using FistVR;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BepInEx;
using Random = UnityEngine.Random;
using BepInEx.Configuration;
using HarmonyLib;
using System.Reflection.Emit;

namespace PrineRen
{
	public class DiceTower : MonoBehaviour
	{
		public void OnTriggerEnter(Collider other)
		{
			if (other.gameObject.GetComponent<DiceD20>() != null)
			{
				this.Dices.Add(other.gameObject.GetComponent<DiceD20>());
				this.hasNewDice = true;
				// Each new die restarts the countdown, so scoring waits until setcd seconds pass
				// with no arrivals.
				this.cd = this.setcd;
			}
		}

		/// <summary>
		/// Together with NumDn this keeps the target between 1 and 100.
		/// </summary>
		private void NumUp()
		{
			if (this.setNum < 100)
			{
				this.setNum++;
			}
		}

		private void NumDn()
		{
			if (this.setNum > 1)
			{
				this.setNum--;
			}
		}

		private void ClearNum()
		{
			this.score = 0;
		}

		private void Update()
		{
			// A flipped switch reads false; it acts once, then is set back to true so the next
			// flip counts again.
			if (!this.nextNum.m_isLargeAperture)
			{
				SM.PlayCoreSound(FVRPooledAudioType.NPCFootstep, this.click, base.gameObject.transform.position);
                NumUp();
                this.nextNum.m_isLargeAperture = true;
			}
			if (!this.prewNum.m_isLargeAperture)
			{
				SM.PlayCoreSound(FVRPooledAudioType.NPCFootstep, this.click, base.gameObject.transform.position);
                NumDn();
                this.prewNum.m_isLargeAperture = true;
			}
			if (!this.clearbutt.m_isLargeAperture)
			{
				SM.PlayCoreSound(FVRPooledAudioType.NPCFootstep, this.click, base.gameObject.transform.position);
                ClearNum();
                this.clearbutt.m_isLargeAperture = true;
			}
			this.tarScore.text = this.setNum.ToString();
			this.curScore.text = this.score.ToString();
			if (this.hasNewDice)
			{
				this.cd -= Time.deltaTime;
				if (this.cd < 0f)
				{
					this.hasNewDice = false;
					this.cd = 0f;
				}
			}
			if (!this.hasNewDice && this.Dices.Count > 0)
			{
				foreach (DiceD20 diceD in this.Dices)
				{
					// counted keeps a resting die from adding its face again on every frame.
					if (diceD.stay && !diceD.counted)
					{
						this.score += diceD.num;
						diceD.counted = true;
					}
				}
			}
			if (this.Dices.Count > 0)
			{
				for (int i = 0; i < this.Dices.Count; i++)
				{
					// A die more than 0.15 from plate, or destroyed, leaves the list and can be scored
					// again on return. Removing by index skips the next entry this frame, which is
					// checked next frame.
					if (this.Dices[i] == null || Vector3.Distance(this.Dices[i].gameObject.transform.position, this.plate.position) > 0.15f && this.Dices.Contains(this.Dices[i]))
					{
						this.Dices[i].counted = false;
						this.Dices.RemoveAt(i);
					}
				}
			}
			// Example: with target 20, dice showing 12 and 9 give 21, which lights the fuse.
			if (this.score >= this.setNum)
			{
				this.GoKaboom = true;
			}
			else if (this.score < this.setNum)
			{
				this.GoKaboom = false;
			}
			if (this.GoKaboom)
			{
				this.fuzesound.SetActive(true);
				this.fuze -= Time.deltaTime;
				// After 2.5 seconds of lit fuse an explosion is spawned at the tower and score and
				// fuze reset; raising the target or clearing the score first puts the fuse out.
				if (this.fuze < 0f)
				{
					UnityEngine.Object.Instantiate<GameObject>(this.explode, base.gameObject.transform.position, base.gameObject.transform.rotation);
					this.GoKaboom = false;
					this.fuze = 2.5f;
					this.score = 0;
				}
			}
			else if (!this.GoKaboom)
			{
				this.fuzesound.SetActive(false);
			}
			// Caps the total at 100, the same as the highest target.
			if (this.score > 100)
			{
				this.score = 100;
			}
		}

		public AR15HandleSightFlipper nextNum;

		public AR15HandleSightFlipper prewNum;

		public AR15HandleSightFlipper clearbutt;

		public AudioEvent click;

		public GameObject fuzesound;

		public GameObject explode;

		public bool GoKaboom = false;

		public float fuze = 2.5f;

		public List<DiceD20> Dices;

		public UnityEngine.UI.Text curScore;

		public UnityEngine.UI.Text tarScore;

		public Transform plate;

		public int score = 0;

		public int setNum = 1;

		public float setcd = 2.5f;

		public float cd = 2.5f;

		public bool hasNewDice = false;
	}
}
