using TMPro;
using UnityEngine;

/// <summary>
/// Scene singleton for touch screens: the action button with the prompt of the zone the player is in.
/// </summary>
public class MobileInteractionHUD : MonoBehaviour
{
    public static MobileInteractionHUD Instance { get; private set; }

    [Header("Кнопка действия")]
    public GameObject actionButton;
    public TMP_Text promptText;

    private System.Action onAction;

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
    }

    public void ShowActionButton(System.Action callback, string prompt)
    {
        onAction = callback;
        promptText.text = prompt;
        actionButton.SetActive(true);
    }

    public void HideActionButton()
    {
        onAction = null;
        actionButton.SetActive(false);
    }

    /// <summary>
    /// The action button's OnClick.
    /// </summary>
    public void OnActionButtonPressed()
    {
        if (onAction != null)
        {
            onAction();
        }
    }
}
