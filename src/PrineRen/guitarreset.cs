using UnityEngine;

namespace PrineRen{
public class guitarreset : MonoBehaviour{

    public AudioSource song;
    public GameObject rot;
    bool is45 = false;

        private void Start(){

        }

        private void over45(){
            // Crossing above 45 stops the song once. Returning below 45 restarts it at the
            // beginning, left paused.
            if(is45 == true){
                song.Stop(); }

            is45 = false;
        }

        private void under45(){
            if(is45 == false){
                song.Play();
                song.Pause(); }

            is45 = true;
        }

        private void Update(){

            // Euler x reads 0–360, so a slight negative tilt reads near 360 and counts as over.
            // Exactly 45 changes nothing.
            if(rot.transform.localEulerAngles.x > 45){
                over45();   }
            if(rot.transform.localEulerAngles.x < 45){
                under45();  }
        }
    }
}
