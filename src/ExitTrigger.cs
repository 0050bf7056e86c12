/*
 * Ends the level when the player presses E while standing in this trigger: an optional hint shows
 * while the player is inside, then the victory text appears and the main menu scene loads after a
 * delay. isGameEnding is set at the start of that sequence, so repeated presses and new entries
 * cannot start it again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;

public class ExitTrigger : MonoBehaviour
{
    [Header("Настройки сцены")]
    public string mainMenuSceneName = "MainMenu";

    [Header("Интерфейс победы")]
    public TMP_Text victoryText;
    
    [TextArea]
    public string message = "Я нашел выход, ура!";
    public float delayBeforeMenu = 3f; 

    [Header("Подсказка для игрока (Опционально)")]
    public GameObject interactionHint; 

    private bool isPlayerInside = false;
    private bool isGameEnding = false;

    void Start()
    {
        if (victoryText != null)
        {
            victoryText.gameObject.SetActive(false);
        }

        if (interactionHint != null)
        {
            interactionHint.SetActive(false);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !isGameEnding)
        {
            isPlayerInside = true;
            if (interactionHint != null) interactionHint.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isPlayerInside = false;
            if (interactionHint != null) interactionHint.SetActive(false);
        }
    }

    void Update()
    {
        // Keyboard.current is null when no keyboard is present, so this check avoids a null
        // access.
        if (isPlayerInside && !isGameEnding && Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
        {
            StartCoroutine(FinishGameSequence());
        }
    }

    IEnumerator FinishGameSequence()
    {
        isGameEnding = true;
        if (interactionHint != null) interactionHint.SetActive(false);

        if (victoryText != null)
        {
            victoryText.text = message;
            victoryText.gameObject.SetActive(true);
        }

        // WaitForSeconds counts scaled game time, so the wait follows Time.timeScale.
        yield return new WaitForSeconds(delayBeforeMenu);
        SceneManager.LoadScene(mainMenuSceneName);
    }
}
