using System;
using System.Reflection;
using UnityEngine;

// The host's part for one script: a GameObjectByButton, built as the game builds it from a prefab,
// flips its target each time the player presses the key.
public static class Program
{
    public static void Main()
    {
        Host.Reset();
        GameObject lamp = new GameObject("Lamp");
        GameObject switchObject = new GameObject("Switch");
        switchObject.SetActive(false);
        GameObjectByButton button = switchObject.AddComponent<GameObjectByButton>();
        Serialize(button, "key", KeyCode.UpArrow);
        Serialize(button, "target", lamp);
        switchObject.SetActive(true);

        for (int frame = 1; frame <= 8; frame++)
        {
            bool press = frame % 3 == 0;
            if (press)
                Host.Press(KeyCode.UpArrow);
            Host.Step();
            Host.Release(KeyCode.UpArrow);
            Console.WriteLine("frame " + frame + (press ? ", UpArrow pressed" : "") + ": Lamp is " + (lamp.activeSelf ? "on" : "off"));
        }
    }

    // What the prefab's serialized data does for the private inspector fields.
    private static void Serialize(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
