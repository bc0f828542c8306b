/*
 * Gathers the MaskComponents on this object into per-type lists and restores the saved eye, mouth
 * and head choices from PlayerPrefs. It then shows the matching player sprites. Before each
 * conversation, ApplyMask turns every known attribute off and then turns on those of the three
 * chosen parts, so dialogue conditions follow the worn mask. The unlock helpers look a part up by
 * type and name and set its saved unlocked flag. Start must run before MaskSelector or dialogue
 * reads Instance or the selected parts.
 */
using DialogueEditor;
using System;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class MaskManager : MonoBehaviour
{
    public static MaskManager Instance;

    /// <summary>
    /// All three types start with an empty list, so components[type] finds every key. Start fills
    /// the lists in component order, and that order is the order MaskSelector pages through.
    /// </summary>
    public Dictionary<MaskComponent.Type, List<MaskComponent>> components = new Dictionary<MaskComponent.Type, List<MaskComponent>>
    {
        {MaskComponent.Type.Eye, new List<MaskComponent>()},
        {MaskComponent.Type.Mouth, new List<MaskComponent>()},
        {MaskComponent.Type.Head, new List<MaskComponent>()}
    };

    public MaskComponent SelectedEyeComponent;
    public MaskComponent SelectedMouthComponent;
    public MaskComponent SelectedHeadComponent;
    /// <summary>
    /// Union of the attributes of all parts, which ApplyMask uses to clear any left over from an
    /// earlier mask.
    /// </summary>
    private HashSet<string> allAttributes = new HashSet<string>();

    public void Start()
    {
        // A missing key defaults to "None", the choice that shows no sprite.
        if (!PlayerPrefs.HasKey("selectedEye"))
            PlayerPrefs.SetString("selectedEye", "None");
        if (!PlayerPrefs.HasKey("selectedMouth"))
            PlayerPrefs.SetString("selectedMouth", "None");
        if (!PlayerPrefs.HasKey("selectedHead"))
            PlayerPrefs.SetString("selectedHead", "None");
        
        var selectedEye = PlayerPrefs.GetString("selectedEye");
        var selectedMouth = PlayerPrefs.GetString("selectedMouth");
        var selectedHead = PlayerPrefs.GetString("selectedHead");

        Instance = GetComponent<MaskManager>();
        var maskComponents = GetComponents<MaskComponent>();
        foreach(var comp in maskComponents) {
            allAttributes.AddRange(comp.attributes);
            components[comp.type].Add(comp);
        }

        SelectedEyeComponent = FindMask(MaskComponent.Type.Eye, selectedEye);
        SelectedMouthComponent = FindMask(MaskComponent.Type.Mouth, selectedMouth);
        SelectedHeadComponent = FindMask(MaskComponent.Type.Head, selectedHead);

        // The saved name is also a child object name under Player. For example, a saved eye "X"
        // enables the renderer on Player/Eyes/X.
        if (selectedEye != "None")
        {
            GameObject.Find("Player/Eyes/" + selectedEye).GetComponent<SpriteRenderer>().enabled = true;
        }

        if (selectedHead != "None")
        {
            GameObject.Find("Player/Head/" + selectedHead).GetComponent<SpriteRenderer>().enabled = true;
        }

        if (selectedMouth != "None")
        {
            GameObject.Find("Player/Mouth/" + selectedMouth).GetComponent<SpriteRenderer>().enabled = true;
        }
    }

    public void ApplyMask()
    {
        var allAttributesEnabled = new HashSet<string>();
        // A set, so an attribute shared by two chosen parts is set true only once.
        allAttributesEnabled.AddRange(SelectedEyeComponent.attributes);
        allAttributesEnabled.AddRange(SelectedMouthComponent.attributes);
        allAttributesEnabled.AddRange(SelectedHeadComponent.attributes);
        
        // Clearing first matters: an attribute from a part that was taken off since the last
        // conversation would otherwise stay true.
        foreach(var attribute in allAttributes) {
            ConversationManager.Instance.SetBool(attribute, false);
        }

        foreach(var attribute in allAttributesEnabled) {
            ConversationManager.Instance.SetBool(attribute, true);
        }
    }

    public void UnlockEye(string componentName)
    {
        FindMask(MaskComponent.Type.Eye, componentName).unlocked = true;
    }
    public void UnlockMouth(string componentName)
    {
        FindMask(MaskComponent.Type.Mouth, componentName).unlocked = true;
    }
    public void UnlockHead(string componentName)
    {
        FindMask(MaskComponent.Type.Head, componentName).unlocked = true;
    }

    public void UnlockAll()
    {
        foreach(var (type, c) in components)
        {
            foreach(var m in c)
            {
                m.unlocked = true;
            }
        }
    }

    public void LockAll()
    {
        foreach(var (type, c) in components)
        {
            foreach(var m in c)
            {
                // The "None" parts stay unlocked, so each type keeps a usable choice.
                if (m.name != "None")
                    m.unlocked = false;
            }
        }
    }

    /// <summary>
    /// Returns the first part of that type whose name matches, or null when none does.
    /// </summary>
    private MaskComponent FindMask(MaskComponent.Type type, String componentName) =>
        components[type].Find(c => c.name == componentName);
}
