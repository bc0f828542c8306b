// Stand-in for the Dialogue Editor asset: only the members that src/ and the example host call.
// A conversation is a list of lines, each said only while its condition (a bool set with SetBool)
// holds; the selected option is always "go on", so PressSelectedOption says the next line that
// holds and, past the last one, ends the conversation.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DialogueEditor
{
    public class NPCConversation : MonoBehaviour
    {
        /// <summary>
        /// A null condition always holds.
        /// </summary>
        public List<(string text, string condition)> lines = new List<(string text, string condition)>();
    }

    public class ConversationManager : MonoBehaviour
    {
        public static ConversationManager Instance;
        public static event Action OnConversationStarted;
        public static event Action OnConversationEnded;

        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private NPCConversation conversation;
        private int line;

        private void Awake()
        {
            Instance = this;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public void StartConversation(NPCConversation conversation)
        {
            this.conversation = conversation;
            line = -1;
            OnConversationStarted?.Invoke();
            PressSelectedOption();
        }

        public void PressSelectedOption()
        {
            if (conversation == null)
                return;
            var lines = conversation.lines;
            do line++;
            while (line < lines.Count && lines[line].condition != null && !bools.GetValueOrDefault(lines[line].condition));
            if (line < lines.Count)
            {
                Debug.Log($"{conversation.name}: {lines[line].text}");
                return;
            }
            conversation = null;
            OnConversationEnded?.Invoke();
        }
    }
}
