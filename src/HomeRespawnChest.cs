/*
 * Opens and closes InventoryManager's chest storage with E while the player stands in the trigger,
 * and closes it when the player walks out.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class HomeRespawnChest : MonoBehaviour
{
    private bool playerInside = false;
    /// <summary>
    /// Records only what this component last asked InventoryManager to do; it is never read back
    /// from the manager, so each E press here does the opposite of the last one.
    /// </summary>
    private bool isUiOpen = false;

    void Update()
    {
        if (playerInside)
        {
            if (Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
            {
                ToggleChest();
            }
        }
    }

    private void ToggleChest()
    {
        if (InventoryManager.Instance == null) return;

        if (!isUiOpen)
        {
            InventoryManager.Instance.OpenChestStorage();
            isUiOpen = true;
        }
        else
        {
            InventoryManager.Instance.CloseChestStorage();
            isUiOpen = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInside = true;
            
            PlayerThoughts playerThoughts = collision.GetComponentInChildren<PlayerThoughts>();
            if (playerThoughts != null)
            {
                playerThoughts.ShowThought("Мой личный тайник. [E] открыть");
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInside = false;

            // Storage this chest opened is closed as the player leaves, so it does not stay open
            // away from the chest.
            if (isUiOpen)
            {
                InventoryManager.Instance.CloseChestStorage();
                isUiOpen = false;
            }
        }
    }
}
