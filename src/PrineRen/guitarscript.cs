using UnityEngine;

namespace PrineRen{
    /// <summary>
    /// Any trigger contact snaps reset back to 0. The x angle of reset then drives pausing and
    /// shows resetvolume, whose x angle sets the volume.
    /// </summary>
    public class guitarscript : MonoBehaviour{

        public GameObject reset;
        public AudioSource song;
        public GameObject resetvolume;

        private bool slaponce;

        private void Start(){

        }

        private void OnTriggerEnter(Collider other){
            // Any collider counts. It is applied at the end of the next Update.
            slaponce = true;
        }

        private void Update(){

            //increase of volume
            if(reset.transform.localEulerAngles.x > 15){
                resetvolume.SetActive(true);
                // resetvolume turns on x alone; its x angle sets the volume below.
                resetvolume.transform.localEulerAngles = new Vector3(resetvolume.transform.localEulerAngles.x, 0f, 0f);
                if(resetvolume.transform.localEulerAngles.x > 25){
                    resetvolume.transform.localEulerAngles = new Vector3(25f, 0f, 0f);
                    resetvolume.SetActive(false);   }   }

            //stop of volume
            if(reset.transform.localEulerAngles.x < 15){
                resetvolume.SetActive(false);
                resetvolume.transform.localEulerAngles = new Vector3(0f, 0f, 0f); }

            //unpause
            if(reset.transform.localEulerAngles.x < 25){
                song.UnPause(); }

            //Curveclamp
            if(reset.transform.localEulerAngles.x > 25){
                reset.transform.localEulerAngles = new Vector3(25f, 0f, 0f); }
            if(reset.transform.localEulerAngles.x >= 25){
                song.Pause();   }

            // Volume drops 0.04 per degree: 0 gives 1, 25 gives 0.
            song.volume = 1f-resetvolume.transform.localEulerAngles.x*0.04f;

            // Runs after the checks above, so the snap to 0 only affects the next frame's pause
            // and volume.
            if(slaponce == true){
                reset.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                slaponce = false;   }   }
    }
}
