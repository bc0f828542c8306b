/*
 * Collects flag names in a static list that survives scene loads until ResetFlags, and ApplyFlags
 * writes each one as a true bool into the conversation that is running.
 */
using System.Collections.Generic;
using UnityEngine;
using DialogueEditor;

public class FlagManager : MonoBehaviour
{
    public static FlagManager Instance;
    private static List<string> flags = new List<string>();

    // Start is called before the first frame update
    void Start()
    {
        Instance = GetComponent<FlagManager>();
    }

    public static void SetFlag(string flag)
    {
        // Duplicates are kept, and ApplyFlags then just sets the same bool again.
        flags.Add(flag);
    }

    public static void ResetFlags()
    {
        flags.Clear();
    }

    public void ApplyFlags()
    {
        foreach (var flag in flags)
        {
            ConversationManager.Instance.SetBool(flag, true);
        }
    }
}
