using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pickup notice: the item's icon and the amount picked up; it removes itself when its time is up.
/// </summary>
public class NotificationItem : MonoBehaviour
{
    [Header("Интерфейс уведомления")]
    public Image iconImage;
    public TMP_Text amountText;

    public Sprite itemSprite { get; private set; }
    private int amount;
    private float duration;
    private float timeLeft;

    public void Setup(Sprite sprite, int amount, float duration)
    {
        itemSprite = sprite;
        iconImage.sprite = sprite;
        this.duration = duration;
        this.amount = 0;
        AddAmount(amount);
    }

    /// <summary>
    /// Adds to the shown amount and starts the notice's time again.
    /// </summary>
    public void AddAmount(int extra)
    {
        amount += extra;
        amountText.text = "+" + amount;
        timeLeft = duration;
    }

    private void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
