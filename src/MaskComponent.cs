/*
 * Describes one mask part (eye, mouth or head) with its sprite and dialogue attributes. It keeps
 * its unlocked state in PlayerPrefs under a key built from its type and name. Each write to
 * unlocked saves the new state at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaskComponent : MonoBehaviour
{
    public enum Type { Eye, Mouth, Head }
    public string name;
    public Sprite sprite;
    public Type type;
    public List<string> attributes;
    private bool _unlocked = false;
    public bool unlocked
    {
        get => _unlocked;
        set
        {
            _unlocked = value;
            PlayerPrefs.SetInt("UNLOCKED_" + type + "_" + name, (value ? 1 : 0));
        }
    }

    public void Start()
    {
        // The "None" part is stored as unlocked on every Start, so an empty choice is always
        // selectable.
        if (name == "None")
        {
            PlayerPrefs.SetInt("UNLOCKED_" + type + "_" + name, 1);
        }
        unlocked = (PlayerPrefs.GetInt("UNLOCKED_" + type + "_" + name, 0) == 1);
        Debug.Log($"Component {type} {name} unlocked: {unlocked}");
    }
}
