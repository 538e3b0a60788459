/*
 * Draws a small box with Next and Back buttons that step through the build's scenes. Both
 * directions wrap around and leave out scene index 0.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    void OnGUI()
    {
        GUI.Box(new Rect(10, Screen.height - 100, 100, 90), "Change Scene");
        if (GUI.Button(new Rect(20, Screen.height - 70, 80, 20), "Next"))
            LoadNextScene();
        if (GUI.Button(new Rect(20, Screen.height - 40, 80, 20), "Back"))
            LoadPreScene();
    }

    private void LoadPreScene()
    {
        int idx = Application.loadedLevel - 1;
        // Going back from index 1 wraps to the last scene. Example: with 5 scenes, 1 goes to 4.
        if (idx < 1)
            idx = Application.levelCount - 1;

        Application.LoadLevel(idx);
    }

    private void LoadNextScene()
    {
        //back to first
        int idx = Application.loadedLevel + 1;
        // Past the last index the count starts again at 1, not 0.
        if (idx >= Application.levelCount)
            idx = 1;

        Application.LoadLevel(idx);
    }

}
