/*
 * Lets a magazine of one type rotate into a weapon's magwell on a hinge and lock there. When a
 * held magazine's reload trigger stays in this object's trigger, OnTriggerStay builds a HingeJoint
 * on the gun with the magazine as the connected body and turns off collisions with the listed
 * colliders. Update locks the hinge once the magazine's rotation comes within lockangle of
 * MagazinePoint, loads the magazine and keeps it pinned there. A button on the magazine hand, or a
 * turned maglatch while the other hand holds a magazine, unlocks the hinge, removes the joint,
 * restores collisions and ejects.
 */
using BepInEx;
using FistVR;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;


public class RollAndLock:MonoBehaviour
{
	public FVRFireArmRecoilProfile hold;
	public FVRFireArmRecoilProfile unhold;
	public Transform MagazinePoint;
    public Transform MagazinePivot;
    public float lowerlimit;
    public float upperlimit;
    private HingeJoint Joint;
	public float eject;
   	public float lockangle;
   	public bool magejectonmag;
   	public Collider[] colliders;
    public ClosedBoltWeapon Gun;
    public GameObject GunRig;
    [System.NonSerialized]
    public FVRFireArmMagazine Magazine;
    public GameObject maglatch;
    public Collider col;
    public Collider MagWellCol;
    public FireArmMagazineType magtype;
    public float cd = 0.25f;
    private bool locked = false;
    bool isPhysRel = false;
	/// <summary>
	/// The cd countdown keeps the gun's own magwell collider off while a magazine is loaded and for
	/// 0.25 s after it goes, then turns it back on; at 90 fps that is about 23 frames.
	/// </summary>
	void Update()
	{
		if(Gun.Magazine == null)
		{
			if(cd > 0)
			{
				cd -= Time.deltaTime;
			}
			if(cd <= 0)
			{
				MagWellCol.enabled = true;
				cd = 0f;
			}
		}
		if(Gun.Magazine != null)
		{
			cd = 0.25f;
			MagWellCol.enabled = false;
		}
		Vector3 GunPointA = Gun.transform.InverseTransformPoint(MagazinePoint.position);
        Vector3 GunPointB = Gun.transform.InverseTransformPoint(MagazinePivot.position);
        if (Magazine != null)
        {
        	
            if (Magazine.IsHeld)
            {
            	Gun.RecoilProfile = hold;
            }
            else if(!Magazine.IsHeld)
            {
            	Gun.RecoilProfile = unhold;
            }
            // Locking happens once, when the magazine's rotation is within lockangle degrees of
            // MagazinePoint. Both hinge limits become lowerlimit, which freezes the joint, and the
            // magazine is loaded only if the gun is empty.
            if (Quaternion.Angle(MagazinePoint.rotation, Magazine.transform.rotation) < lockangle && !locked)
            {
            	JointLimits HJlimits = default(JointLimits);
				HJlimits.max = lowerlimit;
                HJlimits.min = lowerlimit;
            	Joint.limits = HJlimits;
                locked = true;
                if(Gun.Magazine == null)
                {
                	Gun.LoadMag(Magazine);
                	Magazine.FireArm = Gun;
                }
            }
            // Release needs both the gun and the magazine held. The button depends on the magazine
            // hand's mode: AX in streamlined mode, touchpad south otherwise.
            if(Gun.m_hand != null && Magazine.m_hand != null)
            {
            	if(locked)
                {
	            	if(Magazine.m_hand.IsInStreamlinedMode)
	            	{
						if (Magazine.m_hand.Input.AXButtonPressed)
				        {
				        	locked = false;
				        	// The limits are widened again before the joint is destroyed; once
				        	// Joint is null, OnTriggerStay can build a new one.
				        	JointLimits HJlimits = default(JointLimits);
							HJlimits.max = upperlimit;
				            HJlimits.min = lowerlimit;
				            if(Joint != null)
				            {
				            	Joint.limits = HJlimits;
			            		Destroy(Joint);
				            }
				            foreach(Collider c in Magazine.m_colliders)
				            {
				            	foreach(Collider d in colliders)
				            	{
				            		Physics.IgnoreCollision(d, c, false);
				            	}
				            }
				            // EjectMag runs only if the gun still has a magazine, and Magazine is
				            // cleared last so the next frame takes the empty branch.
				            if (Gun.Magazine != null)
				            {
				                Gun.EjectMag(false);
				            }
				            Magazine = null;
				        }
	            	}
	            	else if(!Magazine.m_hand.IsInStreamlinedMode)
	            	{
	            		if (Magazine.m_hand.Input.TouchpadSouthPressed)
				        {
				        	locked = false;
				        	JointLimits HJlimits = default(JointLimits);
							HJlimits.max = upperlimit;
				            HJlimits.min = lowerlimit;
				            if(Joint != null)
				            {
				            	Joint.limits = HJlimits;
			            		Destroy(Joint);
				            }
				            foreach(Collider c in Magazine.m_colliders)
				            {
				            	foreach(Collider d in colliders)
				            	{
				            		Physics.IgnoreCollision(d, c, false);
				            	}
				            }
				            if (Gun.Magazine != null)
				            {
				                Gun.EjectMag(false);
				            }
				            Magazine = null;
				        }
	            	}
				}
            }
            if(Gun.m_hand != null)
            {
            	if(Gun.m_hand.OtherHand.m_currentInteractable != null)
            	{
            		if(Gun.m_hand.OtherHand.m_currentInteractable.gameObject.GetComponent<FVRFireArmMagazine>() != null)
            		{
            			// With the other hand holding any magazine, a maglatch X angle between 180
            			// and 335 degrees unlocks; for example, 300 releases while 340 or 10 do
            			// not.
            			if(maglatch.transform.localEulerAngles.x > 180f)
            			{
							 if(maglatch.transform.localEulerAngles.x < 335f)
	            			 {
	            			 	locked = false;
	            			 	JointLimits HJlimits = default(JointLimits);
								HJlimits.max = upperlimit;
					            HJlimits.min = lowerlimit;
					            if(Joint != null)
					            {
					            	Joint.limits = HJlimits;
				            		Destroy(Joint);
					            }
					            foreach(Collider c in Magazine.m_colliders)
					            {
					            	foreach(Collider d in colliders)
					            	{
					            		Physics.IgnoreCollision(d, c, false);
					            	}
					            }
					            if (Gun.Magazine != null)
					            {
					                Gun.EjectMag(false);
					            }
					            Magazine = null;
	            			 }
            			}
            		}

            	}
            }
            // While locked, the magazine is snapped to MagazinePoint every frame, on top of the
            // hinge.
            if(locked)
            {
            	Magazine.gameObject.transform.position = MagazinePoint.transform.position;
                Magazine.gameObject.transform.rotation = MagazinePoint.transform.rotation;
            }
        }
        else if (Magazine == null)
		{
			// With no tracked magazine, the unheld recoil profile is used.
			Gun.RecoilProfile = unhold;
		}
	}
	/// <summary>
	/// A joint is built only when none exists, the magazine is in a hand and its type matches
	/// magtype, so a second magazine is ignored until release.
	/// </summary>
	public void OnTriggerStay(Collider other)
    {

        if (other.GetComponent<FVRFireArmReloadTriggerMag>() != null)
        {
            if (other.GetComponent<FVRFireArmReloadTriggerMag>().Magazine.m_hand != null)
            {
            	if(other.GetComponent<FVRFireArmReloadTriggerMag>().Magazine.MagazineType == magtype && Joint == null)
            	{
		        	// A temporary child of MagazinePoint keeps the magazine's current world
		        	// rotation. The magazine is turned to MagazinePoint's rotation while the joint
		        	// is connected, then turned back and the helper destroyed.
		        	GameObject rotationChange = new GameObject();
					Transform newrotation = rotationChange.transform;
	            	newrotation.rotation = other.GetComponent<FVRFireArmReloadTriggerMag>().Magazine.gameObject.transform.rotation;
	            	newrotation.parent = MagazinePoint;

	                Vector3 GunPointA = Gun.transform.InverseTransformPoint(MagazinePoint.position);
	                Vector3 GunPointB = Gun.transform.InverseTransformPoint(MagazinePivot.position);

	                Joint = Gun.gameObject.AddComponent<HingeJoint>();
	                Joint.autoConfigureConnectedAnchor = false;
	                JointLimits HJlimits = default(JointLimits);
					HJlimits.max = upperlimit;
		            HJlimits.min = lowerlimit;
	                Joint.limits = HJlimits;
	                // The anchor is the pivot in gun-local space, and the connected anchor is the
	                // pivot minus the magazine point. The hinge axis is MagazinePoint's right
	                // direction in gun space.
	                Joint.anchor = GunPointB;
	                Joint.useLimits = true;
	                Joint.connectedAnchor = GunPointB - GunPointA;
	                other.GetComponent<FVRFireArmReloadTriggerMag>().Magazine.transform.rotation = MagazinePoint.rotation;
	                Joint.axis = Gun.transform.InverseTransformDirection(MagazinePoint.right);
	                Joint.connectedBody = other.GetComponent<FVRFireArmReloadTriggerMag>().Magazine.GetComponent<Rigidbody>();
	                Magazine = other.GetComponent<FVRFireArmReloadTriggerMag>().Magazine;
	                other.GetComponent<FVRFireArmReloadTriggerMag>().Magazine.transform.rotation = newrotation.rotation;
					Destroy(newrotation.gameObject);
					// Collisions between every magazine collider and every listed collider are
					// ignored while attached, and each release path turns them back on.
					foreach(Collider c in Magazine.m_colliders)
	            	{
	            		foreach(Collider d in colliders)
	            		{
	            			Physics.IgnoreCollision(d, c, true);
	            		}
	            	}

            	}
            }
        }
    }


}
