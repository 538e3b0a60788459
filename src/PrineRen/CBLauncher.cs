/*
 * Runs a launcher built on a slingshot. Switch tilts set the grip stiffness and cycle through
 * three tip types. A sliding piece is drawn back by hand and returns forward on its own once
 * released. Reaching the front with a mounted attachment launches that attachment. State kept
 * across frames is the type counter with its edge latch, the draw flags isPulled and shoot, the
 * stored power, and transferedcontrol, which limits the hand handoff to once per shot. Update runs
 * in a fixed order: grip, tip type, handoff, slide return and clamp, draw, then release.
 */
using FistVR;
using UnityEngine;
 
namespace PrineRen
{
    public class CBLauncher : MonoBehaviour
    {
        public Slingshot SS;
        
        public GameObject switchstable;

        public bool typeSwitched = false; 
        public GameObject normal;
        public GameObject he;
        public GameObject grapple;
        public float typenumber = 4;
        public GameObject typeSwitch;

        public FVRPhysicalObject main;

        public GameObject disablepiece;
        public FVRFireArmAttachment arrow = null;
        public FVRFireArmAttachmentMount mount;
        public FVRInteractiveObject slidingpiece;
        public Transform fore;
        public Transform foretip;
        public float power = 0f;

        public bool isPulled = false;
        public bool shoot = false;

        public float speed;
        public float powerthreshod = 5000;
        public float stringpower;
        
        public AudioEvent audioshoot; 
            
        public bool transferedcontrol = false;
        void Start()
        {
        }
         
        void Update()
        {
            // localEulerAngles.x is reported from 0 to 360, and the two checks split at 45
            // degrees. At exactly 45 neither branch runs and the previous intensities stay.
            if (switchstable.transform.localEulerAngles.x > 45)
            {
                main.MoveIntensity = 0.1f;
                main.RotIntensity = 0.05f;
            }
            if (switchstable.transform.localEulerAngles.x < 45)
            {
                main.MoveIntensity = 0.5f;
                main.RotIntensity = 0.5f;
            }
            
			// Each type shows one model, marks a slung MultipleUseArrow as slung and sets its
			// AttachmentInterface local X to 0, 45 or 90 degrees.
			if (typenumber == 1)
			{
				normal.SetActive(true);
				he.SetActive(false);
				grapple.SetActive(false);

				if (SS.m_slungObject != null)
				{
					if (SS.m_slungObject.GetComponent<MultipleUseArrow>() != null)
					{
						SS.m_slungObject.GetComponent<MultipleUseArrow>().isInSlung = true;
						SS.m_slungObject.GetComponent<MultipleUseArrow>().AttachmentInterface.transform.localEulerAngles = new Vector3(0,0,0);
					}
				}

			}

			if (typenumber == 2)
			{
				normal.SetActive(false);
				he.SetActive(true);
				grapple.SetActive(false);
				
				if (SS.m_slungObject != null)
				{
					if (SS.m_slungObject.GetComponent<MultipleUseArrow>() != null)
					{
						SS.m_slungObject.GetComponent<MultipleUseArrow>().isInSlung = true;
						SS.m_slungObject.GetComponent<MultipleUseArrow>().AttachmentInterface.transform.localEulerAngles = new Vector3(45,0,0);
					}
				}
			}

			if (typenumber == 3)
			{
				normal.SetActive(false);
				he.SetActive(false);
				grapple.SetActive(true);
				
				if (SS.m_slungObject != null)
				{
					if (SS.m_slungObject.GetComponent<MultipleUseArrow>() != null)
					{
						SS.m_slungObject.GetComponent<MultipleUseArrow>().isInSlung = true;
						SS.m_slungObject.GetComponent<MultipleUseArrow>().AttachmentInterface.transform.localEulerAngles = new Vector3(90,0,0);
					}
				}
			}
			// This wraps everything above 3 back to 1, so the tips cycle 1, 2, 3.
			if (typenumber > 3)
			{
				typenumber = 1;
			}

			// typeSwitched latches the switch, so one tilt past 45 adds exactly 1, and it clears
			// only when the switch drops below 45. The wrap runs before this step, so a change
			// from 3 to 4 becomes 1 on the next frame and type 1 shows on the frame after. The
			// default of 4 likewise shows nothing until the second frame.
			if (typeSwitch.transform.localEulerAngles.x > 45 && typeSwitched == false)
			{
				typenumber += 1;
				typeSwitched = true;
			}

			if (typeSwitch.transform.localEulerAngles.x < 45)
			{
				typeSwitched = false;
			}
			
            // When disablepiece is active and the launcher is held, the other hand's current
            // interactable is released and that hand is given the sliding piece. This happens once
            // until a shot resets transferedcontrol. If the other hand holds nothing, nothing
            // changes and the check repeats next frame.
            if (disablepiece.activeInHierarchy && main.IsHeld && !transferedcontrol)
            {
                FVRViveHand h = main.m_hand.OtherHand;
           
                if (h.CurrentInteractable != null)
                {
                    h.CurrentInteractable.EndInteraction(h);
                    h.CurrentInteractable = slidingpiece;
                    slidingpiece.BeginInteraction(h);
                    transferedcontrol = true;
                }
            }
            //sliding piece
            if (!slidingpiece.IsHeld)
            {
                // When not held, the slide moves toward fore at speed units per second.
                main.UseGripRotInterp = true;
                float step =  speed * Time.deltaTime;
                slidingpiece.transform.localPosition = Vector3.MoveTowards(slidingpiece.transform.localPosition, fore.localPosition, step);
            }

            // Keeps local Z within 0 to 0.255. Each clamp also zeroes local X and Y.
            if (slidingpiece.transform.localPosition.z < 0)
            {
                slidingpiece.transform.localPosition = new Vector3(0,0,0);
            }
            if (slidingpiece.transform.localPosition.z > 0.255f)
            {
                slidingpiece.transform.localPosition = new Vector3(0,0,0.255f);
            }

            // Below 0.2 with an attachment mounted, the draw counts as pulled. Power rises
            // linearly as the held slide moves back: z = 0.1 gives 5000 × 0.155 / 0.255 ≈ 3039,
            // and z = 0 gives the full powerthreshod. Power is written only while the slide is
            // held, so after release it keeps the last held value.
            if (slidingpiece.transform.localPosition.z < 0.200f && mount.AttachmentsList.Count > 0 )
            {
                isPulled = true;
                shoot = false;
                if (slidingpiece.IsHeld)
                {
                    power = powerthreshod * ((0.255f - slidingpiece.transform.localPosition.z)/0.255f);
                }
            }

            if (mount.AttachmentsList.Count>0)
            {
                arrow = mount.AttachmentsList[0];
            }

            // Past 0.24 the slide is at the front, and a pulled, released draw with an arrow fires
            // here.
            if (slidingpiece.transform.localPosition.z > 0.24f)
            {
                if (mount.AttachmentsList.Count > 0)
                {
                    shoot = true;
                
                    if (!slidingpiece.IsHeld && isPulled && arrow!= null && shoot)
                    {
                        SM.PlayCoreSoundDelayedOverrides((FVRPooledAudioType)10, audioshoot, transform.position, new Vector2(1f, 1f), new Vector2(1f, 1.5f), 0f);
                        // The arrow is detached, taken out of the sling and deregistered before
                        // force is applied, so the mount no longer holds it.
                        arrow.DetachFromMount();
                        if (arrow.GetComponent<MultipleUseArrow>() != null)
                        {
                            arrow.GetComponent<MultipleUseArrow>().isInSlung = false;
                        }
                        mount.DeRegisterAttachment(arrow);
                        mount.EnableOnHover.SetActive(false);
                        Rigidbody rigg = arrow.gameObject.GetComponent<Rigidbody>();
                    
                        // direc is not normalized, so the force equals power times the arrow's
                        // distance from foretip. It points from the arrow toward foretip and is
                        // applied at foretip.
                        Vector3 direc = rigg.transform.position - foretip.position;
                        rigg.AddForceAtPosition(direc * power * -1,foretip.transform.position);
                        arrow = null;
                        shoot = false;
                        isPulled = false;
                        power = 0f;
                        transferedcontrol = false;
                    }
                }
                // Reaching the front while still held, or with nothing mounted, cancels the draw
                // so that a later release does not fire.
                if (slidingpiece.IsHeld || mount.AttachmentsList.Count <= 0)
                {
                    isPulled = false;
                    shoot = false;
                }
            }
        }
    }
}
