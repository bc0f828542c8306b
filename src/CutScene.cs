/*
 * Starts the NPCConversation on this object only the first time an object of that name runs Start
 * in this session, so a cutscene does not replay on a revisit.
 */
using UnityEngine;
using System.Collections.Generic;
using DialogueEditor;

public class CutScene : MonoBehaviour
{
    /// <summary>
    /// Static, so the set outlives scene loads until ResetCutscenes clears it.
    /// </summary>
    private static HashSet<string> playedCutscenes = new HashSet<string>();

    // Start is called before the first frame update
    void Start()
    {
        NPCConversation conversation = GetComponent<NPCConversation>();
        if (!playedCutscenes.Contains(conversation.name))
        {
            ConversationManager.Instance.StartConversation(conversation);
            playedCutscenes.Add(conversation.name);
        }
    }

    public void ResetCutscenes()
    {
        playedCutscenes.Clear();
    }
}
