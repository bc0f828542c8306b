/*
 * Runs the onInteract event wired in the inspector and holds the prompt text the player sees.
 */
using UnityEngine;
using UnityEngine.Events;

public class Interactable : MonoBehaviour
{
    public UnityEvent onInteract;
    public string interactionText;

    public void Interact()
    {
        Debug.Log($"Interacted with {gameObject.name}");
        onInteract?.Invoke();
    }
}
