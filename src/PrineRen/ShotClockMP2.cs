/*
 * A split timer with a three-page menu: Main, Sets for browsing recorded shot times, and Secs for
 * the start delay. Four held-state flags, but1P to but4P, drive it. Each physics step it draws the
 * page, wraps values, handles presses and runs the countdown, and once timing starts it adds the
 * current time to three parallel lists on every shot the scene reports. Releasing the fourth
 * button stops the countdown and timer, so a run lasts only while that button is held.
 */
using BepInEx;
using FistVR;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrineRen
{
    public class ShotClockMP2 : MonoBehaviour
    {
        private Text stT;

        private string min;
        private string sec;
        private string milsec;
        private string mil;

        /// <summary>
        /// Parallel lists of recorded minute, second and hundredths strings; entry 0 is a "00"
        /// placeholder added on each reset, so shot n is at index n.
        /// </summary>
        public List<string> minL;
        public List<string> secL;
        public List<string> milsecL;
        /// <summary>
        /// Index of the entry shown on the Sets page; FixedUpdate wraps it around the lists.
        /// </summary>
        public int i = 0;

        public GameObject startBeep;
        public GameObject startBeepPre;
        public GameObject textmode0;
        public GameObject textmode1;
        public GameObject textmode2;
        public GameObject menu0;
        public GameObject menu1;
        public GameObject menu2;
        private float secondsin;
        public float menu;
        public Text setsText;
        public Text secondsText;
        public Text modesText;
        public Text timerText;
        public Text timerTextzero;
        private float t;
        private float startTime;
        public bool startcounting = false;

        public bool button1pressed = false;
        public bool button2pressed = false;
        public bool button3pressed = false;
        public bool button4pressed = false;
        /// <summary>
        /// Nothing in this class sets these; each is read as whether its button is held.
        /// </summary>
        public bool but1P = false;
        public bool but2P = false;
        public bool but3P = false;
        public bool but4P = false;
        public float seconds = 3;
        public bool timerStarted = false;

        private void Awake()
        {
            stT = timerTextzero;

            // The lists are used without being created here, so they must exist before Awake runs.
            minL.Add("00");
            secL.Add("00");
            milsecL.Add("00");

            menu = 0;
            t = 0;
            startTime = 0;

            min = "00";
            sec = "00";
            milsec = "000";
            mil = "00";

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
            min = "00";
            sec = "00";
            milsec = "000";
            mil = "00";
            // Returns the clock to Awake's state, including the single placeholder in each list.
            minL.Clear();
            secL.Clear();
            milsecL.Clear();
            minL.Add("00");
            secL.Add("00");
            milsecL.Add("00");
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

        /// <summary>
        /// In FixedUpdate, Time.deltaTime returns the fixed step, so the countdown and timer
        /// advance by physics steps.
        /// </summary>
        private void FixedUpdate()
        {
            if (menu == 0)
            {
                modesText.text = "Main";
                textmode0.SetActive(true);
                textmode1.SetActive(false);
                textmode2.SetActive(false);
            }
            else if (menu == 1)
            {
                modesText.text = "Sets";
                textmode0.SetActive(false);
                textmode1.SetActive(true);
                textmode2.SetActive(false);
            }
            else if (menu == 2)
            {
                modesText.text = "Secs";
                textmode0.SetActive(false);
                textmode1.SetActive(false);
                textmode2.SetActive(true);
            }
            if (menu < 0)
            {
                menu = 2;
            }
            else if (menu > 2)
            {
                menu = 0;
            }

            if (minL.Count > 0 && secL.Count > 0 && milsecL.Count > 0)
            {
                // Wraps the browse index: below 0 jumps to the last entry and past the end goes
                // back to 0, so with three entries, stepping down from 0 shows entry 2.
                if (i < 0)//out of reach, out of timer list
                {
                    i = minL.Count - 1;//grab last on timerlist
                }
                else if (i > minL.Count - 1)//out of reach, out of timer list
                {
                    i = 0;//grab first
                }
                setsText.text = i + "=" + minL[i] + ":" + secL[i] + ":" + milsecL[i];
            }

            secondsText.text = seconds.ToString();
            // Seconds wrap from 0 to 10 and from 11 to 1, so the delay stays between 1 and 10.
            if (seconds < 1)
            {
                seconds = 10;
            }
            else if (seconds > 10)
            {
                seconds = 1;
            }

            // Each press steps once: the pressed flag is set on the first step with the button
            // held and cleared once it is released.
            if (but1P)
            {
                if (!button1pressed)
                {
                    menu++;
                    button1pressed = true;
                }
            }
            if (!but1P)
            {
                button1pressed = false;
            }

            if (but2P)
            {
                if (!button2pressed)
                {
                    menu--;
                    button2pressed = true;
                }
            }
            if (!but2P)
            {
                button2pressed = false;
            }

            if (but3P)
            {
                if (!button3pressed)
                {
                    if (menu == 0)
                    {
                        button3pressed = true;
                    }
                    else if (menu == 1)
                    {
                        // On the Sets page, buttons 3 and 4 move i up and down the lists; the wrap
                        // above brings it back into range on the next step.
                        if (minL.Count > 0 && secL.Count > 0 && milsecL.Count > 0)
                        {
                            i++;

                        }
                        button3pressed = true;
                    }
                    else if (menu == 2)
                    {
                        seconds++;
                        button3pressed = true;
                    }
                }
            }
            if (!but3P)
            {
                button3pressed = false;
            }

            if (but4P)
            {
                if (!button4pressed)
                {
                    // Starting from Main clears the lists back to one placeholder, resets the time
                    // and starts the countdown from seconds.
                    if (menu == 0)
                    {
                        minL.Clear();
                        secL.Clear();
                        milsecL.Clear();
                        minL.Add("00");
                        secL.Add("00");
                        milsecL.Add("00");
                        t = 0;
                        startTime = 0;
                        startcounting = true;
                        secondsin = seconds;
                        button4pressed = true;
                        startBeepPre.SetActive(true);
                    }
                    else if (menu == 1)
                    {
                        if (minL.Count > 0 && secL.Count > 0 && milsecL.Count > 0)
                        {
                            i--;

                        }
                        button4pressed = true;
                    }
                    else if (menu == 2)
                    {
                        seconds--;
                        button4pressed = true;
                    }
                }
            }
            // Whenever button 4 is up, the countdown and timer stop and the shot handler is
            // removed; removing a handler that is not attached does nothing, so this can run every
            // step.
            if (!but4P)
            {
                startcounting = false;
                GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
                startBeep.SetActive(false);
                timerStarted = false;
                //for the restart
                startBeepPre.SetActive(false);
                button4pressed = false;
            }

            if (startcounting)
            {
                secondsin -= (1 * Time.deltaTime);
                if (secondsin < 0)
                {
                    // Subscribes once per countdown, because startcounting is cleared in the same
                    // step.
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
                // Example t = 75.5: hours 0, minutes 1, seconds 15 and milliseconds 500, shown as
                // 01:15:50. The local seconds hides the delay field, which stays unchanged.
                int hours = (int)(t / 3600);
                int minutes = (int)(t - (hours * 3600)) / 60;
                int seconds = (int)(t - (hours * 3600)) - (minutes * 60);
                int milliseconds = (int)((t - (int)t) * 1000);
                min = minutes.ToString("00");
                sec = seconds.ToString("00");
                milsec = milliseconds.ToString("000");
                mil = milsec.Substring(0, 2);
                timerText.text = min + ":" + sec + ":" + mil;
                // Timing ends once t passes 300 s, five minutes.
                if ((t / 60) > 5)//warning, only 5 minutes max
                {
                    GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
                    startBeep.SetActive(false);
                    timerStarted = false;
                }

            }
        }

        void OnShotFired(FVRFireArm firearm)
        {
            // Records the display strings from the last timer step, so each shot's split is the
            // time at that step, in hundredths.
            minL.Add(min);
            secL.Add(sec);
            milsecL.Add(mil);
        }

        void OnDestroy()
        {
            // Removes the handler only while timing is running.
            if (timerStarted)
            {
                GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
            }
        }
    }
}
