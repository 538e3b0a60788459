/*
 * Each frame compares rot's local x angle with 45 degrees. Dropping below cues the song by playing
 * and then pausing it, and going back above stops it.
 */
using UnityEngine;

namespace PrineRen{
public class guitarreset : MonoBehaviour{

    public AudioSource song;
    public GameObject rot;
    bool isUnder45 = false;

        private void Start(){

        }

        private void over45(){
            if(isUnder45 == true){
                song.Stop(); }

            isUnder45 = false;
        }

        private void under45(){
            if(isUnder45 == false){
                song.Play();
                song.Pause(); }

            isUnder45 = true;
        }

        private void Update(){

            // At exactly 45, neither branch runs, so the state holds.
            if(rot.transform.localEulerAngles.x > 45){
                over45();   }
            if(rot.transform.localEulerAngles.x < 45){
                under45();  }
        }
    }
}
