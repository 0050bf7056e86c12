using System.Collections.Generic;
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

    // The zones the player is inside, in the order they showed the button; the tap calls the last one.
    private readonly List<(System.Action callback, string prompt)> zones = new List<(System.Action callback, string prompt)>();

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
        zones.Add((callback, prompt));
        promptText.text = prompt;
        actionButton.SetActive(true);
    }

    /// <summary>
    /// Drops the callback of the zone the player left; the button goes back to the last zone still
    /// occupied, or hides when there is none.
    /// </summary>
    public void HideActionButton(System.Action callback)
    {
        zones.RemoveAll(zone => zone.callback == callback);
        actionButton.SetActive(zones.Count > 0);
        if (zones.Count > 0)
        {
            promptText.text = zones[zones.Count - 1].prompt;
        }
    }

    /// <summary>
    /// The action button's OnClick.
    /// </summary>
    public void OnActionButtonPressed()
    {
        if (zones.Count > 0)
        {
            zones[zones.Count - 1].callback();
        }
    }
}
