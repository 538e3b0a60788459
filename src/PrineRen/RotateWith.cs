/*
 * Fills a wind and heading display. It shows the elevation of elevobj as a signed angle and the
 * yaw of main in whole degrees. It points an arrow along the combined wind and gust vector and
 * spins a wheel at a rate based on wind speed.
 */
using UnityEngine;
using UnityEngine.UI;
using visSpace;
namespace PrineRen
{
    public class RotateWith : MonoBehaviour
    {
        public GameObject main;
        public GameObject elevobj;
        public Text windSpeedText;
        public Text elev;
        public Text direction;
        public GameObject windwheel;
        public float windspeed;
        public GameObject dirtrue;
        public GameObject dirdisplay;

        void Start()
        {
            
        }

        void FixedUpdate()
        {
            // Euler x is reported in 0 to 360, so values above 180 are shifted down to negative,
            // for example 350 becomes -10. At exactly 0 or 180 neither branch runs and the text
            // keeps its previous value.
            if (elevobj.transform.localEulerAngles.x< 360 && elevobj.transform.localEulerAngles.x > 180)
            {
                elev.text = ((int)(elevobj.transform.localEulerAngles.x - 360)).ToString();
               
            }
             else if (elevobj.transform.localEulerAngles.x < 180 && elevobj.transform.localEulerAngles.x > 0)
            { 
                elev.text = ((int)elevobj.transform.localEulerAngles.x).ToString();

            }
            direction.text = ((int)main.transform.eulerAngles.y).ToString();
            // Only the arrow's yaw is copied, so the display stays level while the wind direction
            // tilts.
            dirdisplay.transform.localEulerAngles = new Vector3(0, dirtrue.transform.localEulerAngles.y, 0);
            var wind = visSpace.WindPlugin.WindVector + visSpace.WindPlugin.ActiveGustVector;
            // With no wind the look direction would be a zero vector, which Unity reports as
            // invalid, so the arrow keeps its last direction.
            if (wind != Vector3.zero)
            {
                dirtrue.transform.rotation = Quaternion.LookRotation(wind);
            }
            if(windSpeedText != null)
            {
                // Rounds to two decimals, for example 3.14159 becomes 3.14 m/s. The text object is
                // optional.
                windSpeedText.text = Mathf.Round(wind.magnitude * 100) / 100 + " m/s";
            }
            
            // Inside FixedUpdate, Time.deltaTime is the fixed step. The rate is 500 degrees per
            // second per m/s, so 3.14 m/s spins the wheel at 1570 degrees per second.
            windwheel.transform.Rotate(Mathf.Round(wind.magnitude * 100) / 100 * 500 * Time.deltaTime, 0, 0, Space.Self);
        }
    }
}
