/*
 * A one-time supply chest: pressing E inside its trigger, or calling OpenChest, swaps in the
 * opened sprite, plays the open sound and hands out its stock. Matches go straight into the match
 * count of the PocketLightSystem on the Player-tagged object. Candles, food and bottles go through
 * InventoryManager.AddItemOrDropLeftover. The player sees a hint on entering an unopened chest and
 * a thought after opening it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InteractiveChest : MonoBehaviour
{
    [Header("Количество выдаваемого лута")]
    public int matchesToGive = 1;
    public int waxCandlesToGive = 1;
    public int fatCandlesToGive;
    public int foodToGive = 1;
    public int bottlesToGive = 1;

    [Header("Настройки лута (Scriptable Objects преднастроек)")]
    public ItemData matchItem;
    public ItemData fatCandleItem;
    public ItemData waxCandleItem;
    public ItemData foodItem;
    public ItemData bottleItem;

    [Header("Визуал")]
    public Sprite openedChestSprite;
    private SpriteRenderer spriteRenderer;

    private bool isOpened = false;
    private bool playerInside = false;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (playerInside && !isOpened)
        {
            if (Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
            {
                OpenChest();
            }
        }
    }

    public void OpenChest()
    {
        // OpenChest is public, so it checks isOpened itself rather than relying on the check in
        // Update.
        if (isOpened) return;
        isOpened = true;

        if (openedChestSprite != null)
        {
            spriteRenderer.sprite = openedChestSprite;
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySoundAtPosition(SoundID.Chest_Open, transform.position);
        }

        // The player is found by tag instead of by the trigger's collider, so OpenChest also works
        // when called from outside the trigger.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null && matchesToGive > 0)
        {
            PocketLightSystem pocketSystem = player.GetComponent<PocketLightSystem>();
            // Falls back to the children of the tagged object in case the component sits on a
            // child.
            if (pocketSystem == null) pocketSystem = player.GetComponentInChildren<PocketLightSystem>();
            
            if (pocketSystem != null)
            {
                pocketSystem.matchCount += matchesToGive;
            }
        }

        if (InventoryManager.Instance != null)
        {
            // Each stack is given only when its count is positive and its ItemData is set;
            // fatCandlesToGive defaults to zero, so fat candles are skipped unless a count is set
            // in the Inspector.
            if (fatCandlesToGive > 0 && fatCandleItem != null)
            {
                InventoryManager.Instance.AddItemOrDropLeftover(fatCandleItem, fatCandlesToGive);
            }
            if (waxCandlesToGive > 0 && waxCandleItem != null)
            {
                InventoryManager.Instance.AddItemOrDropLeftover(waxCandleItem, waxCandlesToGive);
            }
            if (foodToGive > 0 && foodItem != null)
            {
                InventoryManager.Instance.AddItemOrDropLeftover(foodItem, foodToGive);
            }
            if (bottlesToGive > 0 && bottleItem != null)
            {
                InventoryManager.Instance.AddItemOrDropLeftover(bottleItem, bottlesToGive);
            }
        }

        // Searched across the whole scene, since this method has no collider to look on.
        PlayerThoughts playerThoughts = Object.FindAnyObjectByType<PlayerThoughts>();
        if (playerThoughts != null)
        {
            playerThoughts.ShowThought("О, припасы! Это спасет мне жизнь.");
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInside = true;
            if (!isOpened)
            {
                PlayerThoughts playerThoughts = collision.GetComponent<PlayerThoughts>();
                if (playerThoughts == null)
                {
                    playerThoughts = collision.GetComponentInChildren<PlayerThoughts>();
                }

                if (playerThoughts != null)
                {
                    playerThoughts.ShowThought("Я могу открыть сундук! Нажмите E");
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInside = false;
        }
    }
}
