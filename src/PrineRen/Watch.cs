/*
 * Shows the system clock on a watch. Hidden reference hands are snapped to the current second,
 * minute and hour, while the visible hands follow them. The second hand eases toward its
 * reference, and the minute and hour hands add fractions of the hand below them so they move
 * smoothly.
 */
using UnityEngine;

namespace PrineRen
{
    public class Watch : MonoBehaviour
    {
        public GameObject hour;
        public GameObject minute;
        public GameObject second;

        public GameObject hourGeo;
        public GameObject minuteGeo;
        public GameObject secondGeo;

        public float refSec;
        public float rotationSpeed = 10;

        /// <summary>
        /// The visible hands are set as well, so the second hand starts at the correct time instead
        /// of sweeping there from zero.
        /// </summary>
        void Start()
        {
            second.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Second * 6, 0);
            minute.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Minute * 6, 0);
            // Hour is on a 24-hour scale at 30 degrees per hour, so 15 gives 450, which is the
            // same rotation as 90, the 3 o'clock position.
            hour.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Hour * 30, 0);

            secondGeo.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Second * 6, 0);
            minuteGeo.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Minute * 6, 0);
            hourGeo.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Hour * 30, 0);
        }

        void FixedUpdate()
        {
            second.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Second * 6, 0);
            minute.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Minute * 6, 0);
            hour.transform.localEulerAngles = new Vector3(0, System.DateTime.Now.Hour * 30, 0);          
        }

        void Update()
        {
            Quaternion desiredQuat = Quaternion.Euler(0, second.transform.localEulerAngles.y, 0);
            Quaternion myQuat = secondGeo.transform.localRotation;
            // Closes a share of the remaining gap each frame; with rotationSpeed 10 at 60 fps,
            // that is about a sixth.
            secondGeo.transform.localRotation = Quaternion.Slerp(myQuat, desiredQuat, Time.deltaTime * rotationSpeed);


            // A second reference at 180 degrees (30 s) adds 3 degrees, which is half of one minute
            // step.
            minuteGeo.transform.localEulerAngles = new Vector3(0, minute.transform.localEulerAngles.y + 6 * (second.transform.localEulerAngles.y / 360), 0);
            // This is based on the visible minute hand, so seconds also feed in: at 20 min 30 s,
            // 123 degrees adds about 10.25 degrees.
            hourGeo.transform.localEulerAngles = new Vector3(0, hour.transform.localEulerAngles.y + 30 * (minuteGeo.transform.localEulerAngles.y / 360), 0);
        }
    }
}
