using TMPro;
using UnityEngine;

/// <summary>
/// The player's thought above the head: shown for a few seconds; a new thought replaces the old.
/// </summary>
public class PlayerThoughts : MonoBehaviour
{
    [Header("Мысли игрока")]
    public TMP_Text thoughtText;
    [Tooltip("Сколько секунд видна мысль")]
    public float displayDuration = 3f;

    private float timeLeft;

    public void ShowThought(string message)
    {
        thoughtText.text = message;
        thoughtText.gameObject.SetActive(true);
        timeLeft = displayDuration;
    }

    private void Update()
    {
        if (timeLeft <= 0f) return;

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            thoughtText.gameObject.SetActive(false);
        }
    }
}
