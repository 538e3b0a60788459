using UnityEngine;
using BepInEx;
using HarmonyLib;
using FistVR;


namespace PrineRen
{
	public class FakeForeGrip:MonoBehaviour
	{
		public FVRInteractiveObject fakeForeGrip;
		public FVRAlternateGrip realForeGrip;
		public FVRPhysicalObject mainGrip;
		public Rigidbody Rig;
		public GameObject refPoint;
		public FixedJoint FJ;
		public Collider col;
		/// <summary>
		/// Each frame one of two states is chosen from the main grip: a loose gun, where the fake
		/// grip is usable, or a held gun, where the fake grip is handed off and reset.
		/// </summary>
		void Update()
		{
			if(!mainGrip.m_isHeld)
			{
				Rig.gameObject.SetActive(true);
				if(fakeForeGrip.m_isHeld)
				{
					col.enabled = false;
					// The joint is made once per grab and only if the gun has a rigidbody;
					// otherwise FJ stays null and the next frame tries again.
					if(FJ == null)
					{
						if(mainGrip.gameObject.GetComponent<Rigidbody>() != null)
						{
							FJ = Rig.gameObject.AddComponent<FixedJoint>();
							FJ.connectedBody = mainGrip.gameObject.GetComponent<Rigidbody>();
						}
					}
					// Parenting refPoint to the hand makes it follow the hand, and Rig is snapped
					// to it each frame while gripped.
					refPoint.transform.SetParent(fakeForeGrip.m_hand.gameObject.transform);
					Rig.gameObject.transform.position = refPoint.transform.position;
					Rig.gameObject.transform.rotation = refPoint.transform.rotation;
				}
				if(!fakeForeGrip.m_isHeld)
				{
					col.enabled = true;
					if(FJ != null)
					{
						Destroy(FJ);
					}
					Rig.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
					Rig.gameObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
					refPoint.transform.SetParent(fakeForeGrip.gameObject.transform);
					refPoint.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
					refPoint.gameObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
				}

			}
			// Once the gun itself is held, the joint is removed, and any hand still on the fake
			// grip is moved to realForeGrip by breaking one interaction and beginning the other.
			if(mainGrip.m_isHeld)
			{
				if(FJ != null)
				{
					Destroy(FJ);
				}
				if(fakeForeGrip.m_isHeld)
				{
					FVRViveHand hand = fakeForeGrip.m_hand;
					if(hand != null)
					{
						fakeForeGrip.ForceBreakInteraction();
						hand.ForceSetInteractable(realForeGrip);
						realForeGrip.BeginInteraction(hand);
						col.enabled = false;
						hand = null;
					}
				}
				Rig.gameObject.SetActive(false);
				Rig.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				Rig.gameObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
				refPoint.transform.SetParent(fakeForeGrip.gameObject.transform);
				refPoint.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				refPoint.gameObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			}
		}

		/// <summary>
		/// refPoint may be parented to a hand, so it is destroyed here rather than left behind.
		/// </summary>
		void OnDestroy()
		{
			if(refPoint != null)
			{
				Destroy(refPoint);
			}
		}
	}
	public class MuzzleFlashandEjectSmoke:MonoBehaviour
	{
		public GameObject flash;
		public GameObject smoke;
		public Transform muzzle;
		public Transform eject;
		public FVRFireArm gun;


		/// <summary>
		/// The handler is added here and removed in OnDestroy, so the scene event holds no
		/// reference to a destroyed component.
		/// </summary>
		void Start()
		{
			GM.CurrentSceneSettings.ShotFiredEvent += Shot;
		}

		void Update()
		{
		}

		void Shot( FVRFireArm gunthis )
		{
			// The event fires for every gun in the scene, so only shots from the assigned gun
			// spawn effects.
			if(gunthis == gun)
			{
				Instantiate(flash,muzzle.transform.position,muzzle.transform.rotation);
				Instantiate(smoke,eject.transform.position,eject.transform.rotation);
			}
		}

		void OnDestroy()
		{
			GM.CurrentSceneSettings.ShotFiredEvent -= Shot;
		}
	}
}
