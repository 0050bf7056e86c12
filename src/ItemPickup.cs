using UnityEngine;

/// <summary>
/// Ground item: picked up on player contact once its cooldown ends, matches going to pockets and
/// the rest to the inventory.
/// </summary>
public class ItemPickup : MonoBehaviour
{
    [Header("Настройки предмета")]
    public ItemData itemData;
    public int amount = 1;
    
    private SpriteRenderer spriteRenderer;
    private Collider2D itemCollider;
    private float pickupCooldown = 0f;

    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        itemCollider = GetComponent<Collider2D>();
        // Called in Awake so a prefab placed in the scene shows its icon; spawned loot calls it
        // again after itemData is set.
        UpdateVisuals();

        // ВЫРАВНИВАЕМ ТЕНЬ В ПЕРВЫЙ КАДР ИГРЫ
        AlignShadowToBottom();
    }

    private void Start()
    {
        // Дублируем на старте на случай, если дочерние объекты спрайтов 
        // определятся физическим движком не сразу в Awake
        AlignShadowToBottom();
    }

    private void AlignShadowToBottom()
    {
        // Ищем тень внутри префаба
        Transform shadowTransform = transform.Find("BlobShadow");
        if (shadowTransform != null && itemCollider != null)
        {
            // Берем координаты центра тени
            Vector3 shadowPos = shadowTransform.position;
            // Ставим прямо на нижнюю границу коллайдера предмета (спрайта)
            shadowPos.y = itemCollider.bounds.min.y; 
            shadowTransform.position = shadowPos;
        }
    }

    private void Update()
    {
        if (pickupCooldown > 0f)
        {
            pickupCooldown -= Time.deltaTime;
        }
    }

    public void SetPickupCooldown(float duration)
    {
        pickupCooldown = duration;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Как только игрок вошел в зону, игнорируем физические коллизии 
        // твердого компонента (ItemCollider), чтобы игрок проходил сквозь предмет
        if (collision.CompareTag("Player"))
        {
            Collider2D[] allColliders = GetComponents<Collider2D>();
            foreach (var col in allColliders)
            {
                if (!col.isTrigger)
                {
                    // Игнорируем только ту пару, в которой игрок задел предмет
                    Physics2D.IgnoreCollision(col, collision);
                }
            }

            CheckPickup(collision);
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // Отслеживаем постоянное нахождение игрока в зоне, чтобы подобрать 
        // сразу же после истечения кулдауна (если он наступил на проставленный лут)
        CheckPickup(collision);
    }

    private void CheckPickup(Collider2D collision)
    {
        // Checked before the tag so the cooldown blocks every collider, not only the player.
        if (pickupCooldown > 0f) return; // Защита от раннего подбора

        if (collision.CompareTag("Player"))
        {
            if (itemData == null)
            {
                return;
            }

            // ПЕРЕХВАТ ДЛЯ СПИЧЕК: Если это итем спичек, направляем в PocketLightSystem!
            // Ищем слово "match" в ID или в названии ассета
            if (itemData.itemId.ToLower().Contains("match") || itemData.name.ToLower().Contains("match"))
            {
                PocketLightSystem pocketSystem = collision.GetComponent<PocketLightSystem>();
                if (pocketSystem == null) pocketSystem = collision.GetComponentInChildren<PocketLightSystem>();

                // If no pocket system is found, matches fall through to the regular inventory
                // path.
                if (pocketSystem != null)
                {
                    pocketSystem.matchCount += amount;
                    
                    if (PickupNotificationManager.Instance != null)
                    {
                        PickupNotificationManager.Instance.ShowPickup(itemData.icon, amount);
                    }

                    Destroy(gameObject);
                    return; // Успешно подобрали
                }
            }

            // Стандартный лут (еда, бутылка, постоянные обломки и обычные свечки) в инвентарь
            if (InventoryManager.Instance != null && InventoryManager.Instance.AddItem(itemData, amount))
            {
                if (PickupNotificationManager.Instance != null)
                {
                    PickupNotificationManager.Instance.ShowPickup(itemData.icon, amount);
                }

                Destroy(gameObject);
            }
        }
    }

    public void UpdateVisuals()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        if (spriteRenderer != null && itemData != null && itemData.icon != null)
        {
            spriteRenderer.sprite = itemData.icon;
            // Переводим предмет на передний план (выше мусора), чтобы он перекрывал обломки
            spriteRenderer.sortingOrder = 15;
        }
    }
}
