/*
 * Wears down one stage of a breakable melee weapon, where each collision takes 1 to 2 health. At
 * zero health the stage hides its model, shows and enables the next stage, and optionally spawns a
 * broken blade once. It then disables itself. While its model is active, it forces base and high
 * damage to damX, damY, damZ.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
	public class meleewithhealth : MonoBehaviour
	{
		public meleewithhealth nextmwh;
		public FVRPhysicalObject melee;
		public GameObject Prefab;
		public GameObject nextPrefab;
		public GameObject brokenBlade;
		public Transform bladeBreakPos;
		public bool spawnblade = false;
		public float totalHealth = 100f;
		public bool havenext = true;
		public float damX;
		public float damY;
		public float damZ;
		private bool broke = false;

		public void Awake()
		{
		}

		public void OnCollisionEnter(Collision col)
		{
			totalHealth -= UnityEngine.Random.Range(1f, 2f);
		}

		private void Update()
		{
			if (Prefab.activeInHierarchy == true)
			{
				melee.MP.BaseDamageBCP = new Vector3(damX, damY, damZ);
				melee.MP.HighDamageBCP = new Vector3(damX, damY, damZ);
			}
			if(totalHealth > 0)
			{
				Prefab.SetActive(true);
				// This keeps the next stage hidden and from wearing down while this one still has
				// health; the last stage has none.
				if(havenext)
				{
					nextPrefab.SetActive(false);
					nextmwh.enabled = false;
				}
			}
			else if(totalHealth < 0)
			{
				totalHealth = 0;
			}
			else if(totalHealth == 0)
			{
				if(havenext)
				{
					Prefab.SetActive(false);
					nextPrefab.SetActive(true);
					nextmwh.enabled = true;
				}
				if(spawnblade)
                {
					if (broke == false)
					{
						Instantiate(brokenBlade, bladeBreakPos.transform.position, bladeBreakPos.transform.rotation);
						broke = true;
					}
				}
				this.enabled = false;
			}
		}
	}
}
