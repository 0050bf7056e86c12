/*
 * Lets a scene object run its UnityEvent when the player, inside its trigger, presses E or taps
 * the action button that MobileInteractionHUD shows with interactionPrompt while the player is in
 * range.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class Interactable : MonoBehaviour
{
    [Header("Настройки взаимодействия")]
    [Tooltip("Текст-подсказка, например: 'Открыть сундук'")]
    public string interactionPrompt = "Действие";

    [Header("Событие при активации (кнопка E или Тап на экране)")]
    public UnityEvent onInteract;

    private bool isPlayerInside = false;

    private void Update()
    {
        if (isPlayerInside)
        {
            if (Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
            {
                Interact();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerInside = true;

            if (MobileInteractionHUD.Instance != null)
            {
                // Interact is passed as the callback, so a tap runs the same path as the E key,
                // and the same method reference later tells the HUD which button to hide.
                MobileInteractionHUD.Instance.ShowActionButton(Interact, interactionPrompt);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerInside = false;

            if (MobileInteractionHUD.Instance != null)
            {
                // Drops this zone's button; the button of a zone the player is still inside stays.
                MobileInteractionHUD.Instance.HideActionButton(Interact);
            }
        }
    }

    public void Interact()
    {
        if (onInteract != null)
        {
            onInteract.Invoke();
        }
    }
}
