/*
 * Gives a sprite object hit points that TakeDamage lowers: each hit it survives plays the hit
 * sound and swaps the sprite to a damage stage chosen from the health left. The hit that brings
 * health to zero or below runs DestroyObject once, which rolls the loot table, plays the destroy
 * sound, leaves a debris prefab and destroys the object. Each drop becomes one pickup made from
 * InventoryManager's item prefab, filled with its ItemData and amount, given a short cooldown and
 * tossed upward.
 */
using UnityEngine;

public class DestructibleObject : MonoBehaviour
{
    [Header("Параметры прочности")]
    public float maxHealth = 30f;
    /// <summary>
    /// Set to maxHealth in Start; it can go below zero on the killing hit.
    /// </summary>
    private float currentHealth;

    [Header("Визуал стадий разрушения")]
    [Tooltip("Массив спрайтов: [0] - целый, [1] - потрескавшийся, [2] - крупные трещины, [3] - пеньки (перед разрушением)")]
    public Sprite[] damageStages;

    [Header("Звуковое сопровождение")]
    public SoundID hitSoundID;
    public SoundID destroySoundID;

    [System.Serializable]
    public struct LootDrop
    {
        [Tooltip("Перетащи сюда ScriptableObject (ItemData) предмета")]
        public ItemData itemData;
        
        [Tooltip("Количество предметов в этой пачке")]
        public int amount;
        
        [Range(0f, 100f)]
        public float dropChance;
    }

    [Header("Таблица лута (Новая динамическая система)")]
    [Tooltip("If disabled, all items drop guaranteed.")]
    public bool useDropChance = true;
    public LootDrop[] lootTable;

    [Header("Префаб постоянных обломков")]
    public GameObject debrisPrefab;

    private SpriteRenderer spriteRenderer;
    private Collider2D objectCollider;
    /// <summary>
    /// Set first in DestroyObject so hits arriving later in the same frame are ignored instead of
    /// spawning loot twice, because Unity's Destroy does not remove the object at once.
    /// </summary>
    private bool isDestroyed = false;

    private void Start()
    {
        currentHealth = maxHealth;
        spriteRenderer = GetComponent<SpriteRenderer>();
        objectCollider = GetComponent<Collider2D>();
    }

    public void TakeDamage(float damage)
    {
        if (isDestroyed) return;

        currentHealth -= damage;

        if (currentHealth <= 0f)
        {
            DestroyObject();
        }
        else
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySoundAtPosition(hitSoundID, transform.position);
            }

            UpdateSpriteStage();
        }
    }

    private void UpdateSpriteStage()
    {
        if (damageStages == null || damageStages.Length == 0 || spriteRenderer == null) return;

        float healthPercent = currentHealth / maxHealth;
        
        // The fraction of health lost picks the stage: with maxHealth 30 and four sprites, 20
        // health gives floor(0.33 × 4) = 1 and 5 health gives floor(0.83 × 4) = 3.
        int stageIndex = Mathf.FloorToInt((1f - healthPercent) * damageStages.Length);
        // Clamping keeps the index valid if health rises above maxHealth, for example after
        // negative damage, which would make the index negative.
        stageIndex = Mathf.Clamp(stageIndex, 0, damageStages.Length - 1);

        spriteRenderer.sprite = damageStages[stageIndex];
    }

    private void DestroyObject()
    {
        isDestroyed = true;

        SpawnLoot();

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySoundAtPosition(destroySoundID, transform.position);
        }

        if (debrisPrefab != null)
        {
            Instantiate(debrisPrefab, transform.position, transform.rotation);
        }

        Destroy(gameObject);
    }

    private void SpawnLoot()
    {
        if (lootTable == null || lootTable.Length == 0) return;

        foreach (var drop in lootTable)
        {
            if (drop.itemData == null) continue;

            if (useDropChance)
            {
                // A roll at or under dropChance drops the stack, so 25 drops about one time in
                // four and 100 always drops.
                float roll = Random.Range(0f, 100f);
                if (roll <= drop.dropChance)
                {
                    InstantiateDynamicLoot(drop.itemData, drop.amount);
                }
            }
            else
            {
                InstantiateDynamicLoot(drop.itemData, drop.amount);
            }
        }
    }

    private void InstantiateDynamicLoot(ItemData item, int count)
    {
        if (InventoryManager.Instance == null || InventoryManager.Instance.itemObjectPrefab == null)
        {
            Debug.LogError("DestructibleObject: Не найден InventoryManager или в нем не настроен Item Object Prefab!");
            return;
        }
        
        // The random offset, up to 0.3 to either side and 0.2 to 0.5 upward, spreads several drops
        // apart.
        Vector3 offset = new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(0.2f, 0.5f), 0f);
        Vector3 spawnPos = transform.position + offset;

        GameObject lootObj = Instantiate(InventoryManager.Instance.itemObjectPrefab, spawnPos, Quaternion.identity);

        ItemPickup pickup = lootObj.GetComponent<ItemPickup>();
        if (pickup != null)
        {
            pickup.itemData = item;
            pickup.amount = count;
            pickup.UpdateVisuals(); // Сразу ставим картинку выпавшего предмета
            
            // Лут не подбирается 1.2 секунды, чтобы не вшоркнуть себе предмет ногой в воздухе
            pickup.SetPickupCooldown(1.2f);
        }

        // Only a prefab with a Rigidbody2D gets the toss, an impulse of up to 2.5 sideways and 3
        // to 4.5 upward.
        Rigidbody2D rb = lootObj.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            float forceX = Random.Range(-2.5f, 2.5f);
            float forceY = Random.Range(3.0f, 4.5f);
            rb.AddForce(new Vector2(forceX, forceY), ForceMode2D.Impulse);
        }
    }
}
