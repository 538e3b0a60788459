using UnityEngine;

/// <summary>
/// Has no fields, and its Start and Update bodies are empty.
/// </summary>
public class EagleGunRun : MonoBehaviour{
    
    // Use this for initialization
    private void Start(){

    }
    
    // Update is called once per frame
    private void Update(){

    }
}
