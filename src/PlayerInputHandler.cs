/*
 * Moves the player's Rigidbody2D from Input System movement and swaps the walk and idle sprites.
 * It tracks the trigger the player stands in, shows its prompt and runs it on interact. The
 * conversation start and end events toggle inDialogue, which freezes movement and makes interact
 * choose the selected dialogue option. Each conversation start also pushes the mask attributes and
 * flags into the dialogue.
 */
using UnityEngine;
using DialogueEditor;
using TMPro;
using UnityEngine.InputSystem;

public class PlayerInputHandler : MonoBehaviour
{
    [field: SerializeField]
    public float Speed { get; set; } = 0.2f;

    public Rigidbody2D rb;
    public SpriteRenderer walk_anim;
    public SpriteRenderer idle_anim;
    public TextMeshPro interactionText;

    private Vector2 moveDirection = new Vector2(0, 0);
    private Interactable currentInteractable;
    
    private bool inDialogue;

    public void Start()
    {
        ConversationManager.OnConversationStarted += () =>
        {
            this.inDialogue = true;
        };
        ConversationManager.OnConversationStarted += () =>
        {
            // Mask attributes and flags are written as the conversation starts, so its conditions
            // see the current mask and flags.
            MaskManager.Instance.ApplyMask();
        };
        ConversationManager.OnConversationStarted += () => 
        {
            FlagManager.Instance.ApplyFlags();
        };
        ConversationManager.OnConversationStarted += () =>
        {
            // The prompt is hidden while talking and shown again when the conversation ends.
            if (interactionText != null) { interactionText.enabled = false; }
        };
        interactionText.SetText("");
        ConversationManager.OnConversationEnded += () =>
        {
            this.inDialogue = false;
        };
        ConversationManager.OnConversationEnded += () =>
        {
            if (interactionText != null) { interactionText.enabled = true; }
        };
    }

    public void OnMove(InputValue value)
    {
        // Input during dialogue is kept; Update does not move while talking.
        this.moveDirection = value.Get<Vector2>();
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log($"Collision with {collision.gameObject.name}");
        // Entering a new trigger replaces the current one, so the trigger entered last wins.
        currentInteractable = collision.GetComponent<Interactable>();
        interactionText.SetText(currentInteractable.interactionText);
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        Debug.Log($"Left collider {collision.gameObject.name}");
        // Leaving a trigger other than the current one keeps the current one.
        if (collision.GetComponent<Interactable>() != currentInteractable) { return; }
        currentInteractable = null;
        interactionText.SetText("");
    }

    public void OnInteract()
    {
        // While talking, interact confirms the highlighted option instead of using the nearby
        // object.
        if (inDialogue)
        {
            ConversationManager.Instance.PressSelectedOption();
            return;
        }
        currentInteractable?.Interact();
    }

    private void Update()
    {
        if (inDialogue) { return; }

        // Moves one Speed-scaled step from the current position each frame. For example, input (1,
        // 0) with Speed 0.2 moves the player 0.2 units right per frame.
        rb.MovePosition((new Vector2(this.transform.position.x, this.transform.position.y)) + moveDirection * Speed);
        
        // Magnitude is never negative, so any nonzero input shows the walk sprite and zero input
        // shows the idle one.
        if (Mathf.Abs(moveDirection.magnitude) > 0)
        {
            this.walk_anim.enabled = true;
            this.idle_anim.enabled = false;
        } else {
            this.walk_anim.enabled = false;
            this.idle_anim.enabled = true;
        }
    }
}
