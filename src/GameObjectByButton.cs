/*
 * Each press of the configured key flips the target object's own active flag, so repeated presses
 * toggle it on and off.
 */
using UnityEngine;

public class GameObjectByButton : MonoBehaviour
{
    [SerializeField]
    private KeyCode key = KeyCode.None;

    [SerializeField]
    private GameObject target = default;

    private void Update()
    {
        if (Input.GetKeyDown(key))
        {
            bool active = target.activeSelf;
            active = !active;
            target.SetActive(active);
        }
    }
}
