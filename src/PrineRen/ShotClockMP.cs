/*
 * A shot timer with a three-page menu driven by four physical buttons: Main, Shot for the shot
 * count, and Secs for the start delay. On Main the fourth button starts a countdown; when it runs
 * out the start beep turns on, the clock subscribes to the scene's shot event, and it times until
 * the set number of shots is passed or 60 s go by. Buttons are read from their local z rotation
 * each frame, and flags turn each press into one step.
 */
using BepInEx;
using FistVR;
using UnityEngine;
using UnityEngine.UI;

namespace PrineRen
{
    public class ShotClockMP : MonoBehaviour
    {
        public GameObject startBeep;
        public GameObject startBeepPre;
        public GameObject textmode0;
        public GameObject textmode1;
        public GameObject textmode2;
        public GameObject menu0;
        public GameObject menu1;
        public GameObject menu2;
        /// <summary>
        /// Shots left in the current run, copied from shots at the start and lowered by
        /// OnShotFired.
        /// </summary>
        private float shotsin;
        /// <summary>
        /// Countdown left before the start beep, copied from seconds at the start.
        /// </summary>
        private float secondsin;
        public GameObject startbutton;
        public GameObject menuplus;
        public GameObject menuminus;
        public GameObject setplus;
        public GameObject setminusandon;
        /// <summary>
        /// Menu page: 0 Main, 1 Shot, 2 Secs; Update wraps -1 to 2 and 3 to 0.
        /// </summary>
        public float menu;
        public Text shotsText;
        public Text secondsText;
        public Text modesText;
        public Text timerText;
        private float t;
        private float startTime;
        public bool startcounting = false;
        public bool button1pressed = false;
        public bool button2pressed = false;
        public bool button3pressed = false;
        public bool button4pressed = false;
        public float shots = 1;
        public float seconds = 3;
        public bool timerStarted = false;

        /// <summary>
        /// Awake and OnDisable reset the same state, so a re-enabled clock starts on the main menu
        /// with no countdown running; OnDisable also drops a running timer's shot subscription.
        /// </summary>
        private void Awake()
        {
            menu = 0;
            t = 0;
            startTime = 0;

            startBeepPre.SetActive(false);
            startBeep.SetActive(false);

            button1pressed = false;
            button2pressed = false;
            button3pressed = false;
            button4pressed = false;

            startcounting = false;

            timerStarted = false;
        }
        private void OnDisable()
        {
            if (timerStarted)
            {
                GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
            }
            menu = 0;
            t = 0;
            startTime = 0;

            startBeepPre.SetActive(false);
            startBeep.SetActive(false);

            button1pressed = false;
            button2pressed = false;
            button3pressed = false;
            button4pressed = false;

            startcounting = false;

            timerStarted = false;
        }

        private void Update()
        {
            if(menu == 0)
            {
                modesText.text = "Main";
                textmode0.SetActive(true);
                textmode1.SetActive(false);
                textmode2.SetActive(false);
            }
            else if(menu == 1)
            {
                modesText.text = "Shot";
                textmode0.SetActive(false);
                textmode1.SetActive(true);
                textmode2.SetActive(false);
            }
            else if(menu == 2)
            {
                modesText.text = "Secs";
                textmode0.SetActive(false);
                textmode1.SetActive(false);
                textmode2.SetActive(true);
            }
            // The wrap runs after the page is drawn, so a step past either end shows the wrapped
            // page on the next frame.
            if(menu < 0)
            {
                menu = 2;
            }
            else if(menu > 2)
            {
                menu = 0;
            }

            shotsText.text = shots.ToString();
            // Going down past 1 wraps to 99 and going up past 99 wraps to 1; the text was set
            // before this, so an out-of-range value shows for one frame.
            if(shots < 1)
            {
                shots = 99;
            }
            else if (shots > 99f)
            {
                shots = 1;
            }

            secondsText.text = seconds.ToString();
            // Unlike shots, 0 is allowed: -1 wraps to 10, and 11 wraps to 1, not 0.
            if(seconds < 0)
            {
                seconds = 10;
            }
            else if(seconds > 10)
            {
                seconds = 1;
            }

            // A button counts as pressed when its z rotation is above 1 degree and as released
            // below 1; the pressed flag lets each press step the menu once, however many frames it
            // is held.
            if (menuplus.transform.localEulerAngles.z > 1f)
            {
                if (!button1pressed)
                {
                    menu++;
                    button1pressed = true;
                }
            }
            if (menuplus.transform.localEulerAngles.z < 1f)
            {
                button1pressed = false;
            }

            if (menuminus.transform.localEulerAngles.z > 1f)
            {
                if (!button2pressed)
                {
                    menu--;
                    button2pressed = true;
                }
            }
            if (menuminus.transform.localEulerAngles.z < 1f)
            {
                button2pressed = false;
            }

            if (setplus.transform.localEulerAngles.z > 1f)
            {
                if (!button3pressed)
                {
                    // On Main this button only sets its flag; it raises shots on page 1 and
                    // seconds on page 2.
                    if (menu == 0)
                    {
                        button3pressed = true;
                    }
                    else if (menu == 1)
                    {
                        shots++;
                        button3pressed = true;
                    }
                    else if (menu == 2)
                    {
                        seconds++;
                        button3pressed = true;
                    }
                }
            }
            if (setplus.transform.localEulerAngles.z < 1f)
            {
                button3pressed = false;
            }

            if (setminusandon.transform.localEulerAngles.z > 1f)
            {
                if (!button4pressed)
                {
                    // Starting from Main resets the time, copies the settings and shows the
                    // pre-start object; pressing it again during a countdown starts the countdown
                    // over.
                    if (menu == 0)
                    {
                        t = 0;
                        startTime = 0;
                        startcounting = true;
                        secondsin = seconds;
                        shotsin = shots;
                        button4pressed = true;
                        startBeepPre.SetActive(true);
                    }
                    else if (menu == 1)
                    {
                        shots--;
                        button4pressed = true;
                    }
                    else if (menu == 2)
                    {
                        seconds--;
                        button4pressed = true;
                    }
                }
            }
            if (setminusandon.transform.localEulerAngles.z < 1f)
            {
                button4pressed = false;
            }

            if (startcounting)
            {
                // Example: seconds = 3 gives about 3 s from the press to the start beep.
                secondsin -= (1 * Time.deltaTime);
                if (secondsin < 0)
                {
                    // The shot subscription is made only here and is removed when the timer stops.
                    // OnDisable and OnDestroy remove it only while timerStarted, to match this. A
                    // restart during a run drops the old one first, so each shot counts once.
                    GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
                    GM.CurrentSceneSettings.ShotFiredEvent += OnShotFired;
                    startBeepPre.SetActive(false);
                    startBeep.SetActive(true);
                    timerStarted = true;
                    secondsin = 0f;
                    startcounting = false;
                }
            }

            if (timerStarted)
            {
                t = t + Time.deltaTime;
                // Example t = 72.345: min is "01", sec is 12.345 formatted as "12", milsec is
                // "345" and mil its first two digits "34", giving 01:12:34; the "00" format
                // rounds, so 12.6 shows as 13.
                string min = ((int)(t / 60)).ToString("00");
                string sec = (t % 60).ToString("00");
                string milsec = ((t * 1000) % 1000).ToString("000");
                string mil = milsec.Substring(0, 2);
                timerText.text = min + ":" + sec + ":" + mil;
                // shotsin starts at shots and drops by one per shot, so with shots = 3 the run
                // ends on the fourth shot, which takes it to -1.
                if ((shotsin < 0) || (t > 60))//warning, timer goes to 59 max
                {
                    GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
                    startBeep.SetActive(false);
                    timerStarted = false;
                }

            }
        }
        /// <summary>
        /// Counts every shot the scene reports while subscribed, whichever firearm fired it.
        /// </summary>
        void OnShotFired(FVRFireArm firearm)
        {
            shotsin--;
        }

        void OnDestroy()
        {
            if (timerStarted)
            {
                GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
            }
        }
    }
}
