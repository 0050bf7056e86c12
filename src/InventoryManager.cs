using UnityEngine;

/// <summary>
/// Scene singleton holding the player's item slots; drops what does not fit at the player's feet and
/// shows the chest storage panel.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    public static InventoryManager Instance { get; private set; }

    [Header("Ячейки инвентаря")]
    [Tooltip("Сколько ячеек в инвентаре; в каждой один предмет, не больше его maxStack")]
    public int slotCount = 6;
    public ItemData[] slotItems;
    public int[] slotAmounts;

    [Header("Предмет на земле")]
    [Tooltip("Префаб с ItemPickup: им выпадает всё, что не поместилось")]
    public GameObject itemObjectPrefab;

    [Header("Интерфейс")]
    public GameObject chestStoragePanel;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        slotItems = new ItemData[slotCount];
        slotAmounts = new int[slotCount];
    }

    /// <summary>
    /// Adds the whole amount and returns true, or, when it does not all fit, changes nothing.
    /// </summary>
    public bool AddItem(ItemData item, int amount)
    {
        int space = 0;
        for (int i = 0; i < slotCount; i++)
        {
            if (slotItems[i] == null) space += item.maxStack;
            else if (slotItems[i] == item) space += item.maxStack - slotAmounts[i];
        }

        if (space < amount) return false;
        Store(item, amount);
        return true;
    }

    public void AddItemOrDropLeftover(ItemData item, int amount)
    {
        int leftover = Store(item, amount);
        if (leftover <= 0) return;

        GameObject player = GameObject.FindGameObjectWithTag("Player");
        GameObject dropped = Instantiate(itemObjectPrefab, player.transform.position, Quaternion.identity);
        ItemPickup pickup = dropped.GetComponent<ItemPickup>();
        pickup.itemData = item;
        pickup.amount = leftover;
        pickup.UpdateVisuals();
    }

    public void OpenChestStorage()
    {
        chestStoragePanel.SetActive(true);
    }

    public void CloseChestStorage()
    {
        chestStoragePanel.SetActive(false);
    }

    /// <summary>
    /// Fills the item's own stacks first, then empty slots; returns what did not fit.
    /// </summary>
    private int Store(ItemData item, int amount)
    {
        for (int pass = 0; pass < 2; pass++)
        {
            for (int i = 0; i < slotCount && amount > 0; i++)
            {
                if (slotItems[i] != (pass == 0 ? item : null)) continue;

                int added = Mathf.Min(amount, item.maxStack - slotAmounts[i]);
                slotItems[i] = item;
                slotAmounts[i] += added;
                amount -= added;
            }
        }
        return amount;
    }
}
