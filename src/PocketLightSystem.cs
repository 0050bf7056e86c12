using UnityEngine;

/// <summary>
/// The player's pockets: matches, and the water bottle with its charges.
/// </summary>
public class PocketLightSystem : MonoBehaviour
{
    [Header("Спички")]
    public int matchCount;

    [Header("Бутылка")]
    [Tooltip("Предмет бутылки: она у игрока, пока лежит в инвентаре")]
    public ItemData bottleItem;
    public int waterBottleCharges;
    public int maxBottleCharges = 5;

    public bool hasBottle => bottleItem != null && InventoryManager.Instance != null
        && System.Array.IndexOf(InventoryManager.Instance.slotItems, bottleItem) >= 0;
}
