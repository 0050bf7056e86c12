/*
 * Shows an on-screen notice for each pickup, built from a prefab under a container, and plays one
 * shared pickup sound. A pickup with the same sprite as a notice already shown adds its amount to
 * that notice instead of making a new one.
 */
using UnityEngine;

public class PickupNotificationManager : MonoBehaviour
{
    public static PickupNotificationManager Instance { get; private set; }

    [Header("Настройки UI")]
    [SerializeField] private Transform notificationContainer;
    [SerializeField] private GameObject notificationPrefab;
    [SerializeField] private float displayDuration = 3f;

    [Header("Универсальный Звук Лута")]
    [Tooltip("Закинь сюда один общий звук подбора для ВСЕХ предметов")]
    [SerializeField] private AudioClip universalPickupSound;

    private void Awake()
    {
        // The first instance becomes Instance; any later one destroys its whole GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ShowPickup(Sprite itemSprite, int amount)
    {
        // Returns before the sound when any of these is missing, so such pickups are silent.
        if (notificationPrefab == null || notificationContainer == null || itemSprite == null) return;

        // --- ЕДИНЫЙ ЗВУК ДЛЯ ВСЕХ ПРЕДМЕТОВ ---
        if (universalPickupSound != null)
        {
            // Проигрываем на камере, чтобы всегда было хорошо слышно
            AudioSource.PlayClipAtPoint(universalPickupSound, Camera.main.transform.position, 0.7f);
        }

        // Стакание с уже показанным уведомлением:
        foreach (Transform child in notificationContainer)
        {
            NotificationItem existingNotification = child.GetComponent<NotificationItem>();
            // Matching is by sprite reference, so two items sharing an icon merge into one notice;
            // the sound above has already played either way.
            if (existingNotification != null && existingNotification.itemSprite == itemSprite)
            {
                existingNotification.AddAmount(amount);
                return; // Если стакнулось - выходим
            }
        }

        GameObject notificationObj = Instantiate(notificationPrefab, notificationContainer);
        NotificationItem newNotificationScript = notificationObj.GetComponent<NotificationItem>();
        
        if (newNotificationScript != null)
        {
            newNotificationScript.Setup(itemSprite, amount, displayDuration);
        }
    }
}
